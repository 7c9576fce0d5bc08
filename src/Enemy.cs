/*
 * Drives one pooled enemy through a per-frame state machine. ProcessUpdate walks it along its
 * forward axis toward the target set by SetTarget, then alternates idle and attack states as a
 * cooldown coroutine fills, while hits, push effects and death interrupt the cycle. Animation
 * event callbacks advance the attack and hit states, and UnityEvents tell listeners about each
 * state change. Applied effect attributes are kept in a list that the movement-restoring methods
 * consult to resolve stacked slows, stuns and freezes. OnBeginProcess resets per-spawn state, and
 * Despawn clears effects before handing the transform back to PoolBoss.
 */
using DarkTonic.MasterAudio;
using SG.Animations;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Enemy : MonoBehaviour
{
    /// <summary>
    /// Resets per-spawn state for a pooled instance. The cooldown starts at On, so the first attack
    /// still waits a full m_attackRate once ProcessUpdate starts the timer.
    /// </summary>
    public virtual void OnBeginProcess()
    {
        m_currentHealth             = m_health;
        m_currentSpeed              = m_speed;

        m_currentState              = State.Idle;
        m_previousState             = m_currentState;
        m_attackCooldownState       = CooldownState.On;
        m_reachedTarget             = false;

        if(m_bodyStructure != null)
        {
            m_bodyStructure.SetColliderEnabled(true);
        }

        m_waitedForIdleAnimToFinish = false;
        m_animTransform.localPosition = Vector3.zero;

        m_originalYPosition = m_cachedTransform.position.y;
    }

    public void OnEndProcess()
    {
        // Stops both the cooldown timer and any pending attack-entry coroutine, so neither can
        // fire on a recycled instance.
        StopAllCoroutines();

        if(m_appliedEffects != null)
        {
            m_appliedEffects.Clear();
            m_finishedEffects.Clear();
        }
    }

    /// <summary>
    /// Runs one frame of behaviour. States other than Moving and Idle (Hit, the attack states and
    /// FinishedAttack) get no per-frame logic here and are advanced by animation events and
    /// coroutines.
    /// </summary>
    public virtual void ProcessUpdate(float deltaTime)
    {
        if (m_currentState == State.Dying)
        {
            return;
        }

        // Runs before the push check, so a push that has just finished releases control in this
        // same frame.
        ProcessAppliedEffects();

        if (m_pushEffect != null && m_pushEffect.IsFinished == false)
        {
            if (m_healthBar != null)
            {
                m_healthBar.OnEnemyMoved();
            }

            return;
        }

        // Starts the cooldown timer whenever it is On, even during Hit.
        CheckIfReadyToAttack();

        // Range is measured on z alone, as own z minus target z. An enemy at z 5 whose target is
        // at z 0, with m_attackDistance 1, keeps moving until its z reaches 1.
        if (m_currentState == State.Moving)
        {
            float distance = m_cachedTransform.position.z - m_targetPosition.position.z;
            if (distance <= m_attackDistance)
            {
                // Only OnBeginProcess clears this flag again.
                m_reachedTarget = true;

                // Reaching range while moving attacks at once if the cooldown is ready; otherwise
                // the enemy idles until it is.
                if(m_attackCooldownState == CooldownState.ReadyToAttack)
                {
                    EnterAttackState(true);
                }
                else
                {
                    EnterIdleState();
                }

                return;
            }
            else
            {
                MoveForward(deltaTime);
            }
        }
        else if(m_currentState == State.Idle)
        {
            float distance = m_cachedTransform.position.z - m_targetPosition.position.z;
            if (distance <= m_attackDistance)
            {
                // From Idle, the attack first waits for the current animation
                // (EnterAttackState(false)). Being out of range, for example after a push, resumes
                // moving.
                if (m_attackCooldownState == CooldownState.ReadyToAttack)
                {
                    EnterAttackState(false);
                }
            }
            else
            {
                EnterMovingState();
            }
        }

        // Every path that did not return ends by refreshing the health bar.
        if (m_healthBar != null)
        {
            m_healthBar.ProcessUpdate();
        }
    }

    /// <summary>
    /// When the push attribute reports finished, its reference is dropped and the enemy re-enters
    /// Moving whatever its earlier state was. The next range check then decides between Moving and
    /// Idle.
    /// </summary>
    protected void ProcessAppliedEffects()
    {
        // If target effect has finished, remove it
        if (m_pushEffect != null && m_pushEffect.IsFinished)
        {
            m_pushEffect = null;
            EnterMovingState();
        }
    }

    /// <summary>
    /// Subtracts the damage and clamps health at zero. At zero the enemy dies once: colliders go
    /// off, the dying event fires, the health bar is released and the game manager is told, and
    /// later calls return early. A non-lethal hit enters Hit unless silentDamage is set. The bar
    /// scale is current over max, so 5 max with 2 damage gives 0.6.
    /// </summary>
    public virtual void ApplyDamage(float damage, bool silentDamage = false)
    {
        if (m_currentState == State.Dying)
        {
            return;
        }

        m_currentHealth -= damage;
        if(m_currentHealth <= 0f)
        {
            m_currentHealth = 0f;

            if (m_bodyStructure != null)
            {
                m_bodyStructure.SetColliderEnabled(false);
            }

            m_currentState = State.Dying;
            if (m_onDying != null)
            {
                m_onDying.Invoke();
            }

            if(m_healthBar != null)
            {
                m_healthBar.OnEnemyDied();
                m_healthBar = null;
            }

            m_gameManager.OnEnemyKilled(this);
        }
        else
        {
            if(silentDamage == false)
            {
                // The pre-hit state is saved only when not already in Hit, so a second hit during
                // the hit animation still restores the state from before the first hit.
                if(m_currentState != State.Hit)
                {
                    m_previousState = m_currentState;
                }

                m_currentState = State.Hit;
                if (m_onHit != null)
                {
                    m_onHit.Invoke();
                }
            }

            if (m_healthBar != null)
            {
                float scaleAmount = m_currentHealth / m_health;
                m_healthBar.OnEnemyHit(scaleAmount);
            }
        }
    }

    /// <summary>
    /// Adds health capped at m_health, so 3 of 5 plus 4 gives 5. The bar is refreshed through the
    /// same OnEnemyHit call used for damage. Dying enemies are ignored.
    /// </summary>
    public void RegenerateHealth(float health)
    {
        if (m_currentState == State.Dying)
        {
            return;
        }

        m_currentHealth += health;

        if(m_currentHealth > m_health)
        {
            m_currentHealth = m_health;
        }

        if (m_healthBar != null)
        {
            float scaleAmount = m_currentHealth / m_health;
            m_healthBar.OnEnemyHit(scaleAmount);
        }
    }

    /// <summary>
    /// Resets speed and move animation speed to the base values captured in Awake, ignoring any
    /// slows still applied.
    /// </summary>
    public void RestoreFullSpeed()
    {
        m_currentSpeed        = m_speed;
        m_moveAnim.Speed      = m_originalMoveAnimSpeed;
    }

    /// <summary>
    /// Clearing effects, the push and the speed changes here means the next spawn from the pool
    /// starts unslowed and unpushed.
    /// </summary>
    public void Despawn()
    {
        // Reset the enemy before despawn
        if (m_appliedEffects != null)
        {
            m_appliedEffects.Clear();
            m_finishedEffects.Clear();
        }

        m_pushEffect    = null;

        RestoreFullSpeed();

        PoolBoss.Despawn(m_cachedTransform);
    }

    /// <summary>
    /// The target's x is replaced with the enemy's own, so sideways offset is ignored when facing
    /// the target. An enemy at (3, 0, 10) aiming at (0, 0, 0) looks along (0, 0, -1), and
    /// MoveForward then travels along that forward.
    /// </summary>
    public void SetTarget(Transform target)
    {
        m_targetPosition                  = target;

        // Rotate towards target
        Vector3 targetDirection             = m_targetPosition.position;
        targetDirection.x                   = m_cachedTransform.position.x;
        Vector3 newRotationDir              = (targetDirection - m_cachedTransform.position);
        newRotationDir.Normalize();
        m_cachedTransform.LookAt(m_cachedTransform.position + newRotationDir);
    }

    /// <summary>
    /// Lets the effect initialise against this enemy first; an effect already finished by that call
    /// is not tracked. Each still-running attribute is appended to the applied list, which is
    /// created on first use. The last push attribute in the array becomes the active push that
    /// suspends ProcessUpdate.
    /// </summary>
    public void ApplyEffect(Effect effect)
    {
        if (m_currentState == State.Dying)
        {
            return;
        }

        effect.OnBeginProcess(this);

        if (effect.IsFinished)
        {
            return;
        }

        for (int i = 0; i< effect.Attributes.Length; ++i)
        {
            EffectAttributeBase attribute = effect.Attributes[i];

            if (attribute.IsFinished)
            {
                continue;
            }

            if(m_appliedEffects == null)
            {
                m_appliedEffects = new List<EffectAttributeBase>();
                m_finishedEffects = new List<EffectAttributeBase>();
            }

            m_appliedEffects.Add(attribute);

            if (attribute is EffectAttributePush)
            {
                m_pushEffect = (attribute as EffectAttributePush);
            }
        }
    }

    public void ApplyEffects(List<Effect> effects)
    {
        for(int i=0; i< effects.Count; ++i)
        {
            ApplyEffect(effects[i]);
        }
    }

    /// <summary>
    /// Unfreeze and RestoreMovement scan this list, so a finishing stun or freeze attribute has to
    /// be removed here before they will restore movement.
    /// </summary>
    public void OnEffectFinished(EffectAttributeBase effectAttribute)
    {
        m_appliedEffects.Remove(effectAttribute);
    }

    public void SetHealthBar(EnemyHealthBar healthBar)
    {
        m_healthBar = healthBar;
    }

    public bool HasHealthBar()
    {
        return m_healthBar != null;
    }

    /// <summary>
    /// RestoreOriginalMeshMaterial puts back the material read in Awake.
    /// </summary>
    public void ChangeMeshMaterial(Material material)
    {
        m_cachedRenderer.material = material;
    }

    public void RestoreOriginalMeshMaterial()
    {
        m_cachedRenderer.material = m_originalMaterial;
    }

    #region EFFECTS

    /// <summary>
    /// Takes a percentage of the current speed, not the base, so slows compound: base 4 slowed 25%
    /// gives 3, and slowed 25% again gives 2.25. Values above 100 are treated as 100. The move
    /// animation speed is cut by the same percentage, and both are floored at zero.
    /// </summary>
    public void ReduceMovementByPct(int percentage)
    {
        if(percentage > 100)
        {
            percentage = 100;
        }

        float valueToSubstract = (percentage * m_currentSpeed) / 100f;
        float animToSubstract = (percentage * m_moveAnim.Speed) / 100f;

        m_currentSpeed -= valueToSubstract;
        m_moveAnim.Speed -= animToSubstract;

        if (m_currentSpeed < 0f)
        {
            m_currentSpeed = 0f;
        }

        if(m_moveAnim.Speed < 0f)
        {
            m_moveAnim.Speed = 0f;
        }
    }

    /// <summary>
    /// While any stun or freeze attribute is still applied, this returns without change. Otherwise
    /// it resets to base and reapplies every tracked slow-down in list order, so two 50% slows on
    /// base 4 give 2 and then 1.
    /// </summary>
    public void RestoreMovement()
    {
        List<EffectAttributeSlowDown> appliedSlowDowns = null;

        if(m_appliedEffects != null && m_appliedEffects.Count > 0)
        {
            appliedSlowDowns = new List<EffectAttributeSlowDown>();

            for (int i=0; i< m_appliedEffects.Count; ++i)
            {
                EffectAttributeBase attribute = m_appliedEffects[i];

                if(attribute is EffectAttributeStun || attribute is EffectAttributeFreeze)
                {
                    return;
                }
                else if(attribute is EffectAttributeSlowDown)
                {
                    EffectAttributeSlowDown slowDown = attribute as EffectAttributeSlowDown;
                    appliedSlowDowns.Add(slowDown);
                }
            }
        }

        m_currentSpeed          = m_speed;
        m_moveAnim.Speed        = m_originalMoveAnimSpeed;

        if (appliedSlowDowns != null)
        {
            for (int i = 0; i < appliedSlowDowns.Count; ++i)
            {
                ReduceMovementByPct(appliedSlowDowns[i].MovementReduction);
            }
        }
    }

    /// <summary>
    /// Adds a percentage of the base speed back, capped at base: base 4, current 2 and 25% give 3.
    /// Because ReduceMovementByPct works from the current value, reducing and then restoring by the
    /// same percentage does not always return to the start. For example, 3 reduced by 50% gives
    /// 1.5, and restoring 50% gives 3.5.
    /// </summary>
    public void RestoreMovementByPct(int percentage)
    {
        float valueToAdd = (percentage * m_speed) / 100f;
        float animToAdd = (percentage * m_originalMoveAnimSpeed) / 100f;
        m_currentSpeed += valueToAdd;
        m_moveAnim.Speed += animToAdd;

        if (m_currentSpeed > m_speed)
        {
            m_currentSpeed = m_speed;
        }

        if(m_moveAnim.Speed > m_originalMoveAnimSpeed)
        {
            m_moveAnim.Speed = m_originalMoveAnimSpeed;
        }
    }

    /// <summary>
    /// Stops movement through a 100% reduction and halts animation playback through the speed
    /// controller.
    /// </summary>
    public void Freeze()
    {
        ReduceMovementByPct(100);
        m_animationSpeedController.SetSpeed(0f);
    }

    /// <summary>
    /// Does nothing while any stun or freeze attribute remains applied. Otherwise it resumes
    /// animation at normal speed and lets RestoreMovement reapply the remaining slows.
    /// </summary>
    public void Unfreeze()
    {
        if(m_appliedEffects != null && m_appliedEffects.Count > 0)
        {
            for (int i = 0; i < m_appliedEffects.Count; ++i)
            {
                EffectAttributeBase attribute = m_appliedEffects[i];

                if (attribute is EffectAttributeStun || attribute is EffectAttributeFreeze)
                {
                    return;
                }
            }
        }

        m_animationSpeedController.SetSpeed(1f);
        RestoreMovement();
    }

    #endregion

    #region ANIM EVENTS

    /// <summary>
    /// Animation event that lets a waiting EnterAttackStateCoroutine go ahead even if the animation
    /// is still playing.
    /// </summary>
    public void OnIdleAnimFinished()
    {
        m_waitedForIdleAnimToFinish = true;
    }

    /// <summary>
    /// Animation event for the end of the attack wind-up. EnemyMelee and EnemyHealer override it to
    /// damage the player and do not set this state.
    /// </summary>
    public virtual void OnAttackInAnimFinished()
    {
        m_currentState = State.FinishedAttack;
    }

    /// <summary>
    /// Animation event that closes an attack. Going Idle also resets the cooldown to On, so the
    /// next ProcessUpdate starts timing the next attack.
    /// </summary>
    public void OnAttackOutAnimFinished()
    {
        EnterIdleState();
    }

    /// <summary>
    /// While a push is active the state stays Hit. ProcessAppliedEffects moves the enemy to Moving
    /// once the push ends.
    /// </summary>
    public virtual void OnHitAnimFinished()
    {
        if(m_pushEffect == null)
        {
            // Restore the previous state if no push effect is active
            RestorePreviousState();
        }
    }

    /// <summary>
    /// The end of the death animation returns the enemy to the pool.
    /// </summary>
    public void OnDieAnimFinished()
    {
        Despawn();
    }
    #endregion

    #region STATES

    /// <summary>
    /// Fires the attack event; the attack's animation events drive the rest.
    /// </summary>
    protected virtual void Attack()
    {
        m_currentState = State.PerformingAttack;
        if (m_onAttacking != null)
        {
            m_onAttacking.Invoke();
        }
    }

    protected void MoveForward(float deltaTime)
    {
        m_cachedTransform.position += m_cachedTransform.forward * deltaTime * m_currentSpeed;

        if (m_healthBar != null)
        {
            m_healthBar.OnEnemyMoved();
        }
    }

    /// <summary>
    /// Only the On state starts a timer, so one timer runs at a time. Its handle is kept so
    /// EnterIdleState can stop it.
    /// </summary>
    protected void CheckIfReadyToAttack()
    {
        if(m_attackCooldownState == CooldownState.On)
        {
            m_attackCooldownState = CooldownState.PreparingToAttack;
            m_prepareAttackCoroutine = StartCoroutine(PrepareAttackCoroutine());
        }
    }

    /// <summary>
    /// Entering Idle interrupts an unfinished cooldown and sets it back to On, so the timer
    /// restarts from zero on the next update.
    /// </summary>
    protected void EnterIdleState()
    {
        m_previousState = m_currentState;
        m_currentState = State.Idle;

        if (m_onIdle != null)
        {
            m_onIdle.Invoke();
        }

        if (m_attackCooldownState == CooldownState.PreparingToAttack)
        {
            StopCoroutine(m_prepareAttackCoroutine);
        }
        m_attackCooldownState = CooldownState.On;
    }

    protected void EnterMovingState()
    {
        m_previousState = m_currentState;
        m_currentState = State.Moving;

        if (m_onMoving != null)
        {
            m_onMoving.Invoke();
        }
    }

    /// <summary>
    /// The cooldown is held Off, so no new timer starts until the next EnterIdleState. With
    /// enterImmediately the attack starts this frame; otherwise a coroutine first waits for the
    /// current animation.
    /// </summary>
    protected void EnterAttackState(bool enterImmediately = false)
    {
        m_previousState = m_currentState;
        m_currentState = State.PreparingToAttack;
        m_attackCooldownState = CooldownState.Off;

        if (enterImmediately == true)
        {
            Attack();
            return;
        }

        StartCoroutine(EnterAttackStateCoroutine());
    }

    /// <summary>
    /// Called after a hit animation. Moving resumes moving, and the idle and attack-prep states
    /// collapse to Idle, so a pending attack coroutine sees the changed state and cancels. An
    /// interrupted PerformingAttack fires its attack event again. Any other state is only assigned.
    /// </summary>
    private void RestorePreviousState()
    {
        m_currentState = m_previousState;

        switch (m_currentState)
        {
            case State.Moving:
                EnterMovingState();
                break;
            case State.Idle:
            case State.PreparingToAttack:
            case State.FinishedAttack:
                EnterIdleState();
                break;
            case State.PerformingAttack:
                RestorePerformingAttackState();
                break;
        }
    }

    protected virtual void RestorePerformingAttackState()
    {
        if(m_onAttacking != null)
        {
            m_onAttacking.Invoke();
        }
    }

    #endregion

    #region COROUTINES

    /// <summary>
    /// Waits for the current animation to end or for OnIdleAnimFinished, then attacks only if
    /// nothing changed the state in the meantime.
    /// </summary>
    private IEnumerator EnterAttackStateCoroutine()
    {
        if(m_currentState == State.Dying)
        {
            yield break;
        }

        // Mark that we're about to attack
        m_waitedForIdleAnimToFinish = false;

        // Need to wait for current animation to finish
        yield return WaitForCurrentAnimToFinishCoroutine();
        m_waitedForIdleAnimToFinish = true;

        // A hit or death during the wait has cancelled the attack.
        if (m_currentState != State.PreparingToAttack)
        {
            yield break;
        }

        // Start attacking
        Attack();
    }

    /// <summary>
    /// Counts m_attackRate seconds of frame time, pausing while Hit, then marks the cooldown ready.
    /// With m_attackRate 1 at 60 fps, about 60 unhit frames are needed. Death ends the count
    /// without marking ready.
    /// </summary>
    private IEnumerator PrepareAttackCoroutine()
    {
        float time = 0f;

        while(time < m_attackRate && m_currentState != State.Dying)
        {
            // Don't lower the cooldown time if we are hit,
            // we don't want to be able to attack right away
            if(m_currentState != State.Hit)
            {
                time += Time.deltaTime;
            }

            yield return null;
        }

        if(m_currentState == State.Dying)
        {
            yield break;
        }

        m_attackCooldownState = CooldownState.ReadyToAttack;
    }

    /// <summary>
    /// Yields every frame until the Animation stops, the enemy dies, or the idle-finished flag is
    /// set.
    /// </summary>
    private IEnumerator WaitForCurrentAnimToFinishCoroutine()
    {
        while(m_animation.isPlaying && m_currentState != State.Dying && m_waitedForIdleAnimToFinish == false)
        {
            yield return null;
        }
    }

    #endregion

    #region PROPERTIES

    public Transform            CachedTransform         { get { return m_cachedTransform; } }
    public Vector3              BodyCenter              { get { return m_cachedRenderer.bounds.center; } }
    public int                  DifficultyScore         { get { return m_difficultyScore; } }
    public int                  ExperienceReward        { get { return m_experienceReward; } }
    public int                  CurrencyReward          { get { return m_currencyReward; } }
    public int                  HardCurrencyReward      { get { return m_hardCurrencyReward; } }
    public GameObject           HealthBarPrefab         { get { return m_healthBarPrefab; } }
    public Transform            HeadTransform           { get { return m_bodyStructure.HeadTransform; } }
    public Transform            TargetPosition          { get { return m_targetPosition; } }
    public float                CurrentHealth           { get { return m_currentHealth; } }
    /// <summary>
    /// Setting Health also refills current health to the new maximum.
    /// </summary>
    public float                Health                  { get { return m_health; } set { m_health = value; m_currentHealth = m_health; } }
    public float                CurrentSpeed            { get { return m_currentSpeed; } set { m_currentSpeed = value; } }
    public float                Damage                  { get { return m_damage; } }
    /// <summary>
    /// IsDead reads health rather than State, so it is true from the moment lethal damage lands.
    /// </summary>
    public bool                 IsDead                  { get { return m_currentHealth <= 0f; } }
    public bool                 IsSupportUnit           { get { return m_isSupportUnit; } }

    public DynamicSoundGroupCreator SoundGroup          { get { return m_soundGroup; } }
    public virtual bool             CanReceiveDamage    { get { return IsDead == false; }}
    public bool                     IsAnimationPlaying  { get { return m_animation.isPlaying; } }
    public bool                     IsFullHealth        { get { return m_currentHealth >= m_health; } }
    public virtual bool             IsBoss              { get { return false; } }
    public int AppliedEffectsCount
    {
        get
        {
            return (m_appliedEffects != null) ? m_appliedEffects.Count : 0;
        }
    }

    public bool                 ReachedTarget           { get { return m_reachedTarget; } }
    
    #endregion

    /// <summary>
    /// Idle and Moving get per-frame logic in ProcessUpdate. The attack states are advanced by
    /// coroutines and animation events, and Dying blocks all further processing.
    /// </summary>
    protected enum State
    {
        Idle,
        Moving,
        PreparingToAttack,
        PerformingAttack,
        FinishedAttack,
        Dying,
        Hit
    }

    /// <summary>
    /// Attack timer cycle: On means a timer should start, and PreparingToAttack means it is
    /// running. ReadyToAttack allows the next attack. Off is held from attack entry until Idle sets
    /// it back to On.
    /// </summary>
    protected enum CooldownState
    {
        Off,
        On,
        PreparingToAttack,
        ReadyToAttack
    }

    [SerializeField]    private bool            m_isSupportUnit             = false;
    [Header("Attributes")]
    [SerializeField]    private float           m_health                    = 5f;
    [SerializeField]    private float           m_damage                    = 1f;
    [SerializeField]    private float           m_speed                     = 1f;
    /// <summary>
    /// Compared only against the z gap to the target.
    /// </summary>
    [SerializeField]    protected float         m_attackDistance            = 1f;
    /// <summary>
    /// Seconds of unhit time between the start of the cooldown and readiness.
    /// </summary>
    [SerializeField]    private float           m_attackRate                = 1f;
    [SerializeField]    private int             m_difficultyScore           = 1;

    [Header("Reward")]
    [SerializeField]    private int             m_experienceReward          = 1;
    [SerializeField]    private int             m_currencyReward            = 1;
    [SerializeField]    private int             m_hardCurrencyReward        = 0;

    [Header("Body System")]
    [SerializeField]    private EnemyBodyStructure   m_bodyStructure          = null;

    [Header("UI")]
    [SerializeField]    private GameObject      m_healthBarPrefab           = null;

    [Header("Audio")]
    [SerializeField]    private DynamicSoundGroupCreator m_soundGroup        = null;

    [Header("Animation")]
    [SerializeField]    private PlayAnimation   m_moveAnim                  = null;

    [Header("State Events")]
    [SerializeField]    private UnityEvent      m_onIdle                    = null;
    [SerializeField]    private UnityEvent      m_onMoving                  = null;
    [SerializeField]    private UnityEvent      m_onAttacking               = null;
    [SerializeField]    private UnityEvent      m_onDying                   = null;
    [SerializeField]    private UnityEvent      m_onHit                     = null;

    private Animation                           m_animation                 = null;
    private Transform                           m_animTransform             = null;
    protected Transform                         m_cachedTransform           = null;
    private Renderer                            m_cachedRenderer            = null;
    private Material                            m_originalMaterial          = null;
    protected Player                            m_player                    = null;
    protected GameManager                       m_gameManager               = null;
    protected float                             m_originalYPosition;
    protected float                             m_currentSpeed              = 1f;
    protected Transform                         m_targetPosition            = null;

    private float                               m_currentHealth             = 0f;
    /// <summary>
    /// Attributes that are still running. ApplyEffect creates the list on first use, so it is null
    /// until the first effect.
    /// </summary>
    private List<EffectAttributeBase>           m_appliedEffects            = null;
    private List<EffectAttributeBase>           m_finishedEffects           = null;

    protected EffectAttributePush               m_pushEffect                = null;

    private State                               m_previousState             = State.Idle;
    protected State                             m_currentState              = State.Idle;
    private bool                                m_waitedForIdleAnimToFinish = false;
    protected bool                              m_reachedTarget             = false;
    protected CooldownState                     m_attackCooldownState       = CooldownState.On;
    /// <summary>
    /// Kept only so EnterIdleState can stop a timer partway through its count.
    /// </summary>
    private Coroutine                           m_prepareAttackCoroutine    = null;

    protected EnemyHealthBar                    m_healthBar         = null;
    private AnimationsSpeedController           m_animationSpeedController  = null;

    /// <summary>
    /// Move animation speed read in Awake before any slow, used as the restore target.
    /// </summary>
    private float                               m_originalMoveAnimSpeed     = 0f;

    /// <summary>
    /// Caches scene singletons and child components once per instance. Pooled reuse keeps them,
    /// which is why per-spawn resets live in OnBeginProcess.
    /// </summary>
    protected virtual void Awake()
    {
        m_player                        = GameManager.Player;
        m_gameManager                   = GameManager.Instance;
        m_animation                     = GetComponentInChildren<Animation>();
        m_animationSpeedController      = GetComponentInChildren<AnimationsSpeedController>();
        m_animTransform                 = m_animation.transform;
        m_cachedTransform               = transform;
        m_cachedRenderer                = GetComponentInChildren<Renderer>(false);

        m_originalMoveAnimSpeed         = m_moveAnim.Speed;

        // Saved so RestoreOriginalMeshMaterial can undo ChangeMeshMaterial.
        m_originalMaterial              = m_cachedRenderer.material;
    }
}
