/*
 * Keeps the list of regular enemies plus an optional boss, ticks them with a passed-in delta, and
 * clears both in OnEndProcess.
 */
using System.Collections.Generic;

public class EnemyManager
{    
    private Enemy m_boss;

    private List<Enemy> m_enemies = new List<Enemy>();

    public Enemy Boss
    {
        get { return m_boss; }
    }

    public void OnEndProcess()
    {        
        m_enemies.Clear();
        m_boss = null;
    }

    public void ProcessUpdate(float deltaTime)
    {
        // The boss is ticked first and only while alive; listed enemies are ticked without any
        // check.
        if (m_boss != null &&
            !m_boss.IsDead)
        {
            m_boss.ProcessUpdate(deltaTime);
        }

        for (int i = 0; i < m_enemies.Count; ++i)
        {
            m_enemies[i].ProcessUpdate(deltaTime);
        }         
    }

    public void AddEnemy(Enemy enemy)
    {
        m_enemies.Add(enemy);
    }

    public void RemoveEnemy(Enemy enemy)
    {
        // The enemy is told to end processing before it leaves the list.
        enemy.OnEndProcess();
        m_enemies.Remove(enemy);
    }

    public void OnBossSpawned(Enemy boss)
    {
        m_boss = boss;

        // Boss health grows by two per current day, e.g. day 5 adds 10.
        m_boss.Health += GameDataMain.PlayerData.CurrentDayToSurvive * 2L;
    }

    public List<Enemy> GetEnemies()
    {
        // Returns the live list itself, not a copy.
        return m_enemies;
    }

    public int GetEnemiesCount()
    {
        return m_enemies.Count;
    }
}
