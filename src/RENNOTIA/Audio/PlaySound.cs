/*
 * Plays a named MasterAudio sound from a coroutine, after an optional start delay, and can replay
 * it in a loop with a pause between plays. OnEnable builds the cached repeat wait and, if set,
 * starts playback, while OnDisable can stop it. The spawn mode picks whether the sound plays at
 * this transform's position, follows the transform, or plays without one. Stop ends this
 * component's coroutines and every playing instance of the sound name; StopRepeating only ends the
 * coroutines.
 */
using DarkTonic.MasterAudio;
using System.Collections;
using UnityEngine;

namespace RENNOTIA.Audio
{
    public class PlaySound : MonoBehaviour
    {
        [SerializeField] private string m_audioName;
        [SerializeField] private float m_startDelay;
        [SerializeField] private bool m_playOnAwake;
        [SerializeField] private bool m_stopOnDisable;

        [Header("Repeat")]
        [SerializeField] private bool m_repeat;
        [SerializeField] private float m_repeatDelay;
        /// <summary>
        /// Built in OnEnable only when repeating with a positive delay, and reused for every pause
        /// between repeats.
        /// </summary>
        private WaitForSeconds m_repeatDelayWait;
        
        [SerializeField] private MasterAudio.SoundSpawnLocationMode m_spawnMode = MasterAudio.SoundSpawnLocationMode.AttachToCaller;

        private Transform m_cachedTransform;
        
        private void Awake()
        {
            this.m_cachedTransform = this.transform;
        }

        private void OnEnable()
        {
            // Runs on each enable, so the wait picks up the repeat delay as it is at that moment.
            if (this.m_repeat && this.m_repeatDelay > 0)
            {
                this.m_repeatDelayWait = new WaitForSeconds(this.m_repeatDelay);
            }
            
            // Despite the name, playback starts on every enable, not only the first.
            if (this.m_playOnAwake)
            {
                this.Play();
            }
        }

        private void OnDisable()
        {
            if (this.m_stopOnDisable)
            {
                this.Stop();
            }
        }
        
        /// <summary>
        /// Stop the repeating.
        /// </summary>
        public void StopRepeating()
        {
            // Ends pending waits and repeats of every coroutine on this component; sounds already
            // playing are left to finish.
            this.StopAllCoroutines();
        }

        /// <summary>
        /// Play the sound.
        /// </summary>
        public void Play()
        {
            // Each call starts its own coroutine, so calls made while one is running play
            // overlapping instances.
            this.StartCoroutine(this.PlayAudioCororutine());
        }

        /// <summary>
        /// Stop the sound.
        /// </summary>
        public void Stop()
        {
            this.StopAllCoroutines();
            // Stops all instances of this sound name in MasterAudio, including ones not started by
            // this component.
            MasterAudio.StopAllOfSound(this.m_audioName);
        }

        private IEnumerator PlayAudioCororutine()
        {
            // Only this first play passes the start delay.
            switch (this.m_spawnMode)
            {
                case MasterAudio.SoundSpawnLocationMode.CallerLocation:
                    yield return MasterAudio.PlaySound3DAtTransformAndWaitUntilFinished(
                        this.m_audioName, this.m_cachedTransform, 1f, null, this.m_startDelay);
                    break;
                
                case MasterAudio.SoundSpawnLocationMode.AttachToCaller:
                    yield return MasterAudio.PlaySound3DFollowTransformAndWaitUntilFinished(
                        this.m_audioName, this.m_cachedTransform, 1f, null, this.m_startDelay);
                    break;
                
                default:
                    yield return MasterAudio.PlaySoundAndWaitUntilFinished(
                        this.m_audioName, 1f, null, this.m_startDelay);
                    break;
            }
            
            if(this.m_repeat)
            {
                // Each pass begins after the previous play has finished, then waits the repeat
                // delay; with a delay of 2, the sound ends, 2 seconds pass, and it plays again
                // until m_repeat is cleared or the coroutine is stopped.
                while (this.m_repeat)
                {
                    if (this.m_repeatDelay > 0)
                    {
                        yield return m_repeatDelayWait;
                    }

                    switch (this.m_spawnMode)
                    {
                        case MasterAudio.SoundSpawnLocationMode.CallerLocation:
                            yield return MasterAudio.PlaySound3DAtTransformAndWaitUntilFinished(
                                this.m_audioName, this.m_cachedTransform, 1f, null);
                            break;
                        
                        case MasterAudio.SoundSpawnLocationMode.AttachToCaller:
                            yield return MasterAudio.PlaySound3DFollowTransformAndWaitUntilFinished(
                                this.m_audioName, this.m_cachedTransform);
                            break;
                        
                        default:
                            yield return MasterAudio.PlaySoundAndWaitUntilFinished(this.m_audioName);
                            break;
                    }
                }
            }
        }
    }
}
