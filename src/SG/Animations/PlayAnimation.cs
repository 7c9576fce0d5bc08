using UnityEngine;

namespace SG.Animations
{
    /// <summary>
    /// Plays one clip of a model's Animation at its own speed; the model's state events call Play.
    /// The clip runs at Speed times the factor of the AnimationsSpeedController beside the
    /// Animation, so a frozen model stays still whatever clip is started.
    /// </summary>
    public class PlayAnimation : MonoBehaviour
    {
        #region Inspector Properties

        [SerializeField] private Animation  m_animation     = null;
        [SerializeField] private string     m_clipName      = null;
        [SerializeField] private float      m_speed         = 1f;

        #endregion

        private AnimationsSpeedController   m_speedController = null;

        /// <summary>
        /// Plays the clip, stopping the other clips of the model.
        /// </summary>
        public void Play()
        {
            ApplySpeed();
            m_animation.Play(m_clipName);
        }

        /// <summary>
        /// Writes Speed, scaled by the model's speed controller, to the clip's state.
        /// </summary>
        public void ApplySpeed()
        {
            if (m_speedController == null)
            {
                m_speedController = m_animation.GetComponent<AnimationsSpeedController>();
            }

            m_animation[m_clipName].speed = m_speed * m_speedController.Speed;
        }

        /// <summary>
        /// The clip's own speed, before the speed controller's factor; setting it applies at once.
        /// </summary>
        public float Speed
        {
            get { return m_speed; }
            set
            {
                m_speed = value;
                ApplySpeed();
            }
        }
    }
}
