/*
 * Ranged enemy that fires one projectile each time its attack-in animation finishes. The shot aims
 * at the target position plus a random offset per axis. It is created through the projectiles
 * manager, tagged like the shooter, and given this enemy's Damage before activation.
 */
using UnityEngine;

public class EnemyRange : Enemy
{
    #region Inspector Properties

    [Header("Weapon")]
    [SerializeField] protected GameObject m_projectilePrefab;

    [SerializeField] protected Transform m_projectileOrigin;

    [SerializeField] private GameObject m_onFiredEffect;

    [Header("Target")]
    [SerializeField] protected Vector3 m_targetMinOffset;

    [SerializeField] protected Vector3 m_targetMaxOffset;

    #endregion

    #region Private Variables

    private ProjectilesManager m_projectilesManager;

    #endregion

    #region Enemy Callable

    protected override void Awake()
    {
        base.Awake();

        m_projectilesManager = GameManager.ProjectilesManager;
    }

    public override void OnAttackInAnimFinished()
    {
        Vector3 originPosition = m_projectileOrigin.position;

        // The fire effect spawns only on devices not classed as low-end, and only if one is
        // assigned.
        if(RENNOTIA.FeatureSupport.FeatureSupport.CurrentDeviceType != RENNOTIA.FeatureSupport.EDeviceType.LowEnd)
            if (m_onFiredEffect != null)
                PoolBoss.SpawnInPool(m_onFiredEffect.transform, originPosition);

        Vector3 targetPosition = m_targetPosition.position;

        // Each axis gets its own uniform offset; an x range of -0.5..0.5 scatters shots up to half
        // a unit sideways.
        targetPosition.x += Random.Range(m_targetMinOffset.x, m_targetMaxOffset.x);
        targetPosition.y += Random.Range(m_targetMinOffset.y, m_targetMaxOffset.y);
        targetPosition.z += Random.Range(m_targetMinOffset.z, m_targetMaxOffset.z);

        Vector3 targetDirection = targetPosition - originPosition;
        targetDirection.Normalize();

        Transform projectileTransform = m_projectilesManager.CreateProjectile(m_projectilePrefab);
        projectileTransform.position = m_projectileOrigin.position;
        // The projectile sits at the origin, so looking at origin plus the unit direction points
        // it at the offset target.
        projectileTransform.LookAt(originPosition + targetDirection);

        projectileTransform.tag = gameObject.tag;

        Projectile projectile = projectileTransform.GetComponent<Projectile>();
        // Damage is set before activation.
        projectile.Damage = Damage;
        projectile.ActivateProjectile();
    }

    #endregion
}
