/*
 * Plays a looping peace or battle score by scheduling audio clips on Unity's DSP clock, one
 * measure at a time, with each clip picked at random from loaded resource arrays. Start loads the
 * clip arrays, adds the AudioSources and draws the first indices. StartPlaying then starts the
 * measure clock. From then on Update, about a second before each measure boundary, calls the
 * active composition method, which starts clips according to m_measure. PlayBattleMusic and
 * PlayPeaceMusic only set trigger flags; DemermineAudioMood turns them into composition and
 * transition flags, and the compositions hand over only at fixed measures, through the start or
 * end transition methods.
 */
using UnityEngine;

namespace Galtevel
{
    /// <summary>
    /// All AudioSources are added to this GameObject in Start and all clips come from the loaded
    /// arrays, so no field is assigned in the inspector.
    /// </summary>
    public class MedievalBattleMusic : MonoBehaviour
    {
        #region PRIVATE FIELDS
        #region PARAMETERS
        /// <summary>
        /// One measure lasts 60 / 140 × 4 ≈ 1.714 s of DSP time; Update adds this to
        /// m_singleMeasureTime at each boundary.
        /// </summary>
        private const float BPM = 140f;
        private const int BEATS_PER_MEASURE = 4;

        #endregion PARAMETERS

        // melodies
        private AudioSource m_audioSource_Mel_Highflute1A;
        /// <summary>
        /// The two flute sources always hold the same clip and are started alternately, A at peace
        /// measures 3 and 27 and B at 11 and 35.
        /// </summary>
        private AudioSource m_audioSource_Mel_Highflute1B;
		/// <summary>
		/// Highrecorder1A plays from the high recorder A array and Highrecorder1B from the B array;
		/// Recorder1A and Recorder1B do the same, except that battle measure 86 gives Recorder1A a
		/// clip from the recorder B array.
		/// </summary>
		private AudioSource m_audioSource_Mel_Highrecorder1A;
        private AudioSource m_audioSource_Mel_Highrecorder1B;
        private AudioSource m_audioSource_Mel_Recorder1A;
        private AudioSource m_audioSource_Mel_Recorder1B;

        // percussions
        private AudioSource m_audioSource_percs_loud_A;
		/// <summary>
		/// The lion and tambourine A/B pairs hold one clip for both sources and are started
		/// alternately, so each new cue goes to the source not used at the cue before.
		/// </summary>
		private AudioSource audio_percs_loud_B;
		private AudioSource audio_percs_soft_A;
		private AudioSource audio_percs_soft_B;
		/// <summary>
		/// audio_percs_start sounds when a battle begins from peace and inside the battle loop at
		/// measures 8 and 72; audio_percs_end sounds at most battle exits and inside the loop at
		/// measures 65 and 89.
		/// </summary>
		private AudioSource audio_percs_start;
		private AudioSource audio_percs_end;

        private AudioSource audio_percs_tambourine_loud_A;
        private AudioSource audio_percs_tambourine_loud_B;
        private AudioSource audio_percs_tambourine_soft_A;
		private AudioSource audio_percs_tambourine_soft_B;

		// accompagnements
		private AudioSource m_audioSource_acc_shofar_A;
		/// <summary>
		/// Shofar A plays in both compositions; shofar B plays only at battle measure 74.
		/// </summary>
		private AudioSource m_audioSource_acc_shofar_B;

		// transitions
		private AudioSource audio_trans_crash;

		// randoms
		private int m_melody_soft_high_flute = 0;
        /// <summary>
        /// Indices into the matching resource arrays, drawn by SetRandom. The recorder A index also
        /// selects the high recorder A clip, and the B index the high recorder B clip, so each high
        /// recorder array needs at least as many clips as its recorder array.
        /// </summary>
        private int m_melody_loud_recorder_A = 0;
		private int m_melody_loud_recorder_B = 0;
		/// <summary>
		/// Index into m_audioClipsAcc, used for both shofar sources.
		/// </summary>
		private int acc;
        
        
		private int percs_loud;
		private int percs_soft;
        private int tambourine_loud;
        private int tambourine_soft;
        
		private int percs_start;
		private int percs_end;
        /// <summary>
        /// Drawn anew by every SetRandom call, but read only by FixeAudioInitialisation.
        /// </summary>
        private int crash;

		/// <summary>
		/// Set at the end of Start. SetVolume, PausePlaying, ResumePlaying and both stop methods do
		/// nothing until then, and StartPlayingCoroutine waits for it.
		/// </summary>
		private bool m_initialised = false;
        /// <summary>
        /// Set by StartPlayingCoroutine and cleared by StopPlaying; while it is false, Update
        /// schedules nothing and m_measure stays put.
        /// </summary>
        private bool m_running = false;
        private bool m_paused = false;

        /// <summary>
        /// DSP time of the next measure boundary; every cue for that measure is scheduled at
        /// exactly this time.
        /// </summary>
        private double m_singleMeasureTime;
        /// <summary>
        /// Measure number inside the current composition or transition. Composition code sets it to
        /// 0 to loop or leave, and Update adds one after every boundary, so the next boundary sees
        /// measure 1.
        /// </summary>
        private int m_measure = 0;

        /// <summary>
        /// Start time passed to PlayScheduled; in a pass that handles a boundary, Update sets it
        /// equal to m_singleMeasureTime.
        /// </summary>
        private double m_time;
        /// <summary>
        /// DSP time of the last PausePlaying call, read by ResumePlaying and StartPlayingCoroutine.
        /// </summary>
        private double m_pauseTime;

        /// <summary>
        /// Requested mood, set by PlayBattleMusic and PlayPeaceMusic so that at most one is true;
        /// StopPlaying clears both.
        /// </summary>
        private bool m_triggerPeaceMusic = false;
        private bool m_triggerBattleMusic = false;
        /// <summary>
        /// Which composition Update drives at each boundary; the peace flag is checked first.
        /// </summary>
        private bool m_playingBattleComposition = false;
        private bool m_playingPeaceComposition = false;
        /// <summary>
        /// Pending hand-overs: a start transition makes the peace composition leave at its next
        /// exit measure, and an end transition does the same for the battle composition.
        /// </summary>
        private bool Battle_start_transition = false;
        private bool Battle_end_transition = false;

