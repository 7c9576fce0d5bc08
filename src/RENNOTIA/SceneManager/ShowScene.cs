/*
 * Asks Manager to show the named scene only when Manager reports it as not already shown.
 */
using UnityEngine;

namespace RENNOTIA.SceneManager
{
    public class ShowScene : MonoBehaviour 
    {
        [SerializeField] private string m_sceneName;

        public void Show()
        {
            if( !Manager.IsSceneShown( m_sceneName ) )
                Manager.ShowScene( m_sceneName );
        }
    }
}
