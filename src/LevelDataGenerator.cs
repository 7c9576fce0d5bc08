using UnityEngine;
using System.Collections.Generic;

public class LevelDataGenerator : MonoBehaviour
{
    #region Inspector Properties

    [SerializeField] [Range(1, 100)] private float m_strongestEnemyPct = 20;

    [SerializeField] [Range(1, 100)] private float m_weakestEnemyPct = 20;
    
    [SerializeField] [Range(1, 100)] private float m_maxSpawnAtOncePct = 10;

    [SerializeField] private float m_maxSpawnTime = 4;

    [SerializeField] private float m_minSpawnTime = 1.0f;

    [SerializeField] [Range(1, 100)] private float m_spawnTimeReductionPct = 2;

    [SerializeField] private int m_maxEnemiesOnBattlefield = 10;

    #endregion
    
    /// <summary>
    /// Spends the score on randomly chosen enemies until not even the weakest melee enemy fits,
    /// then works out pacing from the resulting count.
    /// </summary>
    public LevelData GenerateLevelData(long score, Enemy[] enemies, Enemy[] bosses, bool isBossBattle)
    {
        LevelData levelData = new LevelData();

        List<Enemy> eligibleEnemies = new List<Enemy>();
        // enemies must have at least one element. The weakest-enemy fallback is enemies[0] until an
        // eligible melee enemy is found.
        Enemy weakestEnemy = enemies[0];

        // For example, score 100 at 20% sets the strongest allowed difficulty to 20, floored at 1.
        int strongestEnemyScore = (int)((m_strongestEnemyPct * score) / 100.0f);

        if (strongestEnemyScore <= 0)
            strongestEnemyScore = 1;

        int weakestEnemyScore = (int)((m_weakestEnemyPct * score) / 100.0f);

        int weakestPowerScore = strongestEnemyScore + 1;

        int lowestUnderWeakestScore = 0;

        // Capped at 4 so large scores still leave low-difficulty enemies eligible.
        if (weakestEnemyScore > 4)
            weakestEnemyScore = 4;
        
        // Get eligible enemies to spawn in the battlefield
        for (int i = 0; i < enemies.Length; ++i)
        {            
            if (enemies[i].DifficultyScore <= strongestEnemyScore)
            {
                if (enemies[i].DifficultyScore >= weakestEnemyScore)
                {
                    eligibleEnemies.Add(enemies[i]);

                    if (enemies[i] is EnemyMelee && 
                        enemies[i].DifficultyScore < weakestPowerScore)
                    {                      
                        weakestEnemy = enemies[i];
                        weakestPowerScore = enemies[i].DifficultyScore;
                    }
                }
                else if (enemies[i].DifficultyScore > lowestUnderWeakestScore)
                {                   
                    lowestUnderWeakestScore = enemies[i].DifficultyScore;
                }
            }
        }

        // If we didn't managed to add any enemy into the eligibleEnemies, it means we are on the edges of what the player 
        // can do, shouldn't be any other way around this
        if (eligibleEnemies.Count <= 0)
        {            
            // We can allow about a 30 percent margin of error for considering a enemy eligible,
            // still no stronger than the strongest allowed score
            int margin = (30 * lowestUnderWeakestScore) / 100;

            for (int i = 0; i < enemies.Length; ++i)
            {
                if (enemies[i].DifficultyScore >= lowestUnderWeakestScore - margin &&
                    enemies[i].DifficultyScore <= strongestEnemyScore)
                {
                    eligibleEnemies.Add(enemies[i]);
                }
            }
        }

        int enemiesSpawned = 0; // Number of enemies in the battlefield

        long currentScore = score; // Current score to dynamically change the eligible enemies if needed

        // Once the pool is empty, the fallback weakest enemy keeps being added until the remaining
        // score is below its difficulty.
        while (currentScore >= weakestEnemy.DifficultyScore)
        {            
            Enemy newEnemy;

            if (eligibleEnemies.Count > 0)
            {                
                int randomEnemyIndex = Random.Range(0, eligibleEnemies.Count);
                newEnemy = eligibleEnemies[randomEnemyIndex];
            }
            else
            {                
                newEnemy = weakestEnemy;
            }

            // An existing entry's count goes up instead of the type being added again.
            LevelEnemyData currentEnemyData = levelData.GetEnemyData(newEnemy);

            if(currentEnemyData == null)
            {
                currentEnemyData = new LevelEnemyData(newEnemy);

                levelData.AddEnemy(currentEnemyData);
            }

            enemiesSpawned += 1; // Increment the amount of enemies in the battlefield

            currentEnemyData.IncrementMaxCount();
            
            currentScore -= newEnemy.DifficultyScore; // Subtract enemy score to create a new one
            
            // Calculate new strongest enemy score
            strongestEnemyScore = (int)((m_strongestEnemyPct * currentScore) / 100.0f);

            if (strongestEnemyScore < 1)
            {
                strongestEnemyScore = 1;
            }
            
            // Remove eligible enemies that are stronger than what the strongest score allows
            for (int i = eligibleEnemies.Count - 1; i >= 0; --i)
            {                
                Enemy currentEnemy = eligibleEnemies[i];

                if (currentEnemy.DifficultyScore > strongestEnemyScore)
                {                    
                    eligibleEnemies.Remove(currentEnemy);
                }
            }
        }
                
        // For example, 10% of 35 enemies gives 3.
        levelData.MaxEnemiesSpawnAtOnce = (int)(m_maxSpawnAtOncePct * enemiesSpawned) / 100;

        // For example, 2% of 50 enemies gives 4 - 1 = 3 seconds, never going below m_minSpawnTime.
        levelData.SpawnTime = m_maxSpawnTime - ((m_spawnTimeReductionPct * enemiesSpawned) / 100.0f);

        RENNOTIA.Debugging.Debug.Log("LevelDataGenerator:GenerateLevelData SpawnTime = " + levelData.SpawnTime);

        if (levelData.SpawnTime < m_minSpawnTime)
            levelData.SpawnTime = m_minSpawnTime;               

        // Integer division: every 30 score points allow one more enemy on the battlefield.
        levelData.MaxEnemiesOnBattlefield = m_maxEnemiesOnBattlefield + (int) (score / 30L);

        if (isBossBattle && bosses != null && bosses.Length > 0)
        {          
            levelData.Boss = bosses[0]; // We always get the first one to make it sequential                
        }

        return levelData;
    }    
}
