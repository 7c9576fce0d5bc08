/*
 * Collects once in Awake every PlaySound on this object and its children, inactive ones included,
 * so Stop can stop each one.
 */
using UnityEngine;

namespace RENNOTIA.Audio
{
    public class StopAllSounds : MonoBehaviour
    {
        private PlaySound[] m_sounds;

        private void Awake()
        {
            m_sounds = GetComponentsInChildren<PlaySound>(true);
        }
        
        /// <summary>
        /// Stop all the sounds.
        /// </summary>
        public void Stop()
        {
            for (int i = 0; i < m_sounds.Length; i++)
            {
                m_sounds[i].Stop();
            }
        }
    }
}
