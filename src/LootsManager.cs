using UnityEngine;

/// <summary>
/// Rolls loot for each killed enemy: a dropped pile of soft currency is shown where the enemy fell
/// and collected at once into the battle's stats.
/// </summary>
public class LootsManager : MonoBehaviour
{
    #region Inspector Properties

    [Range(0, 100)]
    [SerializeField] private int        m_dropChance        = 25;

    [SerializeField] private int        m_minSoftCurrency   = 1;

    [SerializeField] private int        m_maxSoftCurrency   = 5;

    [Tooltip("Shown where the loot drops")]
    [SerializeField] private GameObject m_lootPrefab        = null;

    #endregion

    /// <summary>
    /// m_dropChance percent of kills drop between m_minSoftCurrency and m_maxSoftCurrency, both
    /// included.
    /// </summary>
    public void OnEnemyKilled(Enemy enemy)
    {
        if (Random.Range(0, 100) >= m_dropChance)
        {
            return;
        }

        int softCurrency = Random.Range(m_minSoftCurrency, m_maxSoftCurrency + 1);

        PoolBoss.SpawnInPool(m_lootPrefab.transform, enemy.CachedTransform.position, Quaternion.identity);
        GameManager.StatsManager.CollectedSoftCurrency += softCurrency;
    }
}
