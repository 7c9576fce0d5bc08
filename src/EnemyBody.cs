/*
 * Trigger part of an enemy that passes hits from projectiles to the projectiles manager, together
 * with its owning enemy and its own damage percentage.
 */
using UnityEngine;

public class EnemyBody : MonoBehaviour
{
    // Data.
    [SerializeField]
    private Collider m_collider;
    private Enemy m_enemy;

    // Damage.
    [SerializeField]
    private int m_damagePct = 100;
    public int DamagePercentage { get { return m_damagePct; } }

    // UNITY METHODS
    private void OnTriggerEnter(Collider collider)
    {
        Projectile projectile = collider.GetComponent<Projectile>();

        // Colliders without a Projectile component, and projectiles whose GameObject is tagged
        // Enemy, are ignored.
        if (projectile == null || projectile.tag == "Enemy")
        {
            return;
        }

        GameManager.ProjectilesManager.OnEnemyHit(projectile, m_enemy, this);
    }

    // PUBLIC METHODS
    public void SetEnemy(Enemy enemy)
    {
        // Must be set before a hit arrives, otherwise OnEnemyHit receives a null enemy.
        m_enemy = enemy;
    }

    public void SetColliderEnabled(bool enabled)
    {
        m_collider.enabled = enabled;
    }
}
