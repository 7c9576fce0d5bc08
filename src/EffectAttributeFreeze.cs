using UnityEngine;

/// <summary>
/// Stops the enemy (movement and animations) while it lasts and shows it in the frozen material.
/// </summary>
[CreateAssetMenu(fileName = "EffectAttributeFreeze", menuName = "Survival Defender/Effects/Freeze")]
public class EffectAttributeFreeze : EffectAttributeBase
{
    #region Inspector Properties

    [SerializeField] private Material m_frozenMaterial = null;

    #endregion

    protected override void OnBegin()
    {
        m_enemy.Freeze();
        m_enemy.ChangeMeshMaterial(m_frozenMaterial);
    }

    /// <summary>
    /// The enemy stays stopped while another stun or freeze is applied.
    /// </summary>
    protected override void OnEnd()
    {
        m_enemy.Unfreeze();
        m_enemy.RestoreOriginalMeshMaterial();
    }
}
