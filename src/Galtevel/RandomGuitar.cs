using UnityEngine;

namespace Galtevel
{
    /// <summary>
    /// Menu music: plays the guitar clips one after another, each picked at random, never the same
    /// clip twice in a row when there is a choice.
    /// </summary>
    public class RandomGuitar : MonoBehaviour
    {
        [SerializeField] private AudioClip[] m_clips;

        private static RandomGuitar s_instance;

        private AudioSource m_audioSource;
        private int m_lastClip = -1;
        private bool m_paused = false;

        public static RandomGuitar Instance { get { return s_instance; } }

        private void Awake()
        {
            s_instance = this;
            m_audioSource = gameObject.AddComponent<AudioSource>();
            m_audioSource.loop = false;
        }

        private void Start()
        {
            // The menu scene loads after the persistent scene has created the settings.
            GameDataSettings settings = GameDataMain.Settings;
            SetVolume(settings.MusicVolume);

            if (settings.IsMusicMuted)
            {
                PausePlaying();
            }
        }

        private void Update()
        {
            // A paused source does not report isPlaying either, so the pause flag keeps the next
            // clip from starting.
            if (m_paused || m_audioSource.isPlaying)
                return;

            PlayNextClip();
        }

        public void SetVolume(float volume)
        {
            m_audioSource.volume = volume;
        }

        public void PausePlaying()
        {
            m_paused = true;
            m_audioSource.Pause();
        }

        public void ResumePlaying()
        {
            m_audioSource.UnPause();
            m_paused = false;
        }

        private void PlayNextClip()
        {
            int next = Random.Range(0, m_clips.Length);
            if (m_clips.Length > 1 && next == m_lastClip)
            {
                // Shifting by 1 to Length-1 places lands on any other clip with equal chance.
                next = (next + Random.Range(1, m_clips.Length)) % m_clips.Length;
            }

            m_lastClip = next;
            m_audioSource.clip = m_clips[next];
            m_audioSource.Play();
        }
    }
}
