/*
 * Gives a renderer one of two materials based on the detected device. If the current device type
 * shares a flag with m_devices, the renderer gets m_material1; otherwise it gets m_material2. The
 * choice is made again each time the component is enabled, and other code can trigger it by
 * calling Refresh.
 */
using UnityEngine;

namespace RENNOTIA.FeatureSupport
{
    public class MaterialSwapper : MonoBehaviour
    {
        #region Fields

        [SerializeField] private Renderer m_meshRenderer;
        [SerializeField, EnumFlag] private EDeviceType m_devices;
        [SerializeField] private Material m_material1;
        [SerializeField] private Material m_material2;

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
            if (m_meshRenderer == null || !FeatureSupport.IsInitialised())
            {
                return;
            }

            EDeviceType currentDeviceType = FeatureSupport.CurrentDeviceType;
            if ((m_devices & currentDeviceType) != 0)
            {
                m_meshRenderer.material = m_material1;
            }
            else
            {
                m_meshRenderer.material = m_material2;
            }
        }

        #endregion
    }
}
