/*
 * Runs one battle. It holds the scene's gameplay objects and managers behind static accessors,
 * builds the level when enabled, and drives the player, projectiles, enemies and spawner each
 * frame while the game is started. OnEnable caches the battlefield bounds, computes a score from
 * the saved day and player level, generates the level data and prepares the spawner; StartNewGame
 * then switches the state to Started. Update ends the battle on player death, or once every
 * counted unit is killed, the boss is dead and the last kill's animation has stopped; it then
 * grants rewards and fires the result events after a delay. Kills reported through OnEnemyKilled
 * feed the stats, quests and loot.
 */
using System.Collections;
using System.Collections.Generic;
using RENNOTIA.SceneManager;
using RENNOTIA.Social;
using UnityEngine;
using UnityEngine.Events;
using Fabric.Answers;
using Galtevel;

public class GameManager : MonoBehaviour 
{
	public enum GameState
	{
		Idle,
		Started,
		Paused,
		Succes,
		Failed,
		Quit,
		Restart,
	}
	
	//------------------------------------------------------------------------
	[SerializeField] private float m_delayResultsScreen;
	
	[Header("Game Objects")]
	[SerializeField] private Player m_player;
	[SerializeField] private LevelDataGenerator m_levelDataGenerator;
	[SerializeField] private GameplayCamera m_mainCamera;
	[SerializeField] private BoxCollider m_battlefieldArea;
	[SerializeField] private MedievalBattleMusic m_musicComposer;
	
	[Header("Managers")]
	[SerializeField] private EnemySpawner m_enemySpawner;
	[SerializeField] private ProjectilesManager m_projectilesManager;
	[SerializeField] private LootsManager m_lootsManager;
	
	[Header("Loading")]
	[SerializeField] private ShowLoadingScene m_showGameplayLoadingScene;
	
	[Header("Events")]
	[SerializeField] private UnityEvent m_onGameStarted;
	[SerializeField] private UnityEvent m_onGameSuccess;
	[SerializeField] private UnityEvent m_onGameFailed;
	[SerializeField] private UnityEvent m_onGameRestart;
	[SerializeField] private UnityEvent m_onGameQuit;
	
	[Header("Properties")]
	[SerializeField] private int m_day1Score = 5;
	[SerializeField] private int m_scorePerDay = 3;
	[SerializeField] private int m_scorePerPlayerLevel = 2;
	
	/// <summary>
	/// Created in Awake; the spawner reaches it through the static EnemyManager accessor.
	/// </summary>
	private EnemyManager m_enemyManager;
	private GameplayStatsManager m_statsManager;
	private QuestsManager m_questsManager;
	private LevelData m_levelData;
	/// <summary>
	/// Only Started lets Update run the game; PauseGame and ResumeGame move between Started and
	/// Paused.
	/// </summary>
	private GameState m_gameState = GameState.Idle;

    /// <summary>
    /// The win check waits until this enemy's animation has stopped.
    /// </summary>
    private Enemy m_lastKilledEnemy;

	/// <summary>
	/// Assigned in Awake, and every static accessor reads it.
	/// </summary>
	private static GameManager s_instance;
	
	/// <summary>
	/// World-space edges of the battlefield collider, cached in OnEnable for the static accessors.
	/// </summary>
	private float m_minBattlefieldX;
	private float m_maxBattlefieldX;
	private float m_minBattlefieldZ;
	private float m_maxBattlefieldZ;
    private float m_centerBattlefieldZ;
	//------------------------------------------------------------------------
	
	void Awake()
	{
		// Awake runs before OnEnable on the same object, so these managers exist when OnEnable
		// calls Reset and Prepare.
		s_instance = this;
		
		m_enemyManager = new EnemyManager();
		m_statsManager = new GameplayStatsManager();
	}

	void Start()
	{
		// OnEnemyKilled and the win path in Update both use this reference.
		m_questsManager = QuestsManager.Instance;
	}

