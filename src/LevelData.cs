/*
 * Describes one level: a list of spawn entries, one per enemy type, plus spawn limits, spawn time
 * and an optional boss.
 */
using System.Collections.Generic;

public class LevelData
{
    private List<LevelEnemyData> m_enemies = new List<LevelEnemyData>();

    public int MaxEnemiesSpawnAtOnce { get; set; }

    public int MaxEnemiesOnBattlefield { get; set; }

    public float SpawnTime { get; set; }

    public Enemy Boss { get; set; }

    public void AddEnemy(LevelEnemyData enemyData)
    {
        m_enemies.Add(enemyData);
    }

    public LevelEnemyData GetEnemyData(Enemy enemy)
    {
        for (int i = 0; i < m_enemies.Count; ++i)
        {
            // Entries match on object name, so different instances with the same name share an
            // entry; returns null when none matches.
            if (m_enemies[i].Enemy.name == enemy.name)
            {
                return m_enemies[i];
            }
        }
        return null;
    }

    public LevelEnemyData GetEnemyData(int index)
    {
        // An index at or past the end gives null rather than an exception.
        if (m_enemies != null && index < m_enemies.Count)
        {
            return m_enemies[index];
        }

        return null;
    }

    public int GetEnemiesCount()
    {
        return m_enemies.Count;
    }
}
