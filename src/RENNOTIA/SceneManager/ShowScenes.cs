/*
 * Asks Manager to show every listed scene in order, without checking whether each is already
 * shown.
 */
using UnityEngine;

namespace RENNOTIA.SceneManager
{
    public class ShowScenes : MonoBehaviour 
    {
        [SerializeField] private string[] m_sceneNames;

        public void Show()
        {
            for( int i = 0; i < m_sceneNames.Length; i++ )
            {
                Manager.ShowScene( m_sceneNames[i] );
            }
        }
    }
}
