/*
 * Holds a player's runtime state for one quest definition as a one-way state machine from Locked
 * through Unlocked, Active and Completed to ClaimedReward, plus a flag telling the UI a quest is
 * new. Each transition method moves only from its single predecessor state, so calls made out of
 * order do nothing. Subclasses supply the current and target values, the progress handling and any
 * extra saved fields, while Load and Save here handle the shared state.
 */
using RENNOTIA.Save;

public class QuestData
{
    public enum EState { Locked = 0, Unlocked, Active, Completed, ClaimedReward }
    public enum EType { None = 0, Count, Kill, Task }

    //-------------------------------------------------
    #region Private Variables
    //-------------------------------------------------

    private QuestDef m_questDef;
    protected EState m_state;
	protected bool m_indicateNewQuest;

	#endregion


	//-------------------------------------------------
	#region Public Methods
	//-------------------------------------------------

	public QuestData(QuestDef questDef, EState questState = EState.Locked)
    {
        m_questDef = questDef;
        m_state = questState;
    }

	public virtual void Load(SaveFile saveFile, string tag)
	{
		// Load passes the in-memory value as the default, so a missing key leaves the
		// constructor's state in place.
		m_state = saveFile.Read(string.Format("{0}.Quest.{1}.State", tag, m_questDef.ID), m_state);
		m_indicateNewQuest = saveFile.Read(string.Format("{0}.Quest.{1}.IndicateNewQuest", tag, m_questDef.ID), m_indicateNewQuest);
	}

	public virtual void Save(SaveFile saveFile, string tag)
    {
		// Keys take the form "{tag}.Quest.{ID}.State", and subclasses add their own suffix under
		// the same prefix, so two quests with the same ID would share keys.
		saveFile.Write(string.Format("{0}.Quest.{1}.State", tag, m_questDef.ID), m_state);
		saveFile.Write(string.Format("{0}.Quest.{1}.IndicateNewQuest", tag, m_questDef.ID), m_indicateNewQuest);
    }

	public virtual void IncrementProgress(int progressValue)
	{
	}

    public virtual int GetCurrentValue()
    {
        return 0;
    }

    public virtual int GetTargetValue()
    {
        return 0;
    }

    public virtual float GetProgress()
    {
        // With the base values of 0 for both, this float division gives NaN rather than throwing,
        // and a subclass target above zero gives a ratio that can exceed 1.
        return (float)GetCurrentValue() / GetTargetValue();
    }

    public void UnlockQuest()
    {
        if (m_state == EState.Locked)
        {
            m_state = EState.Unlocked;
            m_indicateNewQuest = true;
        }
    }

    public void SetQuestActive()
    {
        if (m_state == EState.Unlocked)
        {
            m_state = EState.Active;
            // Activation raises the new-quest flag again, even if the player cleared it after
            // unlocking.
            m_indicateNewQuest = true;
        }
    }

    public void SetRewardClaimed()
    {
        if (m_state == EState.Completed)
        {
            m_state = EState.ClaimedReward;
            m_indicateNewQuest = false;
        }
    }

    public void SetQuestCompleted()
    {
        if (m_state == EState.Active)
        {
            // Subclasses' IncrementProgress sets Completed directly, without going through this
            // method.
            m_state = EState.Completed;
        }
    }

    public void DisableNewQuestIndicator()
    {
        m_indicateNewQuest = false;
    }

    public bool IsCompleted()
    {
        return m_state == EState.Completed;
    }

    public bool IsActive()
    {
        return m_state == EState.Active;
    }

    public bool IsRewardClaimed()
    {
        return m_state == EState.ClaimedReward;
    }

    public bool ShouldIndicateNewQuest()
    {
        return m_indicateNewQuest;
    }

    public virtual EType GetQuestType()
	{
        return EType.None;
	}

	#endregion

	//-------------------------------------------------
	#region Accessors
	//-------------------------------------------------
    public EState State         { get { return m_state; } }

    public QuestDef QuestDef    { get { return m_questDef; } }
	#endregion
}
