/*
 * Inspector-callable trigger that passes a serialized scene name and completion event to Manager
 * to load that scene.
 */
using UnityEngine;
using UnityEngine.Events;

namespace RENNOTIA.SceneManager
{
    public class LoadScene : MonoBehaviour 
    {
        [SerializeField] private string m_sceneName;
        [SerializeField] private UnityEvent m_onLoaded;

        public void Load()
        {
            Manager.LoadScene( m_sceneName, m_onLoaded );
        }
    }
}