	void OnEnable()
	{
		var playerData = GameDataMain.PlayerData;

		var battlefieldBounds = m_battlefieldArea.bounds;

		var battlefieldCenter = battlefieldBounds.center;
		m_minBattlefieldX = battlefieldCenter.x - battlefieldBounds.extents.x;
		m_maxBattlefieldX = battlefieldCenter.x + battlefieldBounds.extents.x;
        m_minBattlefieldZ = battlefieldCenter.z - battlefieldBounds.extents.z;
        m_maxBattlefieldZ = battlefieldCenter.z + battlefieldBounds.extents.z;
        m_centerBattlefieldZ = battlefieldBounds.center.z;

        // Copies the saved player data into the stats before this battle starts.
        Reset();
		long score = m_day1Score;
		long currentDayToSurvive = playerData.CurrentDayToSurvive;
		// With 5, 3 and 2 as the settings, day 4 at level 6 gives 5 + 3*3 + 6*2 = 26. Day 1 gives
		// 5, whatever the level.
		if (currentDayToSurvive > 1)
		{
            score += ((currentDayToSurvive - 1) * m_scorePerDay);
            score += (playerData.PlayerLevel * m_scorePerPlayerLevel);
		}
		
		var zonesManager = ZonesManager.Instance;
		m_levelData = m_levelDataGenerator.GenerateLevelData(score, zonesManager.CurrentZone.Enemies, zonesManager.CurrentZone.Bosses, zonesManager.IsBossBattle);
		// Sound groups are built from the new level data, so this must follow generation; QuitGame
		// and ShowResultsScreen remove them.
		CreateSoundGroups();
		
		// The spawner reads its counts and buckets from this level data, and reaches the enemy
		// manager created in Awake.
		m_enemySpawner.Prepare(m_levelData);
		
		m_player.OnBeginProcess();
		m_projectilesManager.OnBeginProcess();
	}

	void Update () 
	{
		// Nothing advances while Idle, Paused or after the battle ends, so the end branches below
		// run only once.
		if (m_gameState != GameState.Started)
			return;
		
		// Death is checked before the win test, so dying on the same frame as the last kill counts
		// as a loss.
		if (m_player.IsDead())
		{
            Answers.LogLevelEnd("Day " + GameDataMain.PlayerData.CurrentDayToSurvive, 0d, false);
            m_gameState = GameState.Failed;
			
			ZonesManager.Instance.OnGameFailed();
            
            RewardPlayer(false);
            
			StartCoroutine(ShowResultsScreen(false));
		}
		else
        {
            // Requires all counted kills, the last victim's animation finished and the boss dead
            // or absent, so the final death plays out before the results.
            if (AllEnemiesDead && m_lastKilledEnemy != null && m_lastKilledEnemy.IsAnimationPlaying == false && IsBossDead)
            {
                Answers.LogLevelEnd("Day " + GameDataMain.PlayerData.CurrentDayToSurvive, 0d, true);

				long currentDay = GameDataMain.PlayerData.CurrentDayToSurvive;
                
                if (currentDay >= 1)
				{
					m_questsManager.IncrementProgress("progressive_quest1", 1);
				}
	            
				GoogleGamesManager.PostLeaderboardScore(currentDay);
	            
				// Leaving Started here makes later frames return at the top while the coroutine
				// waits.
				m_gameState = GameState.Succes;
				
	            ZonesManager.Instance.OnGameSuccess();
	            ZonesManager.Instance.MoveToNextZone();
				
	            RewardPlayer(true);
	            GameDataMain.CompletedGameplay = true;
	            StartCoroutine(ShowResultsScreen(true));
            }
			else
			{
				// The per-frame order is player, projectiles, enemies, then spawner, so new spawns
				// first update on the next frame.
				float deltaTime = Time.deltaTime;
				
				//Game/Player
				m_player.ProcessUpdate(deltaTime);
				
				//Projectiles
				m_projectilesManager.ProcessUpdate(deltaTime);
				
				//Enemies
				m_enemyManager.ProcessUpdate(deltaTime);
				
				//Enemy Spawner
				m_enemySpawner.ProcessUpdate(deltaTime);
			}
        }
	}

