/*
 * Closes the named scene through Manager, but only when Manager reports it as currently shown.
 */
using UnityEngine;

namespace RENNOTIA.SceneManager
{
    public class CloseScene : MonoBehaviour 
    {
        [SerializeField] private string m_sceneName;

        public void Close()
        {
            if( Manager.IsSceneShown( m_sceneName ) )
                Manager.CloseScene( m_sceneName );
        }
    }
}
