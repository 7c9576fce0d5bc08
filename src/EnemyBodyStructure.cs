/*
 * Links an enemy to its head and torso body parts. Start hands each part that is present the
 * owning enemy and caches its transform. SetColliderEnabled toggles both parts' colliders
 * together, as Enemy does on spawn and on death.
 */
using UnityEngine;

public class EnemyBodyStructure : MonoBehaviour
{
    private void Start()
    {
        if (m_head != null)
        {
            m_head.SetEnemy(m_enemy);
            m_headTransform = m_head.transform;
        }

        if (m_torso != null)
        {
            m_torso.SetEnemy(m_enemy);
            m_torsoTransform = m_torso.transform;
        }
    }

    public void SetColliderEnabled(bool enabled)
    {
        if (m_head != null)
        {
            m_head.SetColliderEnabled(enabled);
        }

        if (m_torso != null)
        {
            m_torso.SetColliderEnabled(enabled);
        }
    }

    /// <summary>
    /// These fill the cache on first read if accessed before Start has run; a missing part gives
    /// null.
    /// </summary>
    public Transform     HeadTransform  { get { return m_head != null && m_headTransform == null ? m_headTransform = m_head.transform : m_headTransform; } }
    public Transform     TorsoTransform { get { return m_torso != null && m_torsoTransform == null ? m_torsoTransform = m_torso.transform : m_torsoTransform; } }
    public EnemyBody     Torso          { get { return m_torso; } }

    [SerializeField] private Enemy           m_enemy;
    [SerializeField] private EnemyBodyHead   m_head;
    [SerializeField] private EnemyBodyTorso  m_torso;

    private Transform   m_headTransform;
    private Transform   m_torsoTransform;
}
