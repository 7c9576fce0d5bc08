/*
 * Spawns a level's enemies over time at random points in this object's box collider, then keeps a
 * boss fight supplied with reinforcement waves. Prepare must run first: it sorts the level's enemy
 * entries into easy, medium and hard buckets relative to the toughest score, and sums their counts
 * into the spawn total. ProcessUpdate, called each frame by the game loop, releases timed batches
 * through SpawnEnemiesWave and SpawnEnemy, which draw from the buckets through ChooseEnemy. Once
 * the timed phase ends and a live boss is out, the buckets are refilled and full waves go out on a
 * timer.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawner : MonoBehaviour 
{
   //------------------------------------------------------------------------
	public enum EState
	{
		Idle,
		Spawning,
		Paused,
		Finished,
	}

	//------------------------------------------------------------------------
	[SerializeField] private Transform m_targetPosition;
	/// <summary>
	/// Seconds between reinforcement waves once boss waves have begun.
	/// </summary>
	[SerializeField] private float m_bossWaveSpawnTime = 5f;
	/// <summary>
	/// Seconds a live boss waits before its first reinforcement wave, unless every counted enemy
	/// dies sooner, which sends a wave at once.
	/// </summary>
	[SerializeField] private float m_bossWaveStartTime = 15f;
	/// <summary>
	/// Share of regular units, as a whole percent of the total, that must already be out before the
	/// next spawn becomes the boss. With 40 units and 50 here, the call made after 20 spawns gives
	/// the boss; with 0 the boss comes first.
	/// </summary>
	[SerializeField, Range(0, 100)] private int m_bossSpawnedTime;

	//------------------------------------------------------------------------
	private BoxCollider m_spawnArea;
	
	/// <summary>
	/// Sum of MaxCount over the level's entries. SpawnEnemy raises it whenever regular spawns pass
	/// it, as they do in boss waves, and GameManager compares kills against it.
	/// </summary>
	private int m_totalUnitsToSpawn;
	/// <summary>
	/// Defaults to Idle until Prepare sets Spawning; it becomes Finished when the units and boss
	/// are out or when the buckets run dry.
	/// </summary>
	private EState m_currentState;

    /// <summary>
    /// Counts regular units only; the boss is never added here.
    /// </summary>
    private int m_spawnedUnits;
    private float m_currentSpawnTime;
    private Enemy m_spawnedBoss;
    private float m_bossWaveElapsedTime;
	private float m_startBossWavesElapsedTime;
	private bool m_startBossWaves;
	/// <summary>
	/// Lower bound of ChooseEnemy's roll, raised through each wave so that later picks lean toward
	/// easy enemies.
	/// </summary>
	private float m_chooseEnemyPercentageModifier;
	
	/// <summary>
	/// Nothing in this class gives it a level value, so it stays 1.
	/// </summary>
	private int m_minSpawnAtOnce = 1;
    private int m_maxSpawnAtOnce = 1;
    private float m_spawnTime = 1;
    /// <summary>
    /// Cap for the next timed batch. It shrinks by one per batch and wraps back to m_maxSpawnAtOnce
    /// once it drops below the minimum.
    /// </summary>
    private int m_currentMaxSpawnAtOnce = 1;
	private int m_maxEnemiesOnBattlefield = 1;

    private EnemyManager m_enemyManager;
    private LevelData m_levelData;

    /// <summary>
    /// Every entry of the level, per bucket, kept so ResetEnemyChoicesLists can refill the current
    /// lists.
    /// </summary>
    private List<LevelEnemyData> m_easyEnemyTotalChoices = new List<LevelEnemyData>();
    private List<LevelEnemyData> m_mediumEnemyTotalChoices = new List<LevelEnemyData>();
    private List<LevelEnemyData> m_hardEnemyTotalChoices = new List<LevelEnemyData>();
    
    /// <summary>
    /// Entries that can still be picked; ChooseEnemyFromList drops an entry once its count reaches
    /// MaxCount.
    /// </summary>
    private List<LevelEnemyData> m_easyEnemyCurrentChoices = new List<LevelEnemyData>();
    private List<LevelEnemyData> m_mediumEnemyCurrentChoices = new List<LevelEnemyData>();
    private List<LevelEnemyData> m_hardEnemyCurrentChoices = new List<LevelEnemyData>();

	/// <summary>
	/// Created on the first AddOnBossSpawnedListener call, so it stays null while nobody listens.
	/// </summary>
	private List<System.Action<Enemy>> m_onBossSpawned;
	
	//------------------------------------------------------------------------
	public int SpawnedUnits { get { return m_spawnedUnits; } }
	public Enemy SpawnedBoss { get { return m_spawnedBoss; } }
	public bool IsFinished { get { return m_currentState == EState.Finished; } }
	public int TotalUnitsToSpawn { get { return m_totalUnitsToSpawn; } }

	public bool IsBossSpawned { get { return m_spawnedBoss != null; } }

	//------------------------------------------------------------------------
	public void Prepare(LevelData levelData)
    {
        // The cast yields null for any other collider shape, and GetPointInCollider needs a box
        // here.
        m_spawnArea = GetComponent<Collider>() as BoxCollider;
        m_enemyManager = GameManager.EnemyManager;

        // Clearing every list and counter lets Prepare run again for a new level on the same
        // component.
        m_hardEnemyTotalChoices.Clear();
        m_mediumEnemyTotalChoices.Clear();
        m_easyEnemyTotalChoices.Clear();

        m_hardEnemyCurrentChoices.Clear();
        m_mediumEnemyCurrentChoices.Clear();
        m_easyEnemyCurrentChoices.Clear();

		m_spawnedBoss = null;
		m_bossWaveElapsedTime = 0;
		m_startBossWavesElapsedTime = 0;
		m_startBossWaves = false;
        
		m_chooseEnemyPercentageModifier = 0;

        m_spawnTime = levelData.SpawnTime;
        // Starting the timer full makes the first batch spawn on the first spawning frame.
        m_currentSpawnTime = m_spawnTime;
        
		m_totalUnitsToSpawn = 0;
		m_spawnedUnits = 0;

        m_levelData = levelData;
        float maxDifficulty = 0;

        // The first pass finds the highest difficulty score, so the second pass can rate each
        // enemy against it.
        for (int i = 0; i < m_levelData.GetEnemiesCount(); i++)
        {
            var enemyData = m_levelData.GetEnemyData(i);
            float difficultyScore = enemyData.Enemy.DifficultyScore;
            if (difficultyScore > maxDifficulty)
                maxDifficulty = difficultyScore;
        }

        for (int i = 0; i < m_levelData.GetEnemiesCount(); i++)
        {
            var enemyData = m_levelData.GetEnemyData(i);
            float difficultyScore = enemyData.Enemy.DifficultyScore;
            // With a top score of 8, an enemy scoring 6 is 75% and hard, 4 is 50% and medium, and
            // 2 is 25% and easy. If every score is zero, the ratio is NaN, fails both tests and
            // lands in easy.
            float expressedPercentage = (difficultyScore / maxDifficulty) * 100;
            if (expressedPercentage >= 75)
            {
                m_hardEnemyTotalChoices.Add(enemyData);
                m_hardEnemyCurrentChoices.Add(enemyData);
            }
            else if (expressedPercentage >= 40)
            {
                m_mediumEnemyTotalChoices.Add(enemyData);
                m_mediumEnemyCurrentChoices.Add(enemyData);
            }
            else
            {
                m_easyEnemyTotalChoices.Add(enemyData);
                m_easyEnemyCurrentChoices.Add(enemyData);
            }

            // Each entry adds its MaxCount once; the boss is not part of this total.
            m_totalUnitsToSpawn += enemyData.MaxCount;
        }
		
        if (m_minSpawnAtOnce < 0)
            m_minSpawnAtOnce = 1;

        // Only negative values are replaced; zero is kept.
        m_maxSpawnAtOnce = levelData.MaxEnemiesSpawnAtOnce;
        if (m_maxSpawnAtOnce < 0)
            m_maxSpawnAtOnce = 1;

        m_currentMaxSpawnAtOnce = m_maxSpawnAtOnce;
		m_maxEnemiesOnBattlefield = levelData.MaxEnemiesOnBattlefield;
		
		m_currentState = EState.Spawning;
    }

    /// <summary>
    /// In Spawning, this releases a batch each time the timer fills. In any other state, it acts
    /// only while a spawned boss is alive, sending reinforcement waves.
    /// </summary>
    public void ProcessUpdate(float deltaTime)
    {   
		if (m_currentState == EState.Spawning)
		{
			// While more enemies than the limit are alive, the timer is held, so the next batch
			// waits for kills; at exactly the limit, spawning goes on.
			if (m_enemyManager.GetEnemiesCount() > m_maxEnemiesOnBattlefield)
                return;

			m_currentSpawnTime += Time.deltaTime;
			if (m_currentSpawnTime >= m_spawnTime)
			{
                int enemiesToSpawn;
                // Batch caps cycle downward. With min 1 and max 3, the caps run 3, 2, 1, then back
                // to 3, and each batch draws a random size up to its cap.
                if (m_minSpawnAtOnce == m_currentMaxSpawnAtOnce)
                {
                    enemiesToSpawn = m_minSpawnAtOnce;
                }
                else
                {
                    enemiesToSpawn = Random.Range(m_minSpawnAtOnce, m_currentMaxSpawnAtOnce + 1); //Max is exclusive
                }

                m_currentMaxSpawnAtOnce--;
                if (m_currentMaxSpawnAtOnce < m_minSpawnAtOnce)
                    m_currentMaxSpawnAtOnce = m_maxSpawnAtOnce;
                
                SpawnEnemiesWave(enemiesToSpawn);
				m_currentSpawnTime = 0;

                // A batch may overshoot the total, but SpawnEnemy lifts the total to match, so
                // this check still ends spawning, once the level's boss is out too.
                if (m_spawnedUnits >= m_totalUnitsToSpawn && (m_levelData.Boss == null || m_spawnedBoss != null))
                    m_currentState = EState.Finished;
			}
		}
		else
		{
			if (m_spawnedBoss != null && m_spawnedBoss.IsDead == false)
			{
				// Kills have caught up with the total, so a full wave goes out at once and timed
				// waves start. Each regular spawn that takes m_spawnedUnits past the total lifts
				// the total with it, so kills fall behind again.
				if (GameManager.AllEnemiesDead)
				{
                    // The buckets were drained in the timed phase; without a refill, ChooseEnemy
                    // would find nothing and SpawnEnemy would stop at once.
                    ResetEnemyChoicesLists();
					SpawnEnemiesWave(m_maxSpawnAtOnce);
					m_startBossWaves = true;
				}
				else
				{
					// The first timed wave waits m_bossWaveStartTime; after that, one comes every
					// m_bossWaveSpawnTime.
					if (m_startBossWaves)
					{
						m_bossWaveElapsedTime += deltaTime;
						if (m_bossWaveElapsedTime >= m_bossWaveSpawnTime)
						{
							m_bossWaveElapsedTime = 0;
                            ResetEnemyChoicesLists();
							SpawnEnemiesWave(m_maxSpawnAtOnce);
						}
					}
					else
					{
						m_startBossWavesElapsedTime += deltaTime;
						if (m_startBossWavesElapsedTime >= m_bossWaveStartTime)
						{
							m_startBossWavesElapsedTime = 0;
                            ResetEnemyChoicesLists();
							SpawnEnemiesWave(m_maxSpawnAtOnce);
							m_startBossWaves = true;
						}
					}
				}
			}
		}
    }

	/// <summary>
	/// Listeners run in the order added, right after EnemyManager learns of the boss; a listener
	/// added twice is called twice.
	/// </summary>
	public void AddOnBossSpawnedListener(System.Action<Enemy> listener)
	{
		if (m_onBossSpawned == null)
        {
            m_onBossSpawned = new List<System.Action<Enemy>>();
        }
        
		m_onBossSpawned.Add(listener);
	}

	/// <summary>
	/// Removes one occurrence, and does nothing if no listener was ever added.
	/// </summary>
	public void RemoveOnBossSpawnedListener(System.Action<Enemy> listener)
	{
		if (m_onBossSpawned != null)
        {
            m_onBossSpawned.Remove(listener);
        }
	}
	
	//------------------------------------------------------------------------
    public void SpawnEnemiesWave(int enemiesToSpawn)
    {
        // The roll floor restarts at zero for each wave and rises by 1/n per spawn. For a wave of
        // 4, the picks draw from 0-100, 25-100, 50-100 and 75-100, so only the first can reach
        // hard and only the first two can reach medium.
        m_chooseEnemyPercentageModifier = 0;
        for (int i = 0; i < enemiesToSpawn; i++)
        {
            SpawnEnemy();
            m_chooseEnemyPercentageModifier += (1.0f / enemiesToSpawn);
            // Once the battlefield limit is passed, the rest of the wave is dropped, not deferred.
            if (m_enemyManager.GetEnemiesCount() > m_maxEnemiesOnBattlefield)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Spawns one enemy and registers it: the boss, once the level has one and enough units are
    /// out, or otherwise a pick from the buckets.
    /// </summary>
    public void SpawnEnemy()
	{
		Enemy enemyToSpawn = null;
		
		bool isBoss = false;
		if (m_levelData.Boss != null && m_spawnedBoss == null)
		{
			// The percent is truncated to a whole number: 7 of 40 gives 17.
			int percentageSpawned = (int)((m_spawnedUnits / (float)m_totalUnitsToSpawn) * 100);
			if (percentageSpawned >= m_bossSpawnedTime)
			{
				enemyToSpawn = m_levelData.Boss;
				isBoss = true;
			}
			else
			{
				enemyToSpawn = ChooseEnemy();
			}
		}
		else
		{
            enemyToSpawn = ChooseEnemy();
        }
		
		// A null pick means every bucket is empty, so spawning ends here even if the unit total
		// was not reached.
		if (enemyToSpawn == null)
        {
            m_currentState = EState.Finished;
            return;
        }
        
		Vector3 point = GetPointInCollider(m_spawnArea);
		Transform enemyTransform = enemyToSpawn.transform;
		// Keeps the prefab's own height; the box supplies only x and z.
		point.y = enemyTransform.position.y;
		
		var enemyInstance = PoolBoss.SpawnInPool(enemyTransform, point, Quaternion.identity);
		
		var enemy = enemyInstance.GetComponent<Enemy>();
		enemy.OnBeginProcess();
		enemy.SetTarget(m_targetPosition);
		
		if (isBoss)
		{
			m_spawnedBoss = enemy;
			GameManager.EnemyManager.OnBossSpawned(m_spawnedBoss);
			
			if (m_onBossSpawned != null)
			{
				for (int i = 0; i < m_onBossSpawned.Count; i++)
				{
					m_onBossSpawned[i](m_spawnedBoss);
				}
			}
		}
		else
		{
			// Only regular units join EnemyManager's list and the spawned count; the boss went
			// through OnBossSpawned above.
			GameManager.EnemyManager.AddEnemy(enemy);
			m_spawnedUnits++;
		}

        //Safety to avoid infinite loop
        if (m_spawnedUnits > m_totalUnitsToSpawn)
            m_totalUnitsToSpawn = m_spawnedUnits;
    }
	
	//------------------------------------------------------------------------
    private Enemy ChooseEnemy()
    {

        // The roll runs from the wave's floor to 100. A roll of 40 or more prefers easy, 5 up to
        // 40 prefers medium, and under 5 prefers hard. Each case falls back to the other buckets
        // in the order written and returns null when all are empty.
        float percentage = UnityEngine.Random.Range(m_chooseEnemyPercentageModifier, 1.0f) * 100;

        if (percentage >= 40)
        {
            if (m_easyEnemyCurrentChoices.Count > 0)
            {
                return ChooseEnemyFromList(m_easyEnemyCurrentChoices);
            }
            else
            {
                if (m_mediumEnemyCurrentChoices.Count > 0)
                {
                    return ChooseEnemyFromList(m_mediumEnemyCurrentChoices);
                }
                else if (m_hardEnemyCurrentChoices.Count > 0)
                {
                    return ChooseEnemyFromList(m_hardEnemyCurrentChoices);
                }
                else
                {
                    return null;
                }
            }
        }
        else if (percentage >= 5)
        {
            if (m_mediumEnemyCurrentChoices.Count > 0)
            {
                return ChooseEnemyFromList(m_mediumEnemyCurrentChoices);
            }
            else
            {
                if (m_easyEnemyCurrentChoices.Count > 0)
                {
                    return ChooseEnemyFromList(m_easyEnemyCurrentChoices);
                }
                else if (m_hardEnemyCurrentChoices.Count > 0)
                {
                    return ChooseEnemyFromList(m_hardEnemyCurrentChoices);
                }
                else
                {
                    return null;
                }
            }
        }
        else
        {
            if (m_hardEnemyCurrentChoices.Count > 0)
            {
                return ChooseEnemyFromList(m_hardEnemyCurrentChoices);
            }
            else
            {
                if (m_easyEnemyCurrentChoices.Count > 0)
                {
                    return ChooseEnemyFromList(m_easyEnemyCurrentChoices);
                }
                else if (m_mediumEnemyCurrentChoices.Count > 0)
                {
                    return ChooseEnemyFromList(m_mediumEnemyCurrentChoices);
                }
                else
                {
                    return null;
                }
            }
        }
    }

    /// <summary>
    /// Picks a random entry and counts it; the entry leaves the list once its count reaches
    /// MaxCount, until the next reset refills it.
    /// </summary>
    private Enemy ChooseEnemyFromList(List<LevelEnemyData> enemyChoices)
    {
        if (enemyChoices.Count <= 0)
            return null;

        // Unity's integer Random.Range excludes the upper bound, so every index is valid.
        int index = Random.Range(0, enemyChoices.Count);
        var enemyData = enemyChoices[index];
        enemyData.IncrementCurrentCount();
        if (enemyData.CurrentCount >= enemyData.MaxCount)
        {
            enemyChoices.Remove(enemyData);
        }
        return enemyData.Enemy;
    }

	/// <summary>
	/// Restores every bucket to all its entries with counts reset, so boss waves can draw from the
	/// full roster again.
	/// </summary>
	private void ResetEnemyChoicesLists()
	{
        m_easyEnemyCurrentChoices.Clear();
        m_mediumEnemyCurrentChoices.Clear();
        m_hardEnemyCurrentChoices.Clear();

        for (int i = 0; i < m_easyEnemyTotalChoices.Count; i++)
        {
            m_easyEnemyTotalChoices[i].ResetCurrentCount();
            m_easyEnemyCurrentChoices.Add(m_easyEnemyTotalChoices[i]);
        }

        for (int i = 0; i < m_mediumEnemyTotalChoices.Count; i++)
        {
            m_mediumEnemyTotalChoices[i].ResetCurrentCount();
            m_mediumEnemyCurrentChoices.Add(m_mediumEnemyTotalChoices[i]);
        }

        for (int i = 0; i < m_hardEnemyTotalChoices.Count; i++)
        {
            m_hardEnemyTotalChoices[i].ResetCurrentCount();
            m_hardEnemyCurrentChoices.Add(m_hardEnemyTotalChoices[i]);
        }
    }
	
	//------------------------------------------------------------------------
    private Vector3 GetPointInCollider(BoxCollider area)
    {
        // Collider bounds are world-space and axis-aligned, so the area follows the object's
        // position and scale, and a rotated box is sampled over its outer extent.
        Bounds bounds = area.bounds;
        var center = bounds.center;
        float xMin = center.x - bounds.extents.x;
        float zMin = center.z - bounds.extents.z;
        float xMax = center.x + bounds.extents.x;
        float zMax = center.z + bounds.extents.z;
        
		float posX = Random.Range(xMin, xMax);
        float posZ = Random.Range(zMin, zMax);
       
		// y is left at zero; SpawnEnemy replaces it.
		Vector3 pos = new Vector3(posX, 0, posZ);
        pos.x = Mathf.Clamp(pos.x, xMin, xMax);
        pos.z = Mathf.Clamp(pos.z, zMin, zMax);
       
		return pos;
    }
}