        // resources
        private Object[] AudioArray_mel_soft_highflute;

		/// <summary>
		/// Clip arrays filled by LoadResources. Each is read at a randomly drawn index, so each
		/// needs at least one element, and an element that is not an AudioClip gives a null clip
		/// through the as casts.
		/// </summary>
		private Object[] AudioArray_mel_loud_highrecorder_A;
		private Object[] AudioArray_mel_loud_recorder_A;
		private Object[] AudioArray_mel_loud_highrecorder_B;
		private Object[] AudioArray_mel_loud_recorder_B;

        private Object[] AudioArray_percs_lion_soft;
        private Object[] AudioArray_percs_lion_loud;
        private Object[] AudioArray_percs_tambourine_soft;
        private Object[] AudioArray_percs_tambourine_loud;
        
        private Object[] m_audioClipsAcc;
        
        private Object[] AudioArray_trans_crash;
        private Object[] AudioArray_trans_lion_end;
        private Object[] AudioArray_trans_lion_start;
        #endregion PRIVATE FIELDS


        private void Start()
        {
            m_initialised    = false;
            m_running        = false;
            m_paused         = false;

            // The arrays must be loaded before SetRandom reads their lengths, and the sources must
            // be created before FixeAudioInitialisation assigns clips to them.
            LoadResources();

            SetRandom();

            CreateAudioSource();
			FixeAudioInitialisation();

            m_measure = 0;
            // Update reads this only while m_running is true, and StartPlayingCoroutine sets its
            // own value before setting m_running, so this value is always replaced.
            m_singleMeasureTime = AudioSettings.dspTime + 2f;
            // Set before SetVolume, which returns early while m_initialised is false.
            m_initialised = true;

            SetVolume(GameDataMain.Settings.MusicVolume);

            if (GameDataMain.Settings.IsMusicMuted)
            {
                // Ensure the silence is set from the persistent gamedata preferences.
                PausePlaying();
            }
        }
        #region OVERRIDE
        private void Update()
        {
            // Before StartPlaying, after StopPlaying and while paused, nothing is scheduled and
            // m_measure does not advance.
            if (!m_initialised || !m_running || m_paused)
                return;

            m_time = AudioSettings.dspTime;
            // Within a second of the boundary, the measure's cues are scheduled on the boundary.
            if (m_time + 1.0 > m_singleMeasureTime)
                m_time = m_singleMeasureTime;

            // Because m_time is now either the boundary itself or more than a second before it,
            // this test and the ones below are true only in a pass that reaches the boundary, and
            // then all of them are. If the boundary at 10.0 is handled and the clock moves to
            // ≈11.714, the next pass that schedules anything comes once dspTime passes ≈10.714.
            if (m_playingPeaceComposition)
            {
                if (m_time + 1.0 > m_singleMeasureTime)
                {
                    PlayPeaceComposition();
                    
                }
            }
            else if (m_playingBattleComposition)
            {
                if (m_time + 1.0 > m_singleMeasureTime)
                {
                    PlayBattleComposition();
                }
            }

            // The transition checks come after the compositions. When a composition leaves in this
            // pass (its flag cleared, m_measure set to 0), the matching transition method is
            // called in the same pass and sees measure 0.
            if (Battle_end_transition && !m_playingBattleComposition)
            {
                if (m_time + 1.0 > m_singleMeasureTime)
                {
                    PlayEndBattleComposition();
                }
            }

            if (Battle_start_transition && !m_playingPeaceComposition)
            {
                if (m_time + 1.0 > m_singleMeasureTime)
                {
                    PlayStartBattleComposition();
                }
            }

            // Advancing only after every cue means the methods above see the number of the measure
            // that starts at this boundary. DemermineAudioMood then re-derives the flags from the
            // triggers, after the methods above may have changed them.
            if (m_time + 1.0 > m_singleMeasureTime)
            {
                m_measure++;
                m_singleMeasureTime += 60.0 / BPM * BEATS_PER_MEASURE;
                DemermineAudioMood();
            }
        }
        #endregion OVERRIDE


        #region PUBLIC METHODS
        /// <summary>
        /// StopAllCoroutines ends an earlier start that is still waiting, so only one coroutine
        /// sets the clock. This can be called before Start has run, because the coroutine waits on
        /// m_initialised.
        /// </summary>
        public void StartPlaying()
        {
            StopAllCoroutines();
            StartCoroutine(StartPlayingCoroutine());
        }

        /// <summary>
        /// Only scheduling stops. The sources are left alone, so clips already playing or scheduled
        /// within the next second still sound, and m_measure and the composition flags keep their
        /// values.
        /// </summary>
        public void StopPlaying()
        {
            if (!m_initialised)
                return;

            m_triggerBattleMusic = false;
            m_triggerPeaceMusic = false;
            m_running = false;
        }

        /// <summary>
        /// Also calls Stop on every source, so nothing already started keeps sounding.
        /// </summary>
        public void StopPlayingImmediately()
        {
            if (!m_initialised)
                return;

            StopPlaying();

            m_audioSource_Mel_Highflute1A.Stop();
            m_audioSource_Mel_Highflute1B.Stop();

            m_audioSource_Mel_Highrecorder1A.Stop();
            m_audioSource_Mel_Highrecorder1B.Stop();
            m_audioSource_Mel_Recorder1A.Stop();
            m_audioSource_Mel_Recorder1B.Stop();

            m_audioSource_percs_loud_A.Stop();
			audio_percs_loud_B.Stop();
			audio_percs_soft_A.Stop();
			audio_percs_soft_B.Stop();
			audio_percs_start.Stop();
			audio_percs_end.Stop();
            audio_percs_tambourine_loud_A.Stop();
            audio_percs_tambourine_loud_B.Stop();
            audio_percs_tambourine_soft_A.Stop();
            audio_percs_tambourine_soft_B.Stop();

            m_audioSource_acc_shofar_A.Stop();
			m_audioSource_acc_shofar_B.Stop();

			audio_trans_crash.Stop();
        }

