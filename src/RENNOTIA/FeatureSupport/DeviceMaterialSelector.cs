/*
 * Picks a material for the running device by reading the device type that FeatureSupport detected
 * and returning the material of the first configured choice whose device matches it.
 */
using UnityEngine;

namespace RENNOTIA.FeatureSupport
{
    public class DeviceMaterialSelector : MonoBehaviour
    {
        #region Fields

        [System.Serializable]
        public class MaterialChoice
        {
            public EDeviceType device;
            public Material material;
        }

        [SerializeField] private MaterialChoice[] m_choices;

        #endregion

        #region Public Methods

        public Material GetMaterial()
        {
            // Returns null if no FeatureSupport instance exists yet or if no choice lists the
            // current device type, so callers must handle null.
            if (!FeatureSupport.IsInitialised())
            {
                return null;
            }
            
            EDeviceType currentDeviceType = FeatureSupport.CurrentDeviceType;
            for (int i=0; i<m_choices.Length; ++i)
            {
                if (m_choices[i].device == currentDeviceType)
                {
                    return m_choices[i].material;
                }
            }

            return null;
        }

        #endregion
    }
}
