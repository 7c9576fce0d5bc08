// Stand-in for the Unity engine's audio (not the real engine): clips with a length, sources whose
// playing state follows the DSP clock (no sound is made), and AudioSettings.dspTime.
using System;

namespace UnityEngine
{
    public static class AudioSettings
    {
        /// <summary>The audio clock in seconds: unscaled time since the start, so it runs on while the game is paused.</summary>
        public static double dspTime { get { return (double)Time.unscaledTime; } }
    }

    /// <summary>A sound asset; only its length matters here (m_length, set by the asset loader or Create).</summary>
    public sealed class AudioClip : Object
    {
        [SerializeField] private float m_length;

        /// <summary>Stand-in extra: clips are normally made by the asset loader or Create.</summary>
        public AudioClip() {}

        /// <summary>Length in seconds.</summary>
        public float length { get { return m_length; } }

        public static AudioClip Create( string name, int lengthSamples, int channels, int frequency, bool stream )
        {
            if( frequency <= 0 )
                throw new ArgumentException( "AudioClip.Create: frequency must be positive" );
            return new AudioClip { name = name, m_length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>
    /// Plays clips on the DSP clock. isPlaying holds from the scheduled start until clip.length / pitch
    /// has passed (for ever when looping); Pause holds the clock for this source and UnPause shifts
    /// the schedule by the time spent paused.
    /// </summary>
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_audioClip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_PlayOnAwake = true;

        [NonSerialized] private bool m_playing;
        [NonSerialized] private bool m_paused;
        /// <summary>DSP time at which the clip's position was (or will be) 0.</summary>
        [NonSerialized] private double m_startDsp;
        /// <summary>Seconds of DSP time one pass of the clip takes, fixed when it starts.</summary>
        [NonSerialized] private double m_passLength;
        [NonSerialized] private double m_pauseDsp;
        [NonSerialized] private float m_pendingTime;

        #region Properties

        public AudioClip clip { get { return m_audioClip; } set { m_audioClip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01( value ); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = Mathf.Clamp( value, -3f, 3f ); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        public bool isPlaying
        {
            get
            {
                if( m_paused || !isActiveAndEnabled )
                    return false;
                double now = AudioSettings.dspTime;
                return m_playing && now >= m_startDsp && ( m_Loop || now < m_startDsp + m_passLength );
            }
        }

        /// <summary>Playback position in seconds of the clip.</summary>
        public float time
        {
            get
            {
                if( !m_playing || m_audioClip == null )
                    return m_pendingTime;
                double now = m_paused ? m_pauseDsp : AudioSettings.dspTime;
                double position = Math.Max( 0.0, now - m_startDsp ) * Math.Abs( m_Pitch );
                double length = m_audioClip.length;
                if( length <= 0.0 )
                    return 0f;
                return (float)( m_Loop ? position % length : Math.Min( position, length ) );
            }
            set
            {
                if( !m_playing )
                {
                    m_pendingTime = value;
                    return;
                }
                double now = m_paused ? m_pauseDsp : AudioSettings.dspTime;
                m_startDsp = now - value / SpeedOrInfinity();
            }
        }
        #endregion

        #region Playing

        public void Play() { StartAt( AudioSettings.dspTime ); }

        /// <summary>Starts at the given DSP time; a time already past starts now.</summary>
        public void PlayScheduled( double time ) { StartAt( Math.Max( time, AudioSettings.dspTime ) ); }

        public void Stop()
        {
            m_playing = false;
            m_paused = false;
            m_pendingTime = 0f;
        }

        public void Pause()
        {
            if( m_paused )
                return;
            m_paused = true;
            m_pauseDsp = AudioSettings.dspTime;
        }

        public void UnPause()
        {
            if( !m_paused )
                return;
            double held = AudioSettings.dspTime - m_pauseDsp;
            m_startDsp += held;
            m_paused = false;
        }

        private void StartAt( double startDsp )
        {
            if( m_audioClip == null || !CanPlay() )
                return;
            double speed = SpeedOrInfinity();
            m_startDsp = startDsp - m_pendingTime / speed;
            m_passLength = m_audioClip.length / speed;
            m_pendingTime = 0f;
            m_playing = true;
            m_paused = false;
        }

        /// <summary>|pitch|; a pitch of 0 never advances (and so never ends).</summary>
        private double SpeedOrInfinity()
        {
            double speed = Math.Abs( m_Pitch );
            return speed > 0.0 ? speed : double.Epsilon;
        }

        private bool CanPlay()
        {
            if( m_gameObject != null && isActiveAndEnabled )
                return true;
            Debug.LogWarning( "Can not play a disabled audio source" );
            return false;
        }
        #endregion

        #region Engine messages

        internal override void SendEnable()
        {
            base.SendEnable();
            if( m_PlayOnAwake && m_audioClip != null )
                Play();
        }

        internal override void SendDisable()
        {
            base.SendDisable();
            Stop();
        }
        #endregion
    }
}
