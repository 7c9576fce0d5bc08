/*
 * Shows or hides a set of GameObjects based on the detected device. All of them are activated when
 * the current device type shares a flag with m_enabledFor and deactivated otherwise, and the check
 * runs again on every OnEnable.
 */
using UnityEngine;

namespace RENNOTIA.FeatureSupport
{
    public class ObjectEnabler : MonoBehaviour
    {
        #region Fields

        [SerializeField, EnumFlag] private EDeviceType m_enabledFor;
        [SerializeField] GameObject[] m_objects;

        #endregion

        #region MonoBehaviour

        private void OnEnable()
        {
            Refresh();
        }

        #endregion

        #region Public Methods

        public void Refresh()
        {
            // Does nothing if the list is empty or no FeatureSupport instance exists yet, so the
            // objects keep whatever active state they already had.
            if (m_objects == null || m_objects.Length <= 0 || !FeatureSupport.IsInitialised())
            {
                return;
            }

            EDeviceType currentDeviceType = FeatureSupport.CurrentDeviceType;
            if ((m_enabledFor & currentDeviceType) != 0)
            {
                for (int i=0; i<m_objects.Length; ++i)
                {
                    m_objects[i].SetActive(true);
                }
            }
            else
            {
                for (int i = 0; i < m_objects.Length; ++i)
                {
                    m_objects[i].SetActive(false);
                }
            }
        }

        #endregion
    }
}