        /// <summary>
        /// Update returns early while m_paused is true, so no cues are scheduled; m_pauseTime lets
        /// ResumePlaying move the clock by the length of the pause. Start calls this when the saved
        /// settings mute the music.
        /// </summary>
        public void PausePlaying()
        {
            if (!m_initialised)
                return;

            m_paused = true;
            m_pauseTime = AudioSettings.dspTime;

            m_audioSource_Mel_Highflute1A.Pause();
            m_audioSource_Mel_Highflute1B.Pause();
            
            m_audioSource_Mel_Highrecorder1A.Pause();
            m_audioSource_Mel_Highrecorder1B.Pause();
            m_audioSource_Mel_Recorder1A.Pause();
            m_audioSource_Mel_Recorder1B.Pause();

            m_audioSource_percs_loud_A.Pause();
			audio_percs_loud_B.Pause();
			audio_percs_soft_A.Pause();
			audio_percs_soft_B.Pause();
			audio_percs_start.Pause();
			audio_percs_end.Pause();
            audio_percs_tambourine_loud_A.Pause();
            audio_percs_tambourine_loud_B.Pause();
            audio_percs_tambourine_soft_A.Pause();
            audio_percs_tambourine_soft_B.Pause();

            m_audioSource_acc_shofar_A.Pause();
			m_audioSource_acc_shofar_B.Pause();

			audio_trans_crash.Pause();
        }

        public void ResumePlaying()
        {
            if (!m_initialised)
                return;

            // Every source created in CreateAudioSource is unpaused. If paused at dspTime 100.0
            // with the boundary at 100.5 and resumed at 130.0, the boundary moves to 130.5, so the
            // 0.5 s left in the measure is kept.
            m_audioSource_Mel_Highflute1A.UnPause();
            m_audioSource_Mel_Highflute1B.UnPause();

            m_audioSource_Mel_Highrecorder1A.UnPause();
            m_audioSource_Mel_Highrecorder1B.UnPause();
            m_audioSource_Mel_Recorder1A.UnPause();
            m_audioSource_Mel_Recorder1B.UnPause();
            
            m_audioSource_percs_loud_A.UnPause();
			audio_percs_loud_B.UnPause();
			audio_percs_soft_A.UnPause();
			audio_percs_soft_B.UnPause();
			audio_percs_start.UnPause();
			audio_percs_end.UnPause();
            audio_percs_tambourine_loud_A.UnPause();
            audio_percs_tambourine_loud_B.UnPause();
            audio_percs_tambourine_soft_A.UnPause();
            audio_percs_tambourine_soft_B.UnPause();

            m_audioSource_acc_shofar_A.UnPause();
			m_audioSource_acc_shofar_B.UnPause();
			audio_trans_crash.UnPause();

			// The measure clock goes on from where the pause left it, as the sources do.
			m_singleMeasureTime += AudioSettings.dspTime - m_pauseTime;
			m_paused = false;
        }

        /// <summary>
        /// Only flags change here. From peace, the battle is heard after the peace composition's
        /// next exit measure: 10, 18, 26, 30, 34, 42 or 50.
        /// </summary>
        public void PlayBattleMusic()
        {
            m_triggerBattleMusic = true;
            m_triggerPeaceMusic = false;
            DemermineAudioMood();
        }

        /// <summary>
        /// From battle, this sets an end transition, and the battle leaves at its next end-check
        /// measure: 9, 17, 25 and so on every eight measures up to 89. For example, if peace is
        /// requested at measure 20, the battle ends at 25 with the end lion, and the peace flute
        /// starts four boundaries later at peace measure 3.
        /// </summary>
        public void PlayPeaceMusic()
        {
            m_triggerPeaceMusic = true;
            m_triggerBattleMusic = false;
            DemermineAudioMood();

        }

        /// <summary>
        /// Returns early before Start has run; Start then applies the saved setting itself. Every
        /// source gets the same volume.
        /// </summary>
        public void SetVolume(float volume)
        {
            if (!m_initialised)
                return;

            m_audioSource_Mel_Highflute1A.volume                = volume;
            m_audioSource_Mel_Highflute1B.volume                = volume;

            m_audioSource_Mel_Recorder1A.volume                 = volume;
            m_audioSource_Mel_Recorder1B.volume                 = volume;

            m_audioSource_Mel_Highrecorder1A.volume             = volume;
            m_audioSource_Mel_Highrecorder1B.volume             = volume;
            
            m_audioSource_percs_loud_A.volume                   = volume;
			audio_percs_loud_B.volume                           = volume;
			audio_percs_soft_A.volume                           = volume;
			audio_percs_soft_B.volume                           = volume;
			audio_percs_start.volume                            = volume;
			audio_percs_end.volume                              = volume;
            audio_percs_tambourine_loud_A.volume                = volume;
            audio_percs_tambourine_loud_B.volume                = volume;
            audio_percs_tambourine_soft_A.volume                = volume;
            audio_percs_tambourine_soft_B.volume                = volume;

			audio_trans_crash.volume                            = volume;

			m_audioSource_acc_shofar_A.volume                   = volume;
			m_audioSource_acc_shofar_B.volume                   = volume;
        }
        #endregion PUBLIC METHODS

