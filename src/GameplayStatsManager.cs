/// <summary>
/// What one battle earned, next to a snapshot of the player's progress taken when it started
/// (the Current* values), so the results can count up from the old values.
/// </summary>
public class GameplayStatsManager
{
    //-------------------------------------------------
    #region Private Variables
    //-------------------------------------------------

    private int m_enemyKills;
    private int m_earnedExperience;
    private int m_earnedSoftCurrency;
    private int m_earnedHardCurrency;

    #endregion


    //-------------------------------------------------
    #region Accessors
    //-------------------------------------------------

    // Snapshot of the player before the battle.
    public int CurrentPlayerExperience { get; set; }
    public int CurrentPlayerLevel { get; set; }
    public int CurrentAttributePoints { get; set; }
    public int CurrentSoftCurrency { get; set; }
    public int CurrentHardCurrency { get; set; }

    // Battle earnings.
    public int EnemyKills { get { return m_enemyKills; } }
    public int EarnedExperience { get { return m_earnedExperience; } }
    public int EarnedSoftCurrency { get { return m_earnedSoftCurrency; } }
    public int EarnedHardCurrency { get { return m_earnedHardCurrency; } }
    /// <summary>
    /// Soft currency picked up from loot.
    /// </summary>
    public int CollectedSoftCurrency { get; set; }
    public int BossSoftCurrency { get; set; }
    public int BossHardCurrency { get; set; }
    public int BossExperience { get; set; }
    /// <summary>
    /// The crystals a rewarded video pays on this battle's results (doubled on a victory).
    /// </summary>
    public int RewardedVideoHardCurrency { get; set; }

    /// <summary>
    /// Everything soft the battle gave: kills, loot and the boss.
    /// </summary>
    public int TotalEarnedSoftCurrency { get { return m_earnedSoftCurrency + CollectedSoftCurrency + BossSoftCurrency; } }

    #endregion


    //-------------------------------------------------
    #region Methods
    //-------------------------------------------------

    public void Reset()
    {
        CurrentPlayerExperience = 0;
        CurrentPlayerLevel = 0;
        CurrentAttributePoints = 0;
        CurrentSoftCurrency = 0;
        CurrentHardCurrency = 0;

        m_enemyKills = 0;
        m_earnedExperience = 0;
        m_earnedSoftCurrency = 0;
        m_earnedHardCurrency = 0;
        CollectedSoftCurrency = 0;
        BossSoftCurrency = 0;
        BossHardCurrency = 0;
        BossExperience = 0;
        RewardedVideoHardCurrency = 0;
    }

    public void AddEnemyKill(int kills)
    {
        m_enemyKills += kills;
    }

    public void AddEarnedExperience(int experience)
    {
        m_earnedExperience += experience;
    }

    public void AddEarnedCurrency(GameDataPlayer.ECurrency currencyType, int amount)
    {
        switch (currencyType)
        {
            case GameDataPlayer.ECurrency.Soft: m_earnedSoftCurrency += amount; break;
            case GameDataPlayer.ECurrency.Hard: m_earnedHardCurrency += amount; break;
        }
    }

    #endregion
}