    /// <summary>
    /// Tears down the managers and restores normal time, which the results coroutine leaves at
    /// zero.
    /// </summary>
    public void OnEndProcess()
    {
        m_enemyManager.OnEndProcess();
        m_player.OnEndProcess();
        m_projectilesManager.OnEndProcess();

        Time.timeScale = 1;
    }
	
	//------------------------------------------------------------------------
    public void StartNewGame()
    {
        // Starts the stats again from the saved data, which the previous battle's rewards may have
        // changed.
        Reset();
        
		Time.timeScale = 1;
        
		Answers.LogLevelStart("Day " + GameDataMain.PlayerData.CurrentDayToSurvive);

		m_gameState = GameState.Started;
        m_player.Shooting.SetEnabled(true);

        if (m_onGameStarted != null)
        {
            m_onGameStarted.Invoke();
        }
    }

    public void PauseGame()
    {
        if (m_gameState == GameState.Started)
        {
			m_gameState = GameState.Paused;
            m_player.Shooting.SetEnabled(false);
            // A zero time scale also halts physics and any coroutine waiting on scaled time.
            Time.timeScale = 0;
        }
    }

    public void ResumeGame()
    {
        if (m_gameState == GameState.Paused)
        {
            Time.timeScale = 1;
            m_player.Shooting.SetEnabled(true);
			m_gameState = GameState.Started;
        }
    }

    public void QuitGame()
    {
        RemoveSoundGroups();
		
		m_gameState = GameState.Quit;
        if (m_onGameQuit != null)
        {
            m_onGameQuit.Invoke();
        }
    }

    public void RestartGame()
    {
		m_gameState = GameState.Restart;
        if (m_onGameRestart != null)
        {
            m_onGameRestart.Invoke();
        }
    }

    //------------------------------------------------------------------------
    public void OnEnemyKilled(Enemy enemy)
    {
        // Boss rewards are stored rather than added, and RewardPlayer grants them with a day
        // bonus. The boss adds no kill, which keeps AllEnemiesDead comparing regular kills with
        // the spawner total.
        if (enemy.IsBoss)
        {
            m_statsManager.BossSoftCurrency = enemy.CurrencyReward;
            m_statsManager.BossHardCurrency = enemy.HardCurrencyReward;
            m_statsManager.BossExperience = enemy.ExperienceReward;
        }
        else
        {
            m_statsManager.AddEnemyKill(1);
            m_statsManager.AddEarnedExperience(enemy.ExperienceReward);
            m_statsManager.AddEarnedCurrency(GameDataPlayer.ECurrency.Soft, enemy.CurrencyReward);
        }

        // Boss kills count toward kill quests as well.
        m_questsManager.IncrementProgress(QuestData.EType.Kill, 1);

        if (m_player.IsDamagePotionApplied() || m_player.IsSpeedPotionApplied())
        {
            m_questsManager.IncrementProgress("progressive_quest14", 1);
        }

        if (m_player.EquippedWeaponDef.ID == "weapon_bow2")
        {
            m_questsManager.IncrementProgress("progressive_quest17", 1);
        }

        if (enemy.AppliedEffectsCount > 0)
        {
            m_questsManager.IncrementProgress("progressive_quest21", 1);
        }

        // Removed from the manager after the effects count is read, since removal clears them.
        m_enemyManager.RemoveEnemy(enemy);

        // Loot and the win check receive the enemy after it has left the manager.
        m_lootsManager.OnEnemyKilled(enemy);
        m_lastKilledEnemy = enemy;
    }

