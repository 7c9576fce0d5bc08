/*
 * Inspector-callable trigger that asks Manager to close the loading scene and invokes the
 * serialized event from the completion callback.
 */
using UnityEngine;
using UnityEngine.Events;

namespace RENNOTIA.SceneManager
{
    public class CloseLoadingScene : MonoBehaviour 
    {
        [SerializeField] private UnityEvent m_onClosed;

        public void Close()
        {
            Manager.CloseLoadingScene(()=> 
            {
                if( m_onClosed != null )
                    m_onClosed.Invoke();
            } );
        }
    }
}
