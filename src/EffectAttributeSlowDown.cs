using UnityEngine;

/// <summary>
/// Lowers the enemy's speed (and its walk animation) by MovementReduction percent while it lasts.
/// </summary>
[CreateAssetMenu(fileName = "EffectAttributeSlowDown", menuName = "Survival Defender/Effects/Slow Down")]
public class EffectAttributeSlowDown : EffectAttributeBase
{
    #region Inspector Properties

    [Range(0, 100)]
    [SerializeField] private int m_movementReduction = 50;

    #endregion

    public int MovementReduction { get { return m_movementReduction; } }

    protected override void OnBegin()
    {
        m_enemy.ReduceMovementByPct(m_movementReduction);
    }

    /// <summary>
    /// The enemy puts back full speed less the slows still applied, unless it is stunned or frozen.
    /// </summary>
    protected override void OnEnd()
    {
        m_enemy.RestoreMovement();
    }
}