        #region PRIVATE METHODS
        /// <summary>
        /// Loads every clip array once; all later random indices are drawn against the lengths of
        /// these arrays.
        /// </summary>
        private void LoadResources()
        {
			AudioArray_mel_soft_highflute						= RENNOTIA.SceneManager.LoadingScreen.GetResource("Galtevel/random/minor/4-4/140/melody/highflute_soft");

			AudioArray_mel_loud_recorder_A						= RENNOTIA.SceneManager.LoadingScreen.GetResource("Galtevel/random/minor/4-4/140/melody/recorder_loud_A");
			AudioArray_mel_loud_recorder_B						= RENNOTIA.SceneManager.LoadingScreen.GetResource("Galtevel/random/minor/4-4/140/melody/recorder_loud_B");
			AudioArray_mel_loud_highrecorder_A					= RENNOTIA.SceneManager.LoadingScreen.GetResource("Galtevel/random/minor/4-4/140/melody/highrecorder_loud_A");
			AudioArray_mel_loud_highrecorder_B					= RENNOTIA.SceneManager.LoadingScreen.GetResource("Galtevel/random/minor/4-4/140/melody/highrecorder_loud_B");

            AudioArray_percs_lion_soft							= RENNOTIA.SceneManager.LoadingScreen.GetResource("Galtevel/random/minor/4-4/140/percs/lion_soft");
            AudioArray_percs_lion_loud							= RENNOTIA.SceneManager.LoadingScreen.GetResource("Galtevel/random/minor/4-4/140/percs/lion_loud");
            AudioArray_trans_lion_start							= RENNOTIA.SceneManager.LoadingScreen.GetResource("Galtevel/random/minor/4-4/140/trans/start_lion");
            AudioArray_trans_lion_end							= RENNOTIA.SceneManager.LoadingScreen.GetResource("Galtevel/random/minor/4-4/140/trans/end_lion");
            AudioArray_percs_tambourine_soft					= RENNOTIA.SceneManager.LoadingScreen.GetResource("Galtevel/random/minor/4-4/140/percs/tambourine_soft");
            AudioArray_percs_tambourine_loud					= RENNOTIA.SceneManager.LoadingScreen.GetResource("Galtevel/random/minor/4-4/140/percs/tambourine_loud");

            AudioArray_trans_crash								= RENNOTIA.SceneManager.LoadingScreen.GetResource("Galtevel/random/minor/4-4/140/trans/crash");

            m_audioClipsAcc										= RENNOTIA.SceneManager.LoadingScreen.GetResource("Galtevel/random/minor/4-4/140/acc/shofar");
        }

        /// <summary>
        /// Each AddComponent call adds another AudioSource, so this must run only once; Start is
        /// its only caller.
        /// </summary>
        private void CreateAudioSource()
        {        
            m_audioSource_Mel_Highflute1A                       = gameObject.AddComponent<AudioSource>();
            m_audioSource_Mel_Highflute1B                       = gameObject.AddComponent<AudioSource>();

            m_audioSource_Mel_Recorder1A                        = gameObject.AddComponent<AudioSource>();
            m_audioSource_Mel_Recorder1B                        = gameObject.AddComponent<AudioSource>();

            m_audioSource_Mel_Highrecorder1A                    = gameObject.AddComponent<AudioSource>();
            m_audioSource_Mel_Highrecorder1B                    = gameObject.AddComponent<AudioSource>();

            m_audioSource_percs_loud_A                          = gameObject.AddComponent<AudioSource>();
			audio_percs_loud_B                                  = gameObject.AddComponent<AudioSource>();
			audio_percs_soft_A                                  = gameObject.AddComponent<AudioSource>();
			audio_percs_soft_B                                  = gameObject.AddComponent<AudioSource>();
			audio_percs_start                                   = gameObject.AddComponent<AudioSource>();
			audio_percs_end                                     = gameObject.AddComponent<AudioSource>();
            audio_percs_tambourine_loud_A                       = gameObject.AddComponent<AudioSource>();
            audio_percs_tambourine_loud_B                       = gameObject.AddComponent<AudioSource>();
            audio_percs_tambourine_soft_A                       = gameObject.AddComponent<AudioSource>();
            audio_percs_tambourine_soft_B                       = gameObject.AddComponent<AudioSource>();

            audio_trans_crash                                   = gameObject.AddComponent<AudioSource>();

            m_audioSource_acc_shofar_A                          = gameObject.AddComponent<AudioSource>();
			m_audioSource_acc_shofar_B                          = gameObject.AddComponent<AudioSource>();
        }

        /// <summary>
        /// Assigns the first percussion, lion transition and crash clips from the indices SetRandom
        /// drew in Start; the melody and shofar clips are assigned later by the compositions.
        /// </summary>
        private void FixeAudioInitialisation()
        {
            audio_percs_soft_A.clip = AudioArray_percs_lion_soft[percs_soft] as AudioClip;
            audio_percs_soft_B.clip = AudioArray_percs_lion_soft[percs_soft] as AudioClip;
            m_audioSource_percs_loud_A.clip = AudioArray_percs_lion_loud[percs_loud]  as AudioClip;
            audio_percs_loud_B.clip = AudioArray_percs_lion_loud[percs_loud]  as AudioClip;

            audio_percs_end.clip = AudioArray_trans_lion_end[percs_end]  as AudioClip;
            audio_percs_start.clip = AudioArray_trans_lion_start[percs_start]  as AudioClip;

            audio_percs_tambourine_loud_A.clip = AudioArray_percs_tambourine_loud[tambourine_loud]  as AudioClip;
            audio_percs_tambourine_loud_B.clip = AudioArray_percs_tambourine_loud[tambourine_loud]  as AudioClip;
            audio_percs_tambourine_soft_A.clip = AudioArray_percs_tambourine_soft[tambourine_soft] as AudioClip;
            audio_percs_tambourine_soft_B.clip = AudioArray_percs_tambourine_soft[tambourine_soft] as AudioClip;

            audio_trans_crash.clip = AudioArray_trans_crash[crash] as AudioClip;
        }

