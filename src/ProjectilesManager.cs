using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns every projectile in flight, the player's and the enemies'. Projectiles come from the Pool
/// Boss pool; the game manager's update moves them, and hits on enemies arrive from the enemies'
/// body triggers through OnEnemyHit.
/// </summary>
public class ProjectilesManager : MonoBehaviour
{
    #region Inspector Properties

    [Tooltip("Canvas the enemies' health bars and status indicators are placed on")]
    [SerializeField] private RectTransform m_enemyUICanvas = null;

    #endregion

    #region Private Variables

    private List<Projectile>    m_projectiles   = new List<Projectile>();
    private Player              m_player        = null;
    private Camera              m_camera        = null;

    #endregion

    #region Game Callable

    public void OnBeginProcess()
    {
        m_player = GameManager.Player;
        m_camera = GameManager.GameplayCamera.GetComponent<Camera>();

        DespawnAll();
    }

    /// <summary>
    /// An enemy projectile that gets to the barricade's z damages the player there; any projectile
    /// past its range or below the ground is despawned.
    /// </summary>
    public void ProcessUpdate(float deltaTime)
    {
        float barricadeZ = m_player.Barricade.transform.position.z;

        for (int i = m_projectiles.Count - 1; i >= 0; --i)
        {
            Projectile projectile = m_projectiles[i];
            projectile.Move(deltaTime);

            if (projectile.tag == "Enemy" && projectile.transform.position.z <= barricadeZ)
            {
                m_player.ApplyDamage(projectile.Damage, projectile.transform);
                DespawnProjectile(projectile);
            }
            else if (projectile.IsSpent)
            {
                DespawnProjectile(projectile);
            }
        }
    }

    public void OnEndProcess()
    {
        DespawnAll();
    }

    /// <summary>
    /// The caller places and aims the projectile, sets its damage and activates it.
    /// </summary>
    public Transform CreateProjectile(GameObject prefab)
    {
        Transform projectileTransform = PoolBoss.SpawnInPool(prefab.transform, Vector3.zero, Quaternion.identity);

        m_projectiles.Add(projectileTransform.GetComponent<Projectile>());

        return projectileTransform;
    }

    /// <summary>
    /// A projectile counts once: a second body part met in the same frame finds it inactive. An
    /// enemy that can't receive damage (a dodging boss) lets it fly on.
    /// </summary>
    public void OnEnemyHit(Projectile projectile, Enemy enemy, EnemyBody body)
    {
        if (projectile.IsActive == false || enemy.CanReceiveDamage == false)
        {
            return;
        }

        // The bar is spawned before the damage so that this first hit already shows on it.
        if (enemy.HasHealthBar() == false)
        {
            Transform healthBarTransform = PoolBoss.Spawn(enemy.HealthBarPrefab.transform, Vector3.zero, Quaternion.identity, m_enemyUICanvas);
            EnemyHealthBar healthBar = healthBarTransform.GetComponent<EnemyHealthBar>();
            healthBar.SetHealthBar(m_camera, enemy, m_enemyUICanvas);
            enemy.SetHealthBar(healthBar);
        }

        enemy.ApplyDamage(projectile.Damage * body.DamagePercentage / 100f);

        // A killed enemy ignores the effects.
        enemy.ApplyEffects(projectile.Effects);

        DespawnProjectile(projectile);
    }

    #endregion

    #region Private Methods

    private void DespawnProjectile(Projectile projectile)
    {
        projectile.Deactivate();
        m_projectiles.Remove(projectile);
        PoolBoss.Despawn(projectile.transform);
    }

    private void DespawnAll()
    {
        for (int i = m_projectiles.Count - 1; i >= 0; --i)
        {
            DespawnProjectile(m_projectiles[i]);
        }
    }

    #endregion

    #region Properties

    public RectTransform    EnemyUICanvas   { get { return m_enemyUICanvas; } }
    public Camera           EnemyUICamera   { get { return m_camera; } }

    #endregion
}
