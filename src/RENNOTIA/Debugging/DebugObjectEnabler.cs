using UnityEngine;

namespace RENNOTIA.Debugging
{
    public class DebugObjectEnabler : MonoBehaviour
    {
        [SerializeField] private GameObject[] m_objects;
        
        private void Awake()
        {
            // The listed objects are enabled in a debug build and removed from any other.
            for (int i = 0; i < this.m_objects.Length; i++)
            {
                if (Debug.IsDebugBuild())
                {
                    this.m_objects[i].SetActive(true);
                }
                else
                {
                    Destroy(this.m_objects[i]);
                }
            }
        }
    }
}
