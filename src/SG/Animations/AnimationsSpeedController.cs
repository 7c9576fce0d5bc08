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

            // The search starts above this object: an Enemy on the same object already receives the
            // events itself and must not get them twice.
            Transform parent = transform.parent;
            while (parent != null && m_enemy == null)
            {
                m_enemy = parent.GetComponent<Enemy>();
                parent = parent.parent;
            }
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
                Component owner = (m_enemy != null) ? (Component)m_enemy : this;
                m_playAnimations = owner.GetComponentsInChildren<PlayAnimation>(true);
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
            if (m_enemy != null)
            {
                m_enemy.OnIdleAnimFinished();
            }
        }

        private void OnAttackInAnimFinished()
        {
            if (m_enemy != null)
            {
                m_enemy.OnAttackInAnimFinished();
            }
        }

        private void OnAttackOutAnimFinished()
        {
            if (m_enemy != null)
            {
                m_enemy.OnAttackOutAnimFinished();
            }
        }

        private void OnHitAnimFinished()
        {
            if (m_enemy != null)
            {
                m_enemy.OnHitAnimFinished();
            }
        }

        private void OnDieAnimFinished()
        {
            if (m_enemy != null)
            {
                m_enemy.OnDieAnimFinished();
            }
        }

        private void OnHealingInAnimFinished()
        {
            EnemyHealer healer = m_enemy as EnemyHealer;
            if (healer != null)
            {
                healer.OnHealingInAnimFinished();
            }
        }

        #endregion
    }
}