        private System.Collections.IEnumerator StartPlayingCoroutine()
        {
            // Waits one frame at a time until Start has loaded everything.
            while (!m_initialised)
            {
                yield return null;
            }
            // m_playingPeaceComposition is also set directly below, because DemermineAudioMood
            // sets it only when no composition and no end transition is active.
            PlayPeaceMusic();

            m_playingPeaceComposition     = true;
            // Draws new indices and reapplies the percussion clips, so every start begins with a
            // fresh draw.
            SetRandom();
            RandomReset();
            // This is scheduled at m_time, which is only set once Update has run while running. It
            // is also set before m_running, so the first tambourine starts without waiting for a
            // measure boundary. While the music is muted (paused) it is not played.
            if (!m_paused)
                audio_percs_tambourine_soft_A.PlayScheduled(m_time);
            // The opening tambourine stands for measure 2, so the first Update boundary plays
            // measure 3, the peace measure that sets the flute clips and starts the melody. This
            // skips the reshuffle at measure 1, because SetRandom and RandomReset were just called
            // here.
            m_measure = 3;
            // The measure clock starts from now, or from the pause that holds it, so a start long
            // after Start does not catch up on the measures in between.
            m_singleMeasureTime = (m_paused ? m_pauseTime : AudioSettings.dspTime) + 60.0 / BPM * BEATS_PER_MEASURE;
            // Set last, so Update runs only once the measure and the clock are in place.
            m_running = true;
        }

