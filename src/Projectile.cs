using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pooled arrow or missile. The projectiles manager moves it straight along its forward each
/// frame once it is activated; its trigger collider meets the enemies' body colliders, and the tag
/// tells whose shot it is ("Enemy" for enemy shots).
/// </summary>
public class Projectile : MonoBehaviour
{
    #region Inspector Properties

    [SerializeField] private float          m_speed     = 20f;

    [Tooltip("Distance after which the projectile is spent")]
    [SerializeField] private float          m_range     = 60f;

    [Tooltip("Applied to every enemy the projectile hits")]
    [SerializeField] private List<Effect>   m_effects   = new List<Effect>();

    #endregion

    private float   m_damage        = 0f;
    private bool    m_active        = false;
    private Vector3 m_startPosition;

    /// <summary>
    /// Starts the flight from where the projectile now stands; position, rotation and Damage are
    /// set before.
    /// </summary>
    public void ActivateProjectile()
    {
        m_startPosition = transform.position;
        m_active = true;
    }

    public void Deactivate()
    {
        m_active = false;
    }

    public void Move(float deltaTime)
    {
        transform.position += transform.forward * m_speed * deltaTime;
    }

    public float        Damage      { get { return m_damage; } set { m_damage = value; } }
    public bool         IsActive    { get { return m_active; } }
    public List<Effect> Effects     { get { return m_effects; } }

    /// <summary>
    /// Past its range, or below the ground (y = 0) after missing.
    /// </summary>
    public bool IsSpent
    {
        get
        {
            Vector3 position = transform.position;
            return (position - m_startPosition).sqrMagnitude >= m_range * m_range || position.y < 0f;
        }
    }
}
