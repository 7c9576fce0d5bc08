/*
 * Inspector-callable trigger that passes a serialized scene name and completion event to Manager
 * to unload that scene.
 */
using UnityEngine;
using UnityEngine.Events;

namespace RENNOTIA.SceneManager
{
    public class UnloadScene : MonoBehaviour 
    {
        [SerializeField] private string m_sceneName;
        [SerializeField] private UnityEvent m_onUnloaded;

        public void Unload()
        {
            Manager.UnloadScene( m_sceneName, m_onUnloaded );
        }
    }
}
