using UnityEngine;

namespace RENNOTIA.Debugging
{
    public class DebugObjectEnabler : MonoBehaviour
    {
        [SerializeField] private GameObject[] m_objects;
        
        private void Awake()
        {
            // Destroys this GameObject when m_objects has any entry. An empty array keeps it.
            for (int i = 0; i < this.m_objects.Length; i++)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
