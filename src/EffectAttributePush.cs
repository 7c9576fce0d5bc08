using UnityEngine;

/// <summary>
/// Pushes the enemy back up the battlefield (away from the barricade, +z) by a distance spread
/// over the duration. While it lasts the enemy neither moves nor attacks; once IsFinished the
/// enemy walks on.
/// </summary>
[CreateAssetMenu(fileName = "EffectAttributePush", menuName = "Survival Defender/Effects/Push")]
public class EffectAttributePush : EffectAttributeBase
{
    #region Inspector Properties

    [SerializeField] private float m_distance = 1f;

    #endregion

    private float m_pushedDistance = 0f;

    protected override void OnBegin()
    {
        m_pushedDistance = 0f;
    }

    protected override void ProcessUpdate(float deltaTime)
    {
        float step = (m_duration > 0f) ? m_distance * deltaTime / m_duration : m_distance;
        step = Mathf.Min(step, m_distance - m_pushedDistance);
        m_pushedDistance += step;

        m_enemy.CachedTransform.position += Vector3.forward * step;
    }

    protected override void OnEnd()
    {
    }
}
