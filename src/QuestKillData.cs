/*
 * Tracks a kill quest. IncrementProgress adds kills to a running total and marks the quest
 * Completed once the total reaches the Kills target of its QuestKillDef. Save and Load persist the
 * total after the base state.
 */
using RENNOTIA.Save;

public class QuestKillData : QuestData
{
    //-------------------------------------------------
    #region Private Variables
    //-------------------------------------------------

    private int m_currentKills = 0;

    private QuestKillDef m_questDef;

    #endregion


	//-------------------------------------------------
	#region Public Methods
	//-------------------------------------------------

    public QuestKillData(QuestDef questDef, EState questState = EState.Locked) : base(questDef, questState)
    {
        // Gives null for a definition that is not a QuestKillDef, yet Load, Save and the target
        // getter all read it.
        m_questDef = questDef as QuestKillDef;
    }

	public override void Load(SaveFile saveFile, string tag)
	{
		base.Load(saveFile, tag);
		// Read with the current total as the default, so a save without this key keeps 0.
		m_currentKills = saveFile.Read(string.Format("{0}.Quest.{1}.CurrentKills", tag, m_questDef.ID), m_currentKills);
	}

	public override void Save(SaveFile saveFile, string tag)
    {
        base.Save(saveFile, tag);
		saveFile.Write(string.Format("{0}.Quest.{1}.CurrentKills", tag, m_questDef.ID), m_currentKills);
	}

	public override void IncrementProgress(int progressValue)
	{
        m_currentKills += progressValue;

        if (m_currentKills >= m_questDef.Kills)
            m_state = EState.Completed;
	}
    
    public override int GetCurrentValue()
    {
        return m_currentKills;
    }

    public override int GetTargetValue()
    {
        return m_questDef.Kills;
    }

    public override EType GetQuestType()
    {
        return EType.Kill;
    }

	#endregion
}
