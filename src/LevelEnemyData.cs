/// <summary>
/// Counts how many times one enemy was picked for a level (MaxCount) and a running CurrentCount
/// that IncrementCurrentCount keeps at or below it.
/// </summary>
public class LevelEnemyData
{
    private Enemy m_enemy;

    private int m_maxCount;

    private int m_currentCount;

    public LevelEnemyData(Enemy enemy)
    {
        m_enemy = enemy;
    }

    public Enemy Enemy
    {
        get { return m_enemy; }
    }

    public int MaxCount
    {
        get { return m_maxCount; }
    }

    public int CurrentCount
    {
        get { return m_currentCount; }
    }

    public void IncrementMaxCount()
    {
        m_maxCount += 1;
    }

    public void IncrementCurrentCount()
    {
        // Clamps instead of incrementing once the maximum is met, e.g. max 3 and current 3 stays
        // 3.
        if (m_currentCount >= m_maxCount)
        {
            m_currentCount = m_maxCount;
            return;
        }

        m_currentCount += 1;
    }

    public void ResetCurrentCount()
    {
        m_currentCount = 0;
    }
}