    //------------------------------------------------------------------------
    IEnumerator ShowResultsScreen(bool success)
    {
        // The top bar is refreshed from the stats at once, before the delay.
        int nextLevelExperience = GameDataMain.PlayerData.GetNextLevelExperienceRequired(m_statsManager.CurrentPlayerLevel);
        Overlay_TopBar.Instance.UpdateExperience(m_statsManager.CurrentPlayerLevel, m_statsManager.CurrentPlayerExperience, nextLevelExperience, m_statsManager.CurrentAttributePoints, true);
        Overlay_TopBar.Instance.UpdateCurrency(m_statsManager.CurrentSoftCurrency, m_statsManager.CurrentHardCurrency, true);
        
		RemoveSoundGroups();
        // The delay comes from m_delayResultsScreen and follows Time.timeScale, so it runs in game
        // time.
        yield return new WaitForSeconds(m_delayResultsScreen);
        
        if (success)
        {
            if (m_onGameSuccess != null)
            {
                m_onGameSuccess.Invoke();
            }
        }
        else
        {
            if (m_onGameFailed != null)
            {
                m_onGameFailed.Invoke();
            }
        }
        
        // Time stops after the result events fire; OnEndProcess or StartNewGame restores it.
        Time.timeScale = 0;
    }

    /// <summary>
    /// Loads the stats from the saved player data and clears the last kill, which the win check
    /// needs to start empty.
    /// </summary>
    void Reset()
    {
        m_statsManager.Reset();
        m_statsManager.CurrentPlayerExperience = GameDataMain.PlayerData.PlayerExperience;
        m_statsManager.CurrentPlayerLevel = GameDataMain.PlayerData.PlayerLevel;
        m_statsManager.CurrentAttributePoints = GameDataMain.PlayerData.AttributePoints;
        m_statsManager.CurrentSoftCurrency = GameDataMain.PlayerData.GetCurrency(GameDataPlayer.ECurrency.Soft);
        m_statsManager.CurrentHardCurrency = GameDataMain.PlayerData.GetCurrency(GameDataPlayer.ECurrency.Hard);
        m_lastKilledEnemy = null;
    }

    void RewardPlayer(bool success)
    {
        var playerData = GameDataMain.PlayerData;
        // Experience and soft currency from kills and pickups are granted on a loss as well.
        playerData.AddExperience(m_statsManager.EarnedExperience);
        playerData.AddCurrency(GameDataPlayer.ECurrency.Soft, m_statsManager.EarnedSoftCurrency);
        playerData.AddCurrency(GameDataPlayer.ECurrency.Soft, m_statsManager.CollectedSoftCurrency);

        // Integer division: day 12 gives 1 + 2 = 3 hard currency.
        int hardCurrencyReward = 1 + (int)(playerData.CurrentDayToSurvive / 5);
        // Recorded on both outcomes, but only success grants it here.
        m_statsManager.RewardedVideoHardCurrency = hardCurrencyReward;
		
        if (success)
        {
			m_statsManager.AddEarnedCurrency(GameDataPlayer.ECurrency.Hard, hardCurrencyReward);
			playerData.AddCurrency(GameDataPlayer.ECurrency.Hard, hardCurrencyReward);
            // On day 12, the bonus adds 120 soft, (int)1.2 = 1 hard and 36 experience to the
            // boss's own rewards.
            if (IsBossBattle)
            {
                long rDayToSurvive = playerData.CurrentDayToSurvive;
                m_statsManager.BossSoftCurrency += (int)(rDayToSurvive * 10);
                m_statsManager.BossHardCurrency += (int)(rDayToSurvive * 0.1f);
                m_statsManager.BossExperience += (int)(rDayToSurvive * 3);

                playerData.AddExperience(m_statsManager.BossExperience);
                playerData.AddCurrency(GameDataPlayer.ECurrency.Soft, m_statsManager.BossSoftCurrency);
                playerData.AddCurrency(GameDataPlayer.ECurrency.Hard, m_statsManager.BossHardCurrency);
            }

            // The day advances only on success, so a loss replays the same day.
            GameDataMain.PlayerData.SetNextDayToSurvive();
        }
    }

