/*
 * Tracks a one-step task quest whose only progress is a saved done flag. Any call to
 * IncrementProgress finishes it, and the target is fixed at 1.
 */
using RENNOTIA.Save;

public class QuestTaskData : QuestData
{
    //-------------------------------------------------
    #region Private Variables
    //-------------------------------------------------

    private bool m_isCompleted = false;

    private QuestTaskDef m_questDef;

    #endregion


	//-------------------------------------------------
	#region Public Methods
	//-------------------------------------------------

    public QuestTaskData(QuestDef questDef, EState questState = EState.Locked) : base(questDef, questState)
    {
        // Null for a definition that is not a QuestTaskDef, and the save keys then depend on it.
        m_questDef = questDef as QuestTaskDef;
    }

	public override void Load(SaveFile saveFile, string tag)
	{
		base.Load(saveFile, tag);
		// A missing key keeps false, so progress reads 0 until the task has been saved as done.
		m_isCompleted = saveFile.Read(string.Format("{0}.Quest.{1}.IsCompleted", tag, m_questDef.ID), m_isCompleted);
	}

	public override void Save(SaveFile saveFile, string tag)
    {
        base.Save(saveFile, tag);
		saveFile.Write(string.Format("{0}.Quest.{1}.IsCompleted", tag, m_questDef.ID), m_isCompleted);
	}

	public override void IncrementProgress(int progressValue)
	{
        // progressValue is ignored: a call with 0 or a negative value still completes the task,
        // whatever the current state.
        m_isCompleted = true;
        m_state = EState.Completed;
	}

    public override int GetCurrentValue()
    {
        // The current value comes from the saved completion flag. The target is 1, so progress is
        // 0 or 1.
        return m_isCompleted ? 1 : 0;
    }

    public override int GetTargetValue()
    {
        return 1;
    }

    public override EType GetQuestType()
    {
        return EType.Task;
    }
    #endregion
}
