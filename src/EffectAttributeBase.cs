using System.Collections;
using UnityEngine;

/// <summary>
/// One change an Effect makes to an enemy for a while. The asset is a definition: Effect starts a
/// copy of it on each enemy, so every copy keeps its own enemy and state. The copy runs on the
/// projectiles manager rather than on the enemy, so the change is still undone when the enemy's
/// own coroutines are stopped at its death; a dead enemy ends it early.
/// </summary>
public abstract class EffectAttributeBase : ScriptableObject
{
    #region Inspector Properties

    [Tooltip("Seconds the change lasts")]
    [SerializeField] protected float m_duration = 1f;

    #endregion

    protected Enemy m_enemy = null;
    private bool m_isFinished = false;

    /// <summary>
    /// Starts the change on the enemy. It always lasts at least one frame, so the enemy has stored
    /// it before it reports its end through Enemy.OnEffectFinished.
    /// </summary>
    public void OnBeginProcess(Enemy enemy)
    {
        m_enemy = enemy;
        m_isFinished = false;

        OnBegin();

        GameManager.ProjectilesManager.StartCoroutine(ProcessCoroutine());
    }

    public bool IsFinished { get { return m_isFinished; } }

    /// <summary>
    /// Makes the change on m_enemy.
    /// </summary>
    protected abstract void OnBegin();

    /// <summary>
    /// Called once a frame (scaled time) while the change lasts.
    /// </summary>
    protected virtual void ProcessUpdate(float deltaTime)
    {
    }

    /// <summary>
    /// Undoes the change; the enemy no longer counts this attribute as applied.
    /// </summary>
    protected abstract void OnEnd();

    private IEnumerator ProcessCoroutine()
    {
        float elapsedTime = 0f;

        do
        {
            yield return null;

            if (m_enemy.IsDead)
            {
                break;
            }

            float deltaTime = Time.deltaTime;
            elapsedTime += deltaTime;
            ProcessUpdate(deltaTime);
        }
        while (elapsedTime < m_duration);

        // Removed from the enemy's list before the undo, since RestoreMovement and Unfreeze keep
        // the enemy slowed or stopped for every attribute still listed.
        m_isFinished = true;
        m_enemy.OnEffectFinished(this);
        OnEnd();
    }
}