    //------------------------------------------------------------------------
    void CreateSoundGroups()
    {
        // Does nothing until OnEnable has built the level.
        if (m_levelData != null)
        {
            for (int i = 0; i < m_levelData.GetEnemiesCount(); i++)
            {
                var enemy = m_levelData.GetEnemyData(i).Enemy;
                enemy.SoundGroup.CreateItems(true);
            }
            
            m_player.Barricade.SoundGroup.CreateItems(true);
        }
    }

    void RemoveSoundGroups()
    {
        if (m_levelData != null)
        {
            for (int i = 0; i < m_levelData.GetEnemiesCount(); i++)
            {
                var enemy = m_levelData.GetEnemyData(i).Enemy;
                enemy.SoundGroup.RemoveItems();
            }
        }
    }

    //------------------------------------------------------------------------
    public static bool IsGameSuccess
    {
        // These three return false when there is no instance; the other accessors read s_instance
        // directly and need Awake to have run.
        get { return s_instance != null && s_instance.m_gameState == GameState.Succes; }
    }

    public static bool IsGameFailed
    {
        get { return s_instance != null && s_instance.m_gameState == GameState.Failed; }
    }

    public static bool IsGameRunning
    {
        get { return s_instance != null && s_instance.m_gameState == GameState.Started; }
    }
	
	public static bool IsBossBattle
	{
		get 
		{ 
            // A level generated with a boss counts as a boss battle, even before the boss appears.
            return s_instance.m_levelData != null && s_instance.m_levelData.Boss != null;
		}
	}
	
	public static EnemyManager EnemyManager
	{
		get { return s_instance.m_enemyManager; }
	}
	
	public static EnemySpawner EnemySpawner
	{
		get { return s_instance.m_enemySpawner; }
	}
	
	public static ProjectilesManager ProjectilesManager
	{
		get { return s_instance.m_projectilesManager; }
	}
	
	public static Player Player
	{
		get { return s_instance.m_player; }
	}
	
	public static GameManager Instance
	{
		get { return s_instance; }
	}
	
	public static GameplayStatsManager StatsManager
	{
		get { return s_instance.m_statsManager; }
	}
	
	public static LootsManager LootsManager
	{
		get { return s_instance.m_lootsManager; }
	}

    public static MedievalBattleMusic MusicComposer
    {
        get { return s_instance.m_musicComposer; }
    }
    
	public static GameplayCamera GameplayCamera
	{
		get { return s_instance.m_mainCamera; }
	}
	
	public static BoxCollider BattlefieldArea
	{
		get { return s_instance.m_battlefieldArea; }
	}
	
	public static float MinBattlefieldX 
	{
	    get { return s_instance.m_minBattlefieldX; }
	}
	
	public static float MaxBattlefieldX
	{
	    get { return s_instance.m_maxBattlefieldX; }
	}
	
	public static float MinBattlefieldZ 
	{
	    get { return s_instance.m_minBattlefieldZ; }
	}
	
	public static float MaxBattlefieldZ
	{
	    get { return s_instance.m_maxBattlefieldZ; }
	}

    public static float CenterBattlefieldZ
    {
        get { return s_instance.m_centerBattlefieldZ; }
    }

	public static bool IsBossDead
	{
		get
		{
			// False until the boss spawns, since EnemyManager learns of it only in SpawnEnemy;
			// true for levels without a boss.
			if (s_instance.m_levelData.Boss != null)
			{
                return s_instance.m_enemyManager.Boss != null && s_instance.m_enemyManager.Boss.IsDead;
			}
			return true;
		}
	}

	public static bool AllEnemiesDead
	{
        get
        {
            // Regular kills are compared with the spawner's total, which includes units not yet
            // spawned and grows during boss waves; the boss is counted on neither side.
            return s_instance.m_statsManager.EnemyKills >= s_instance.m_enemySpawner.TotalUnitsToSpawn;
        }
	}
}
