using UnityEngine;

/// <summary>
/// Stops the enemy (movement and animations) while it lasts and shows a status indicator over its
/// head on the projectiles manager's enemy UI canvas.
/// </summary>
[CreateAssetMenu(fileName = "EffectAttributeStun", menuName = "Survival Defender/Effects/Stun")]
public class EffectAttributeStun : EffectAttributeBase
{
    #region Inspector Properties

    [SerializeField] private GameObject m_indicatorPrefab = null;

    #endregion

    private Transform m_indicator = null;

    protected override void OnBegin()
    {
        m_enemy.Freeze();

        ProjectilesManager projectilesManager = GameManager.ProjectilesManager;
        RectTransform canvas = projectilesManager.EnemyUICanvas;

        m_indicator = PoolBoss.Spawn(m_indicatorPrefab.transform, Vector3.zero, Quaternion.identity, canvas);
        m_indicator.GetComponent<EnemyStatusIndicator>().SetIndicator(projectilesManager.EnemyUICamera, m_enemy, canvas);
    }

    /// <summary>
    /// The enemy stays stopped while another stun or freeze is applied.
    /// </summary>
    protected override void OnEnd()
    {
        m_enemy.Unfreeze();
        PoolBoss.Despawn(m_indicator);
    }
}
