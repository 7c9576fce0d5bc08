/*
 * Tracks a counted quest. IncrementProgress adds to a running total and marks the quest Completed
 * once the total reaches the target from its QuestCountDef. Save and Load persist the total after
 * the base class's state fields.
 */
using System;
using RENNOTIA.Save;

public class QuestCountData : QuestData
{
    //-------------------------------------------------
    #region Private Variables
    //-------------------------------------------------

    private int m_currentCount = 0;

    private QuestCountDef m_questDef;

    #endregion


	//-------------------------------------------------
	#region Public Methods
	//-------------------------------------------------

    public QuestCountData(QuestDef questDef, EState questState = EState.Locked) : base(questDef, questState)
    {
        // The as cast gives null for any other definition type, and every later member reads
        // m_questDef.
        m_questDef = questDef as QuestCountDef;
    }

	public override void Load(SaveFile saveFile, string tag)
	{
		base.Load(saveFile, tag);
		m_currentCount = saveFile.Read(string.Format("{0}.Quest.{1}.CurrentCount", tag, m_questDef.ID), m_currentCount);
	}

	public override void Save(SaveFile saveFile, string tag)
    {
        base.Save(saveFile, tag);
		saveFile.Write(string.Format("{0}.Quest.{1}.CurrentCount", tag, m_questDef.ID), m_currentCount);
	}

	public override void IncrementProgress(int progressValue)
	{
        m_currentCount += progressValue;

        // Completion ignores the current state, and the total may pass the target: with a target
        // of 10, 9 plus 3 gives 12 and a progress of 1.2.
        if (m_currentCount >= m_questDef.Count)
            m_state = EState.Completed;
	}

    public override int GetCurrentValue()
    {
        return m_currentCount;
    }

    public override int GetTargetValue()
    {
        return m_questDef.Count;
    }

    public override EType GetQuestType()
    {
        return EType.Count;
    }

	#endregion
}