        private void SetRandom()
        {
            // Random.Range with int arguments excludes the upper bound, so with 5 clips an index
            // runs from 0 to 4. Only indices change here; the sources pick them up when
            // RandomReset or the composition code assigns clips.
            m_melody_soft_high_flute				            = Random.Range(0, AudioArray_mel_soft_highflute.Length);
			m_melody_loud_recorder_A                            = Random.Range(0, AudioArray_mel_loud_recorder_A.Length);
			m_melody_loud_recorder_B							= Random.Range(0, AudioArray_mel_loud_recorder_B.Length);

			acc													= Random.Range(0, m_audioClipsAcc.Length);

			percs_loud											= Random.Range(0, AudioArray_percs_lion_loud.Length);
			percs_soft											= Random.Range(0, AudioArray_percs_lion_soft.Length);
            tambourine_loud                                     = Random.Range(0, AudioArray_percs_tambourine_loud.Length);
            tambourine_soft                                     = Random.Range(0, AudioArray_percs_tambourine_soft.Length);

            percs_start                                         = Random.Range(0, AudioArray_trans_lion_start.Length);
			percs_end                                           = Random.Range(0, AudioArray_trans_lion_end.Length);
            crash                                               = Random.Range(0, AudioArray_trans_crash.Length);
        }
        private void RandomReset()
        {
            // Gives both sources of each lion and tambourine pair the clip at the current index;
            // transition, melody and shofar clips are left to other code.
            audio_percs_soft_A.clip = AudioArray_percs_lion_soft[percs_soft] as AudioClip;
            audio_percs_soft_B.clip = AudioArray_percs_lion_soft[percs_soft] as AudioClip;
            m_audioSource_percs_loud_A.clip = AudioArray_percs_lion_loud[percs_loud] as AudioClip;
            audio_percs_loud_B.clip = AudioArray_percs_lion_loud[percs_loud] as AudioClip;

            audio_percs_tambourine_loud_A.clip = AudioArray_percs_tambourine_loud[tambourine_loud] as AudioClip;
            audio_percs_tambourine_loud_B.clip = AudioArray_percs_tambourine_loud[tambourine_loud] as AudioClip;
            audio_percs_tambourine_soft_A.clip = AudioArray_percs_tambourine_soft[tambourine_soft] as AudioClip;
            audio_percs_tambourine_soft_B.clip = AudioArray_percs_tambourine_soft[tambourine_soft] as AudioClip;
        }
        private void DemermineAudioMood()
        {
            // Turns the requested mood into flags without switching at once. Moving from a playing
            // composition to the other only sets a transition flag, which the playing composition
            // acts on at its next exit measure. With nothing playing and no transition pending,
            // the requested composition starts directly. When neither trigger is set, a playing
            // battle gets an end transition and the peace flag is cleared.
            if (m_triggerPeaceMusic)
            {
                if (m_playingBattleComposition)
                {
                    Battle_start_transition = false;
                    Battle_end_transition   = true;
                }
                else if (!m_playingPeaceComposition && !Battle_end_transition && !m_playingBattleComposition)
                    m_playingPeaceComposition = true;
            }
            else if (m_triggerBattleMusic)
            {
                if (m_playingPeaceComposition)
                {
                    Battle_start_transition = true;
                    Battle_end_transition   = false;
                }
                else if (!m_playingBattleComposition && !Battle_start_transition && !m_playingPeaceComposition)
                    m_playingBattleComposition = true;
            }
            if (!m_triggerBattleMusic && !m_triggerPeaceMusic)
            {
                if(m_playingBattleComposition)
                    Battle_end_transition = true;
                m_playingPeaceComposition = false;
            }
        }
        private void PlayPeaceComposition()
        {
            // The peace loop lasts 51 measures, since measure 51 sets m_measure to 0 and Update
            // makes it 1: about 51 × 1.714 ≈ 87.4 s. Each loop after the first begins here with a
            // new draw of indices and percussion clips.
            if (m_measure == 1)
            {
                SetRandom();
                RandomReset();
            }

            else if (m_measure == 2)
            {
                audio_percs_tambourine_soft_A.PlayScheduled(m_time);
            }

            else if (m_measure == 3 )
            {
                // Entering peace, both flutes get the clip at the current index before A starts at
                // this boundary.
                m_audioSource_Mel_Highflute1A.clip = AudioArray_mel_soft_highflute[m_melody_soft_high_flute] as AudioClip;
                m_audioSource_Mel_Highflute1B.clip = AudioArray_mel_soft_highflute[m_melody_soft_high_flute] as AudioClip;
                m_audioSource_Mel_Highflute1A.PlayScheduled(m_time);
                // Any transition flag still set is dropped here; a pending battle request is set
                // again by the DemermineAudioMood call that follows in Update.
                Battle_end_transition = false;
                Battle_start_transition = false;
                // Refreshes the lion transition clips from the current indices, ready for a later
                // hand-over.
                audio_percs_end.clip = AudioArray_trans_lion_end[percs_end] as AudioClip;
                audio_percs_start.clip = AudioArray_trans_lion_start[percs_start] as AudioClip;
            }
            else if (m_measure == 6 && m_playingPeaceComposition && !Battle_start_transition)
            {
                audio_percs_tambourine_soft_B.PlayScheduled(m_time);
            }
            else if (m_measure == 10 && Battle_start_transition)
            {
                {
                    m_playingPeaceComposition = false;
                    m_measure = 0;
                }
            }
            else if (m_measure == 10 && m_playingPeaceComposition && !Battle_start_transition)
            {
                audio_percs_tambourine_soft_A.PlayScheduled(m_time);
            }
            else if (m_measure == 11)
            {
                m_audioSource_Mel_Highflute1B.PlayScheduled(m_time);
                audio_percs_soft_A.PlayScheduled(m_time);
            }
            else if (m_measure == 14)
            {
                audio_percs_tambourine_soft_B.PlayScheduled(m_time);
            }
            else if (m_measure == 15)
            {
                audio_percs_soft_B.PlayScheduled(m_time);
            }
            else if (m_measure == 18 && Battle_start_transition)
            {
                {
                    m_playingPeaceComposition = false;
                    m_measure = 0;
                }
            }
            else if (m_measure == 18 && m_playingPeaceComposition && !Battle_start_transition)
            {
                audio_percs_tambourine_soft_A.PlayScheduled(m_time);
            }
            else if (m_measure == 19)
            {
                audio_percs_soft_A.PlayScheduled(m_time);
            }
            else if (m_measure == 22)
            {
                audio_percs_tambourine_soft_B.PlayScheduled(m_time);
            }
            else if (m_measure == 23)
            {
                audio_percs_soft_B.PlayScheduled(m_time);
                // A new flute index here means measures 27 and 35 play a new draw, unless the same
                // index comes up again.
                m_melody_soft_high_flute = Random.Range(0, AudioArray_mel_soft_highflute.Length);
                m_audioSource_Mel_Highflute1A.clip = AudioArray_mel_soft_highflute[m_melody_soft_high_flute] as AudioClip;
                m_audioSource_Mel_Highflute1B.clip = AudioArray_mel_soft_highflute[m_melody_soft_high_flute] as AudioClip;
            }
            else if (m_measure == 26)
            {
                if (Battle_start_transition)
                {
                    {
                        m_playingPeaceComposition = false;
                        m_measure = 0;
                    }
                }
            }
            else if (m_measure == 27)
            {
                audio_percs_soft_A.PlayScheduled(m_time);
                m_audioSource_Mel_Highflute1A.PlayScheduled(m_time);
            }
            else if (m_measure == 30 && Battle_start_transition)
            {
                {
                    m_playingPeaceComposition = false;
                    m_measure = 0;
                }
            }
            else if (m_measure == 31)
            {
                audio_percs_soft_B.PlayScheduled(m_time);
            }
            else if (m_measure == 34)
            {
                if (Battle_start_transition)
                {
                    {
                        m_playingPeaceComposition = false;
                        m_measure = 0;
                    }
                }
            }
            else if (m_measure == 35)
            {
                audio_percs_soft_A.PlayScheduled(m_time);
                m_audioSource_Mel_Highflute1B.PlayScheduled(m_time);
            }
            else if (m_measure == 39)
            {
                audio_percs_soft_B.PlayScheduled(m_time);
            }
            else if (m_measure == 42)
            {
                if (Battle_start_transition)
                {
                    {
                        m_playingPeaceComposition = false;
                        m_measure = 0;
                    }
                }
                else
                {
                    audio_percs_tambourine_soft_A.PlayScheduled(m_time);
                }
            }
            else if (m_measure == 43)
            {
                audio_percs_soft_A.PlayScheduled(m_time);
                // The shofar clip comes from the acc index drawn at measure 1 or at start.
                m_audioSource_acc_shofar_A.clip = m_audioClipsAcc[acc] as AudioClip;
                m_audioSource_acc_shofar_B.clip = m_audioClipsAcc[acc] as AudioClip;
                m_audioSource_acc_shofar_A.PlayScheduled(m_time);
            }
            else if (m_measure == 46)
            {
                audio_percs_tambourine_soft_B.PlayScheduled(m_time);
            }
            else if (m_measure == 47)
            {
                audio_percs_soft_B.PlayScheduled(m_time);
            }
            else if (m_measure == 50)
            {
                if (Battle_start_transition)
                {
                    {
                        m_playingPeaceComposition = false;
                        m_measure = 0;
                    }
                }
            }
            else if (m_measure == 51)
            {
                // Wraps the loop; Update turns the 0 into 1, so the next boundary reshuffles.
                m_measure = 0;
            }
            

        }
        private void PlayBattleComposition()
        {
            // The battle loop lasts 99 measures, about 99 × 1.714 ≈ 169.7 s, and measures 94 to 98
            // schedule nothing. A battle entered from peace skips this reshuffle and begins at
            // measure 11, after the start transition.
            if (m_measure == 1)
            {
                SetRandom();
                RandomReset();
            }
            else if (m_measure == 2)
            {
                audio_percs_end.clip = AudioArray_trans_lion_end[percs_end] as AudioClip;
                audio_percs_start.clip = AudioArray_trans_lion_start[percs_start] as AudioClip;

                // The A sources share one melody index and the B sources another, so each high
                // recorder plays the clip at the same position as its recorder.
                m_audioSource_Mel_Highrecorder1A.clip = AudioArray_mel_loud_highrecorder_A[m_melody_loud_recorder_A] as AudioClip;
                m_audioSource_Mel_Highrecorder1B.clip = AudioArray_mel_loud_highrecorder_B[m_melody_loud_recorder_B] as AudioClip;
                
                m_audioSource_Mel_Recorder1A.clip = AudioArray_mel_loud_recorder_A[m_melody_loud_recorder_A] as AudioClip;
                m_audioSource_Mel_Recorder1B.clip = AudioArray_mel_loud_recorder_B[m_melody_loud_recorder_B] as AudioClip;

                m_audioSource_acc_shofar_A.clip = m_audioClipsAcc[acc] as AudioClip;
                m_audioSource_acc_shofar_B.clip = m_audioClipsAcc[acc] as AudioClip;

                // A pending peace request is set again by the DemermineAudioMood call that follows
                // in Update.
                Battle_end_transition = false;
                Battle_start_transition = false;

                m_audioSource_Mel_Highrecorder1A.PlayScheduled(m_time);
                m_audioSource_acc_shofar_A.PlayScheduled(m_time);

                audio_percs_end.clip = AudioArray_trans_lion_end[percs_end] as AudioClip;
                audio_percs_start.clip = AudioArray_trans_lion_start[percs_start] as AudioClip;
            }
            else if (!Battle_end_transition && m_measure == 8)
            {
                audio_percs_start.PlayScheduled(m_time);
            }
            else if (Battle_end_transition && m_measure == 9)
            {
                m_playingBattleComposition = false; m_measure = 0;
            }
            else if (m_measure == 10)
            {
                m_audioSource_Mel_Highrecorder1A.PlayScheduled(m_time);
                m_audioSource_percs_loud_A.PlayScheduled(m_time);
            }
            else if (m_measure == 14)
            {
                audio_percs_loud_B.PlayScheduled(m_time);

                audio_percs_end.clip = AudioArray_trans_lion_end[percs_end] as AudioClip;
                audio_percs_start.clip = AudioArray_trans_lion_start[percs_start] as AudioClip;
            }
            else if (Battle_end_transition && m_measure == 17)
            {
                audio_percs_end.PlayScheduled(m_time);
                m_playingBattleComposition = false; m_measure = 0;
            }
            else if (!Battle_end_transition && m_measure == 17)
            {
                audio_percs_tambourine_loud_A.PlayScheduled(m_time);
            }
            else if (m_measure == 18)
            {
                m_audioSource_percs_loud_A.PlayScheduled(m_time);
                m_audioSource_acc_shofar_A.PlayScheduled(m_time);
            }
            else if (m_measure == 21)
            {
                audio_percs_tambourine_loud_B.PlayScheduled(m_time);
            }
            else if (m_measure == 22)
            {
                audio_percs_loud_B.PlayScheduled(m_time);
            }
            else if (Battle_end_transition && m_measure == 25)
            {
                audio_percs_end.PlayScheduled(m_time);
                m_playingBattleComposition = false; m_measure = 0;
            }
            else if (!Battle_end_transition && m_measure == 25)
            {
                audio_percs_tambourine_loud_A.PlayScheduled(m_time);
            }
            else if (m_measure == 26)
            {
                m_audioSource_percs_loud_A.PlayScheduled(m_time);
                audio_trans_crash.PlayScheduled(m_time);
            }
            else if (m_measure == 29)
            {
                audio_percs_tambourine_loud_B.PlayScheduled(m_time);
            }
            else if (m_measure == 30)
            {
                audio_percs_loud_B.PlayScheduled(m_time);
                audio_trans_crash.PlayScheduled(m_time);
            }
            else if (Battle_end_transition && m_measure == 33)
            {
                audio_percs_end.PlayScheduled(m_time);
                m_playingBattleComposition = false; m_measure = 0;
            }
            else if (m_measure == 34)
            {
                m_audioSource_percs_loud_A.PlayScheduled(m_time);
                m_audioSource_Mel_Highrecorder1A.PlayScheduled(m_time);
            }
            else if (m_measure == 38)
            {
                audio_percs_loud_B.PlayScheduled(m_time);
            }
            else if (Battle_end_transition && m_measure == 41)
            {
                audio_percs_end.PlayScheduled(m_time);
                m_playingBattleComposition = false; m_measure = 0;
            }
            else if (m_measure == 42)
            {
                m_audioSource_percs_loud_A.PlayScheduled(m_time);
                m_audioSource_Mel_Highrecorder1B.PlayScheduled(m_time);
            }
            else if (m_measure == 46)
            {
                audio_percs_loud_B.PlayScheduled(m_time);
            }
            else if (Battle_end_transition && m_measure == 49)
            {
                audio_percs_end.PlayScheduled(m_time);
                m_playingBattleComposition = false; m_measure = 0;
            }
            else if (!Battle_end_transition && m_measure == 49)
            {
                audio_percs_tambourine_loud_A.PlayScheduled(m_time);
                m_audioSource_Mel_Recorder1A.PlayScheduled(m_time);
            }
            else if (m_measure == 50)
            {
                m_audioSource_percs_loud_A.PlayScheduled(m_time);
                m_audioSource_Mel_Highrecorder1A.PlayScheduled(m_time);

                audio_trans_crash.PlayScheduled(m_time);
            }
            else if (m_measure == 53)
            {
                audio_percs_tambourine_loud_B.PlayScheduled(m_time);
            }
            else if (m_measure == 54)
            {
                audio_percs_loud_B.PlayScheduled(m_time);
            }
            else if (Battle_end_transition && m_measure == 57)
            {
                audio_percs_end.PlayScheduled(m_time);
                m_playingBattleComposition = false; m_measure = 0;
            }
            else if (!Battle_end_transition && m_measure == 57)
            {
                audio_percs_tambourine_loud_A.PlayScheduled(m_time);
                m_audioSource_Mel_Recorder1B.PlayScheduled(m_time);
            }
            else if (m_measure == 58)
            {
                m_audioSource_percs_loud_A.PlayScheduled(m_time);
                m_audioSource_Mel_Highrecorder1B.PlayScheduled(m_time);
            }
            else if (m_measure == 61)
            {
                audio_percs_tambourine_loud_B.PlayScheduled(m_time);
            }
            else if (m_measure == 62)
            {
                audio_percs_loud_B.PlayScheduled(m_time);
            }
            else if (Battle_end_transition && m_measure == 65)
            {
                audio_percs_end.PlayScheduled(m_time);
                m_playingBattleComposition = false; m_measure = 0;
            }
            else if (!Battle_end_transition && m_measure == 65)
            {
                // Without an end pending, the end lion still plays here and at measure 89.
                audio_percs_tambourine_loud_A.PlayScheduled(m_time);
                audio_percs_end.PlayScheduled(m_time);
            }
            else if (m_measure == 66)
            {
                m_audioSource_acc_shofar_A.PlayScheduled(m_time);
            }
            else if (m_measure == 69)
            {
                audio_percs_tambourine_loud_B.PlayScheduled(m_time);
            }
            else if (!Battle_end_transition && m_measure == 72)
            {
                audio_percs_start.PlayScheduled(m_time);
                
            }
            else if (Battle_end_transition && m_measure == 73)
            {
                m_playingBattleComposition = false; m_measure = 0;
            }
            else if (!Battle_end_transition && m_measure == 73)
            {
                m_audioSource_Mel_Recorder1A.PlayScheduled(m_time);
            }
            else if (m_measure == 74)
            {
                m_audioSource_percs_loud_A.PlayScheduled(m_time);
                m_audioSource_acc_shofar_B.PlayScheduled(m_time);
                m_audioSource_Mel_Highrecorder1A.PlayScheduled(m_time);
            }
            else if (m_measure == 78)
            {
                audio_percs_loud_B.PlayScheduled(m_time);
                
            }
            else if (Battle_end_transition && m_measure == 81)
            {
                audio_percs_end.PlayScheduled(m_time);
                m_playingBattleComposition = false; m_measure = 0;
            }
            else if (!Battle_end_transition && m_measure == 81)
            {
                m_audioSource_Mel_Recorder1B.PlayScheduled(m_time);
            }
            else if (m_measure == 82)
            {
                m_audioSource_percs_loud_A.PlayScheduled(m_time);
            }
            else if (m_measure == 86)
            {
                // Recorder1A takes the B melody so that measure 89 plays it; measure 2 of the next
                // loop, or the start transition, gives it the A melody back.
                m_audioSource_Mel_Recorder1A.clip = AudioArray_mel_loud_recorder_B[m_melody_loud_recorder_B] as AudioClip;
                audio_percs_loud_B.PlayScheduled(m_time);
            }
            else if (Battle_end_transition && m_measure == 89)
            {
                audio_percs_end.PlayScheduled(m_time);
                m_playingBattleComposition = false; m_measure = 0;
            }
            else if (!Battle_end_transition && m_measure == 89)
            {
                m_audioSource_Mel_Recorder1A.PlayScheduled(m_time);
                audio_percs_tambourine_loud_A.PlayScheduled(m_time);
                audio_percs_end.PlayScheduled(m_time);
            }
            else if (m_measure == 90)
            {
                audio_trans_crash.PlayScheduled(m_time);
            }
            else if (m_measure == 93)
            {
                audio_percs_tambourine_loud_B.PlayScheduled(m_time);
            }
            else if(m_measure == 99)
            {
                // Draws fresh indices for the next loop; Update turns the 0 into 1, and measure 1
                // draws again.
                SetRandom();
                RandomReset();
                m_measure = 0;
            }
        }
        private void PlayEndBattleComposition()
        {
			// Update calls this only while the end transition is pending and the battle flag is
			// cleared. In the pass where the battle leaves, it sees measure 0 and does nothing. At
			// the next boundary it starts the peace composition with m_measure 0, so peace measure
			// 1 follows a boundary later.
			if (m_measure ==1)
            {
                RandomReset();
                Battle_end_transition = false;
                Battle_start_transition = false;
                m_playingPeaceComposition = true;
                m_measure = 0;
            }
        }
        private void PlayStartBattleComposition()
        {
            // Update calls this while a start transition is pending and the peace flag is cleared.
            // Measure 0 is the pass where peace leaves, so the start lion sounds at that boundary,
            // and two boundaries later measure 2 starts the battle.
            if(m_measure == 0)
            {
                RandomReset();
                audio_percs_start.PlayScheduled(m_time);
			}
            if (m_measure == 2)
            {
                Battle_end_transition = false;
                Battle_start_transition = false;
                m_playingBattleComposition = true;
                m_audioSource_Mel_Highrecorder1A.clip = AudioArray_mel_loud_highrecorder_A[m_melody_loud_recorder_A] as AudioClip;
                m_audioSource_Mel_Highrecorder1B.clip = AudioArray_mel_loud_highrecorder_B[m_melody_loud_recorder_B] as AudioClip;

                m_audioSource_Mel_Recorder1A.clip = AudioArray_mel_loud_recorder_A[m_melody_loud_recorder_A] as AudioClip;
                m_audioSource_Mel_Recorder1B.clip = AudioArray_mel_loud_recorder_B[m_melody_loud_recorder_B] as AudioClip;

                m_audioSource_acc_shofar_A.clip = m_audioClipsAcc[acc] as AudioClip;
                m_audioSource_acc_shofar_B.clip = m_audioClipsAcc[acc] as AudioClip;

                // Setting 10 and playing what battle measure 10 plays lets Update's increment
                // continue the battle at 11. For example, if peace leaves at 18 on boundary t, the
                // lion sounds at t, the battle enters at t+2 and plays its measure 11 at t+3. No
                // SetRandom call runs on this path, so the last drawn indices are used.
                m_measure = 10;

                m_audioSource_Mel_Highrecorder1A.PlayScheduled(m_time);
                m_audioSource_percs_loud_A.PlayScheduled(m_time);
            }
        }
        #endregion PRIVATE METHODS
    }
}
