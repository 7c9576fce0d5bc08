/*
 * Layers dodging, side-stepping and retreating on top of melee enemy behaviour. A hit taken while
 * dodging is absorbed and counted. Once m_allowedDodges are used, further hits land, a dodge
 * cooldown starts, and the boss either retreats or changes lane. ProcessUpdate advances the
 * cooldown and dodge timers and drives retreat movement and strafing itself. It runs the base
 * melee update only when the boss is neither dodging nor retreating. Retreat aims just behind the
 * nearest other enemy by z, or at a random mid-field point when there is none or after more than
 * three hits.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class EnemyMeleeBoss : EnemyMelee
{
    #region Inspector Properties

    [Header("Boss Properties")]
    [SerializeField] private int m_allowedDodges; // Number of dodges the boss is allowed before having to retreat or get a new target location

    [SerializeField] private float m_dodgeDuration; // Amount of time the boss remains dodged

    [SerializeField] private float m_dodgeCooldown; // Amount of time the boss remains immune to attacks

    [SerializeField] private float m_maxStrafeAmount = 1.0f; // How much the boss can randomly strafe to evade the player

    [SerializeField] private float m_allowedStrafeDistance = 1.0f; // How close the enemie can be to perform strafe maneuvers

    [SerializeField] private float m_minStrafeAmount; // How much the boss can randomly strafe to evade the player

    [SerializeField] private float m_strafeCooldown = 1.0f;

    [SerializeField] private float m_keptDistanceBehindFriend = 1.0f;

    [Header("Boss Events")]
    [SerializeField] private UnityEvent m_onDodgeIdle;

    [SerializeField] private UnityEvent m_onDodgeAttack;

    #endregion

    #region Private Variables

    /// <summary>
    /// While true, the boss cannot receive damage, non-silent hits count as dodges, and the base
    /// melee update is skipped.
    /// </summary>
    private bool m_isDodgingAttack = false;

    /// <summary>
    /// Set when the dodge budget runs out. While it is set, OnHitAnimFinished starts no new dodge,
    /// until m_dodgeCooldown seconds pass.
    /// </summary>
    private bool m_isDodgeCooldown = false;

    private float m_dodgeElapsedTime;

    private float m_dodgeCooldownElapsedTime;

    /// <summary>
    /// Incremented per absorbed hit in ApplyDamage and reset to zero in OnHitAnimFinished.
    /// </summary>
    private int m_performedDodges;

    private bool m_strafing;

    private float m_strafeCooldownElapsedTime;

    /// <summary>
    /// Strafe destination picked by ChangeLane; strafing stops within 0.1 units of it or at a
    /// battlefield x bound.
    /// </summary>
    private Vector3 m_positionToMove;


    /// <summary>
    /// Projectile seen on the previous mid-field ChangeLane call, so only a newly fired one biases
    /// the strafe side.
    /// </summary>
    private Projectile m_lastPlayerProjectile;

    private bool m_retreating;

    private Enemy m_closestUnit;

    /// <summary>
    /// Non-null only while retreating behind a friend; ProcessUpdate then aims at its z instead of
    /// m_retreatLocation.z.
    /// </summary>
    private Transform m_closestUnitTransform;

    private Vector3 m_retreatLocation;

    /// <summary>
    /// Counts hits taken after the dodge budget ran out; above 3, Retreat ignores friends and picks
    /// a random spot.
    /// </summary>
    private int m_receivedHitsBeforeRetreat;

    /// <summary>
    /// Set when a strafe reaches MaxBattlefieldX; the boss then faces one unit inside that bound
    /// until its x is below it.
    /// </summary>
    private bool m_moveAwayFromLeftEdge;

    /// <summary>
    /// The counterpart for MinBattlefieldX.
    /// </summary>
    private bool m_moveAwayFromRightEdge;

    private EnemyManager m_enemyManager;

    #endregion

    #region Enemy Callable

    protected override void Awake()
    {
        base.Awake();

        m_enemyManager = GameManager.EnemyManager;
    }

    public override void OnBeginProcess()
    {
        base.OnBeginProcess();
    }

    public override void ProcessUpdate(float deltaTime)
    {
        // A dying boss does nothing further, not even the base update.
        if (m_currentState == State.Dying)
            return;

        ProcessAppliedEffects();

        // An unfinished push effect freezes all boss logic, timers included.
        if (m_pushEffect != null && !m_pushEffect.IsFinished)
            return;

        // The cooldown clock runs independently of dodging, so it can expire mid-dodge.
        if (m_isDodgeCooldown)
        {
            m_dodgeCooldownElapsedTime += deltaTime;

            if (m_dodgeCooldownElapsedTime >= m_dodgeCooldown)
            {                
                m_isDodgeCooldown = false;
                m_dodgeCooldownElapsedTime = 0.0f;
            }
        }

        if (m_isDodgingAttack)
        {            
            m_dodgeElapsedTime += deltaTime;

            if (m_dodgeElapsedTime >= m_dodgeDuration)
            {                
                m_isDodgingAttack = false;
                m_dodgeElapsedTime = 0.0f;

                // When the dodge window closes, the boss retreats if it was already retreating or
                // stands within attack distance. Otherwise it side-steps and idles.
                if (m_retreating || m_reachedTarget)
                {                  
                    Retreat();
                }
                else
                {
                   ChangeLane();

                    EnterIdleState();
                }
            }
        }
        else
        {
            if (m_retreating)
            {
                if (m_currentState != State.Hit)
                {
                    // Retreat movement happens here because base.ProcessUpdate is skipped while
                    // retreating.
                    MoveForward(deltaTime);

                    float targetZ;

                    // A retreat behind a friend tracks the friend's current z each frame;
                    // otherwise the fixed retreat point is used.
                    if (m_closestUnitTransform != null)
                    {
                        targetZ = m_closestUnitTransform.position.z;
                    }
                    else
                    {
                        targetZ = m_retreatLocation.z;
                    }

                    // Arrival is judged on z alone within 0.1 units, or ends early at either x
                    // bound.
                    if (Mathf.Abs(m_cachedTransform.position.z - targetZ) < 0.1f ||
                        m_cachedTransform.position.x <= GameManager.MinBattlefieldX ||
                        m_cachedTransform.position.x >= GameManager.MaxBattlefieldX)
                    {
                        m_closestUnit = null;
                        m_closestUnitTransform = null;
                        m_retreating = false;

                        // Attack range is the z gap to the target. For example, boss z 6, target z
                        // 4 and m_attackDistance 2.5 give 2 <= 2.5, so the target counts as
                        // reached.
                        m_reachedTarget = m_cachedTransform.position.z - m_targetPosition.position.z <= m_attackDistance;

                        // Arrival is followed by a dodge stance rather than straight movement or
                        // attack.
                        EnterDodgingState();
                    }
                }
            }
            else if (m_currentState == State.Moving)
            {                
                // Inside attack range, strafing is cancelled and its cooldown reset, so the boss
                // faces the target instead of side-stepping.
                if (m_cachedTransform.position.z - m_targetPosition.position.z <= m_attackDistance)
                {                  
                    LookAtPlayer();
                                        
                    m_strafing = false;
                    m_strafeCooldownElapsedTime = 0.0f;
                }
                else if (m_moveAwayFromRightEdge)
                {
                    if (m_cachedTransform.position.x > GameManager.MinBattlefieldX)
                    {
                        LookAtPlayer();

                        m_moveAwayFromRightEdge = false;
                    }
                    else
                    {
                        // Still at or beyond the bound, so keep facing a point one unit inside it
                        // at the same z.
                        Vector3 tempPosition = m_cachedTransform.position;
                        tempPosition.x = GameManager.MinBattlefieldX + 1.0f;

                        LookAtTarget(tempPosition);
                    }                    
                }
                else if (m_moveAwayFromLeftEdge)
                {
                    if (m_cachedTransform.position.x < GameManager.MaxBattlefieldX)
                    {
                        LookAtPlayer();

                        m_moveAwayFromLeftEdge = false;
                    }
                    else
                    {
                        Vector3 tempPosition = m_cachedTransform.position;
                        tempPosition.x = GameManager.MaxBattlefieldX - 1.0f;

                        LookAtTarget(tempPosition);
                    }
                }

                if (m_strafing)
                {         
                    // A strafe ends on arrival or at a bound; the bound cases arm the matching
                    // steer-back flag.
                    if (Vector3.Distance(m_cachedTransform.position, m_positionToMove) <= 0.1f)
                    {                  
                        m_strafing = false;
                    }
                    else if (m_cachedTransform.position.x <= GameManager.MinBattlefieldX)
                    {                      
                        m_strafing = false;
                        m_moveAwayFromRightEdge = true;
                    }
                    else if (m_cachedTransform.position.x >= GameManager.MaxBattlefieldX)
                    {                       
                        m_strafing = false;
                        m_moveAwayFromLeftEdge = true;
                    }

                    // Whatever ended the strafe, the boss turns back to face the target row.
                    if (!m_strafing)
                    {                        
                        LookAtPlayer();
                    }
                }        
                else
                {
                    // Between strafes, a lane change is attempted after every m_strafeCooldown
                    // seconds spent moving.
                    m_strafeCooldownElapsedTime += deltaTime;

                    if (m_strafeCooldownElapsedTime >= m_strafeCooldown)
                    {                        
                        m_strafeCooldownElapsedTime = 0.0f;
                        ChangeLane();
                    }
                }
            }
        }

        // Base melee behaviour runs only when this class is not already driving the boss.
        if (!m_isDodgingAttack && !m_retreating)
            base.ProcessUpdate(deltaTime);
    }

    public override void ApplyDamage(float damage, bool silentDamage = false)
    {
        // Silent damage skips all dodge bookkeeping.
        if (silentDamage)
        {
            base.ApplyDamage(damage, silentDamage);
            return;
        }

        // This branch runs once the budget is exhausted. With m_allowedDodges 2, the first two
        // hits during a dodge are absorbed. The third clears m_isDodgingAttack, so it falls
        // through to base damage below.
        if (m_performedDodges >= m_allowedDodges)
        {           
            m_isDodgingAttack = false;
            m_isDodgeCooldown = true;
            ++m_receivedHitsBeforeRetreat;

            // Near the target the boss falls back; elsewhere it only changes lane.
            if (m_reachedTarget)
            {                
                Retreat();
            }
            else
            {                
                ChangeLane();
            }
        }

        if (m_isDodgingAttack)
        {            
            // Restarting the timer makes the dodge last m_dodgeDuration after the latest absorbed
            // hit.
            m_dodgeElapsedTime = 0.0f;
            ++m_performedDodges;

            if (m_onDodgeAttack != null)
                m_onDodgeAttack.Invoke();
        }
        else
        {
            base.ApplyDamage(damage, false);
        }
    }

    /// <summary>
    /// Does nothing while a push effect exists: neither the dodge logic nor the base handler runs.
    /// </summary>
    public override void OnHitAnimFinished()
    {
        if (m_pushEffect == null)
        {
            // With no enemies left, the boss retreats at once.
            if (GameManager.AllEnemiesDead)
            {
                Retreat();

                return;
            }

            bool shouldEnterDodge = true;

            if (m_performedDodges >= m_allowedDodges || m_isDodgeCooldown)
            {
                shouldEnterDodge = false;
            }

            m_dodgeElapsedTime = 0.0f;

            // The counter resets after the check, so each hit reaction starts with a fresh dodge
            // budget.
            m_performedDodges = 0;

            if (shouldEnterDodge)
            {
                EnterDodgingState();
            }
            else
            {
                base.OnHitAnimFinished();
            }
        }
    }

    #endregion

    #region Boss Private Methods

    private void EnterDodgingState()
    {
        m_isDodgingAttack = true;

        LookAtPlayer();

        if (m_onDodgeIdle != null)
        {            
            m_onDodgeIdle.Invoke();
        }
    }

    private void Retreat()
    {       
        // Cleared first so that a retreat to a fixed point does not keep tracking an old friend.
        m_closestUnitTransform = null;
        m_closestUnit = GetClosestUnit();

        if (m_closestUnit == null)
        {           
            m_receivedHitsBeforeRetreat = 0;

            // With no friend available, the boss retreats only when it stands at the target, and
            // the retreat point is moved to the battlefield's centre z.
            if (m_reachedTarget)
            {                
                m_retreatLocation = FindRetreatLocation();

                m_retreatLocation.z = GameManager.CenterBattlefieldZ;

                LookAtTarget(m_retreatLocation);
            }
            else
            {
                // Abandons the retreat, leaving m_retreating and the movement state unchanged.
                return;
            }
        }
        else if (m_receivedHitsBeforeRetreat > 3)
        {            
            // The transform stays null, so ProcessUpdate heads for the random point.
            m_closestUnit = null;
            m_retreatLocation = FindRetreatLocation();

            LookAtTarget(m_retreatLocation);
        }
        else
        {            
            // A friend that has reached its target cancels the retreat; the hit counter is not
            // reset on this path.
            if (m_closestUnit.ReachedTarget)
            {               
                m_closestUnit = null;
                return;
            }

            m_closestUnitTransform = m_closestUnit.transform;

            Vector3 targetLocation = m_closestUnitTransform.position;
            // Aims m_keptDistanceBehindFriend further along +z than the friend.
            targetLocation.z += m_keptDistanceBehindFriend;

            LookAtTarget(targetLocation);
        }

        m_receivedHitsBeforeRetreat = 0;

        // m_retreating is set after entering the moving state; ProcessUpdate's retreat branch
        // takes over on the next tick.
        EnterMovingState();

        m_retreating = true;
    }

    private void ChangeLane()
    {
        // No lane change within m_allowedStrafeDistance of the target, measured in 3D.
        if (Vector3.Distance(m_cachedTransform.position, m_targetPosition.position) < m_allowedStrafeDistance)
        {
            return;
        }

        float randomStrafeAmount = Random.Range(m_minStrafeAmount, m_maxStrafeAmount);

        Vector3 position = m_cachedTransform.position;

        int randomStat;

        // Within one strafe of a bound, step away from it: x = MinBattlefieldX + 0.5 with an
        // amount of 1.2 forces +x.
        if (Mathf.Abs(m_cachedTransform.position.x - GameManager.MinBattlefieldX) < randomStrafeAmount)
        {           
            randomStat = 1;
        }
        else if (Mathf.Abs(m_cachedTransform.position.x - GameManager.MaxBattlefieldX) < randomStrafeAmount)
        {            
            randomStat = 0;
        }
        else
        {            
            Projectile currentProjectile = GameManager.Player.Shooting.LastProjectile;

            // A newly fired projectile sends the boss away from its side: one at greater x gives
            // -x, otherwise +x. With no new projectile, the side is a coin flip between 0 and 1.
            if (m_lastPlayerProjectile != currentProjectile &&
                currentProjectile != null)
            {                
                Vector3 shootingPos = currentProjectile.transform.position;
                Vector3 enemyPos = m_cachedTransform.position;

                if (shootingPos.x > enemyPos.x)
                {                    
                    randomStat = 0;
                }
                else
                {                    
                    randomStat = 1;
                }
            }
            else
            {                
                randomStat = Random.Range(0, 2);
            }

            m_lastPlayerProjectile = currentProjectile;
        }

        if (randomStat == 1)
        {            
            position.x += randomStrafeAmount;
        }
        else
        {           
            position.x -= randomStrafeAmount;
        }

        // A second, independent draw also steps the boss toward lower z by between the min and max
        // strafe amounts.
        position.z -= Random.Range(m_minStrafeAmount, m_maxStrafeAmount);

        m_positionToMove = position;

        Vector3 direction = m_positionToMove - m_cachedTransform.position;
        direction.Normalize();

        // ChangeLane only sets the facing and m_strafing; the rotation tweens over 0.2 seconds.
        m_cachedTransform.DOLookAt(m_cachedTransform.position + direction, 0.2f, AxisConstraint.None).Play();

        m_strafing = true;
    }

    private void LookAtTarget(Vector3 targetPosition)
    {
        Vector3 direction = targetPosition - m_cachedTransform.position;
        direction.Normalize();

        m_cachedTransform.DOLookAt(m_cachedTransform.position + direction, 0.2f, AxisConstraint.None).Play();
    }

    private void LookAtPlayer()
    {
        Vector3 targetPosition = m_targetPosition.position;
        // Using the boss's own x makes it face straight along z toward the target's row rather
        // than at an angle.
        targetPosition.x = m_cachedTransform.position.x;

        LookAtTarget(targetPosition);
    }

    private Enemy GetClosestUnit()
    {
        var enemies = m_enemyManager.GetEnemies();

        Enemy closestUnit = null;

        float closestDistance = float.MaxValue;

        for (int i = 0; i < enemies.Count; ++i)
        {
            Enemy enemy = enemies[i];

            // Skips null, dead or arrived enemies and the boss itself; returns null when none
            // remain.
            if (enemy == null || enemy.ReachedTarget || enemy.IsDead || enemy == this)
                continue;

            // Closeness is measured on z only, ignoring lateral distance.
            float currentDistance = Mathf.Abs(m_cachedTransform.position.z - enemy.transform.position.z);

            if (currentDistance < closestDistance)
            {                
                closestUnit = enemy;
                closestDistance = currentDistance;
            }
        }

        return closestUnit;
    }

    private Vector3 FindRetreatLocation()
    {        
        Vector3 position = new Vector3();

        // z lands between one third and two thirds of MaxBattlefieldZ past MinBattlefieldZ; MinZ 0
        // and MaxZ 30 give 10 to 20. y stays 0.
        float randomRange = GameManager.MaxBattlefieldZ / 3.0f + Random.Range(0.0f, GameManager.MaxBattlefieldZ / 3.0f);
        position.x = Random.Range(GameManager.MinBattlefieldX, GameManager.MaxBattlefieldX);
        position.z = GameManager.MinBattlefieldZ + randomRange;

        return position;
    }

    #endregion

    #region Properties

    public override bool CanReceiveDamage
    {
        get { return !m_isDodgingAttack; }
    }

    public override bool IsBoss
    {
        get { return true; }
    }

    #endregion
}
