using UnityEngine;

namespace SG.Animations
{
    /// <summary>
    /// Sits on the model GameObject that holds the Animation. Scales every clip of the model (0
    /// stops them all, 1 restores their own speeds) and passes the clips' animation events, which
    /// the Animation sends to this GameObject, on to the Enemy in the parents.
    /// </summary>
    public class AnimationsSpeedController : MonoBehaviour
    {
        private Animation       m_animation         = null;
        private Enemy           m_enemy             = null;
        private PlayAnimation[] m_playAnimations    = null;
        private float           m_speed             = 1f;

        private void Awake()
        {
            m_animation = GetComponent<Animation>();
            m_enemy = GetComponentInParent<Enemy>();
        }

        /// <summary>
        /// Clips without a PlayAnimation get the factor itself; the others their own speed times it.
        /// </summary>
        public void SetSpeed(float speed)
        {
            m_speed = speed;

            foreach (AnimationState state in m_animation)
            {
                state.speed = speed;
            }

            if (m_playAnimations == null)
            {
                m_playAnimations = m_enemy.GetComponentsInChildren<PlayAnimation>(true);
            }

            for (int i = 0; i < m_playAnimations.Length; ++i)
            {
                m_playAnimations[i].ApplySpeed();
            }
        }

        public float Speed { get { return m_speed; } }

        #region ANIM EVENTS

        private void OnIdleAnimFinished()
        {
            m_enemy.OnIdleAnimFinished();
        }

        private void OnAttackInAnimFinished()
        {
            m_enemy.OnAttackInAnimFinished();
        }

        private void OnAttackOutAnimFinished()
        {
            m_enemy.OnAttackOutAnimFinished();
        }

        private void OnHitAnimFinished()
        {
            m_enemy.OnHitAnimFinished();
        }

        private void OnDieAnimFinished()
        {
            m_enemy.OnDieAnimFinished();
        }

        private void OnHealingInAnimFinished()
        {
            ((EnemyHealer)m_enemy).OnHealingInAnimFinished();
        }

        #endregion
    }
}
