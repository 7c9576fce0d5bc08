using UnityEngine;

/// <summary>
/// While enabled, a tap fires an arrow from the bow toward the battlefield point under the tap
/// (where the tap's ray meets the aim height). After a shot, taps are ignored for a wait that
/// shortens as the player's attack speed grows.
/// </summary>
public class PlayerShooting : MonoBehaviour
{
    #region Inspector Properties

    [SerializeField] private Transform  m_bow                       = null;
    [SerializeField] private GameObject m_projectilePrefab          = null;

    [Tooltip("Height of the plane the taps aim at; 0 is the ground")]
    [SerializeField] private float      m_aimHeight                 = 0f;

    [Tooltip("Shots per second for each point of attack speed: 12 attack speed at 0.1 gives 1.2 shots a second")]
    [SerializeField] private float      m_shotsPerSecondPerSpeed    = 0.1f;

    #endregion

    #region Private Variables

    private bool        m_enabled           = false;
    private float       m_cooldown          = 0f;
    private Projectile  m_lastProjectile    = null;

    #endregion

    /// <summary>
    /// Called from the player's update, so taps are only read while the battle runs.
    /// </summary>
    public void ProcessUpdate(float deltaTime)
    {
        if (m_cooldown > 0f)
        {
            m_cooldown -= deltaTime;
        }

        if (m_enabled == false || m_cooldown > 0f || Input.GetMouseButtonDown(0) == false)
        {
            return;
        }

        Vector3 targetPosition;
        if (GetBattlefieldPoint(Input.mousePosition, out targetPosition))
        {
            Shoot(targetPosition);
        }
    }

    public void SetEnabled(bool enabled)
    {
        m_enabled = enabled;
    }

    public Projectile LastProjectile { get { return m_lastProjectile; } }

    private void Shoot(Vector3 targetPosition)
    {
        Player player = GameManager.Player;

        Transform projectileTransform = GameManager.ProjectilesManager.CreateProjectile(m_projectilePrefab);
        projectileTransform.position = m_bow.position;
        projectileTransform.LookAt(targetPosition);
        // The shooter's tag, as enemies mark theirs; only "Enemy" shots are ignored by enemies.
        projectileTransform.tag = gameObject.tag;

        Projectile projectile = projectileTransform.GetComponent<Projectile>();
        projectile.Damage = player.Damage;
        projectile.ActivateProjectile();

        m_lastProjectile = projectile;

        m_cooldown = 1f / (player.AttackSpeed * m_shotsPerSecondPerSpeed);
    }

    /// <summary>
    /// False when the tap's ray runs parallel to the aim plane or away from it.
    /// </summary>
    private bool GetBattlefieldPoint(Vector3 screenPosition, out Vector3 point)
    {
        Ray ray = Camera.main.ScreenPointToRay(screenPosition);
        point = Vector3.zero;

        if (Mathf.Abs(ray.direction.y) < 0.0001f)
        {
            return false;
        }

        float distance = (m_aimHeight - ray.origin.y) / ray.direction.y;
        if (distance < 0f)
        {
            return false;
        }

        point = ray.GetPoint(distance);
        return true;
    }
}
