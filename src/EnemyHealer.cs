/*
 * Enemy variant that heals wounded allies. When its cooldown is ready, it picks the lowest-health
 * wounded enemy within m_healingRange along z and plays a healing attack, and the
 * OnHealingInAnimFinished event applies the heal. Before handing off to the base movement and
 * attack logic, it holds position based on where non-support enemies stand relative to it and the
 * target. The m_healing flag switches Attack and RestorePerformingAttackState between the healing
 * event and the normal attack.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EnemyHealer : Enemy
{
    /// <summary>
    /// Also clears any pending heal, so a recycled healer starts without a target.
    /// </summary>
    public override void OnBeginProcess()
    {
        base.OnBeginProcess();

        m_healing   = false;
        m_unitToHeal = null;
    }

    public override void ProcessUpdate(float deltaTime)
    {
        if (m_currentState == State.Dying)
        {
            return;
        }

        ProcessAppliedEffects();

        if (m_pushEffect != null && m_pushEffect.IsFinished == false)
        {
            if (m_healthBar != null)
            {
                m_healthBar.OnEnemyMoved();
            }

            return;
        }

        CheckIfReadyToAttack();

        // Returning during the hit and attack states keeps the base logic from re-entering attack
        // or moving before animation events finish them.
        if (m_currentState == State.Hit || m_currentState == State.PerformingAttack || m_currentState == State.PreparingToAttack)
        {
            return;
        }

        if (m_attackCooldownState == CooldownState.ReadyToAttack)
        {
            // Find unit to heal
            if (m_enemyManager.GetEnemiesCount() > 0)
            {
                FindUnitToHeal();
            }

            // Heal unit
            if (m_unitToHeal != null && m_healing == false)
            {
                m_healing = true;
                // Heals at once when already moving, otherwise waits for the current animation;
                // the flag makes Attack fire the healing event.
                EnterAttackState(m_currentState == State.Moving);
                return;
            }
        }

        bool friendlyUnitsInTheWay  = false;
        bool unitsBehind            = false;

        // Once the target has been reached, these spacing checks no longer apply.
        if(m_reachedTarget == false)
        {
            List<Enemy> enemies = GameManager.EnemyManager.GetEnemies();

            float distance = m_cachedTransform.position.z - m_targetPosition.position.z;

            // Scans all enemies by z. One with a lower z than this healer, which is nearer the
            // target since distance is own z minus target z, sets unitsBehind; if it is a
            // non-support unit, it clears the in-the-way flag and ends the scan. A non-support
            // unit at equal or higher z whose z gap is smaller than the healer's distance to the
            // target sets the flag.
            for (int i = 0; i < enemies.Count; ++i)
            {
                if(enemies[i].CachedTransform.position.z < m_cachedTransform.position.z)
                {
                    unitsBehind = true;

                    if(enemies[i].IsSupportUnit == false)
                    {
                        friendlyUnitsInTheWay = false;
                        break;
                    }
                }
                else
                {
                    if(enemies[i].IsSupportUnit == false)
                    {
                        float unitDistance = Mathf.Abs(m_cachedTransform.position.z - enemies[i].transform.position.z);

                        if (unitDistance < distance)
                        {
                            friendlyUnitsInTheWay = true;
                        }
                    }
                }
            }
        }

        // With blocking units it idles in place. With only unitsBehind, it also stops once the
        // target is within healing range.
        if(friendlyUnitsInTheWay)
        {
            if (m_currentState == State.Moving)
            {
                EnterIdleState();
            }

            return;
        }
        else if(unitsBehind)
        {
            float distance = m_cachedTransform.position.z - m_targetPosition.position.z;

            if (distance <= m_healingRange)
            {
                if (m_currentState == State.Moving)
                {
                    EnterIdleState();
                }

                return;
            }
        }

        base.ProcessUpdate(deltaTime);
    }

    /// <summary>
    /// The non-healing attack damages the player at m_hitLocation and does not set FinishedAttack.
    /// </summary>
    public override void OnAttackInAnimFinished()
    {
        m_player.ApplyDamage(Damage, m_hitLocation);
    }

    /// <summary>
    /// Animation event for the heal. The target is checked again because it may have died or
    /// reached full health during the animation. The effect is spawned as a child of the healed
    /// unit, the state becomes FinishedAttack, and the target is cleared for the next search.
    /// </summary>
    public void OnHealingInAnimFinished()
    {
        if (m_unitToHeal != null && m_unitToHeal.IsDead == false && m_unitToHeal.IsFullHealth == false)
        {
            PoolBoss.Spawn(m_healingPFX.transform, m_unitToHeal.CachedTransform.position, new Quaternion(), m_unitToHeal.CachedTransform);

            m_unitToHeal.RegenerateHealth(m_healingPower);
        }

        m_currentState  = State.FinishedAttack;
        m_unitToHeal    = null;
        m_healing       = false;
    }

    #region STATES

    protected override void Attack()
    {
       if(m_healing)
        {
            m_currentState = State.PerformingAttack;
            if (m_onHealing != null)
            {
                m_onHealing.Invoke();
            }
        }
        else
        {
            base.Attack();
        }
    }

    protected override void RestorePerformingAttackState()
    {
        if(m_healing)
        {
            if (m_onHealing != null)
            {
                m_onHealing.Invoke();
            }
        }
        else
        {
            base.RestorePerformingAttackState();
        }
    }

    #endregion

    /// <summary>
    /// Keeps the first qualifying enemy and replaces it only with one of strictly lower current
    /// health, so ties go to the earlier list entry. Null, dead and full-health enemies, and those
    /// further than m_healingRange away on z, are skipped. m_unitToHeal is left unchanged when
    /// nothing qualifies.
    /// </summary>
    private void FindUnitToHeal()
    {
        List<Enemy> enemies = m_enemyManager.GetEnemies();

        Enemy unit          = null;
        float lowestHealth  = 0f;

        bool foundCandidate = false;

        for (int i =0; i< enemies.Count; ++i)
        {
            Enemy currentEnemy = enemies[i];

            if (currentEnemy == null || currentEnemy.IsDead || currentEnemy.IsFullHealth)
            {
                continue;
            }

            float distance = Mathf.Abs(m_cachedTransform.position.z - currentEnemy.transform.position.z);

            if (distance <= m_healingRange)
            {
                if (foundCandidate == false)
                {
                    unit            = currentEnemy;
                    lowestHealth    = currentEnemy.CurrentHealth;
                    foundCandidate  = true;
                }
                else if (currentEnemy.CurrentHealth < lowestHealth)
                {
                    unit            = currentEnemy;
                    lowestHealth    = currentEnemy.CurrentHealth;
                }
            }
        }

        if(unit != null && unit.IsDead == false && unit.IsFullHealth == false)
        {
            m_unitToHeal = unit;
        }
    }

    [Header("Healer Attributes")]
    [Tooltip("How many health points to regenerate")]
    [SerializeField] private float                      m_healingPower              = 0f;
    /// <summary>
    /// Measured as an absolute z difference.
    /// </summary>
    [SerializeField] private float                      m_healingRange              = 1f;

    [Header("PFX")]
    [SerializeField] private GameObject                 m_healingPFX                = null;

    [Header("Attachments")]
    [SerializeField]    protected Transform             m_hitLocation               = null;

    [Header("Healer States")]
    [SerializeField]    protected UnityEvent            m_onHealing                 = null;


    private Enemy                                       m_unitToHeal                = null;
    private WaitForSeconds                              m_waitForFriendlyUnitToSpawn= null;
    private bool                                        m_healing                   = false;
    private EnemyManager                                m_enemyManager              = null;

    protected override void Awake()
    {
        base.Awake();

        m_enemyManager = GameManager.EnemyManager;
    }
}
