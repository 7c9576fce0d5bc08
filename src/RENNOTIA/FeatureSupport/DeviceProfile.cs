/*
 * Holds the Inspector-edited data for one class of device: its device type, the model names that
 * match it directly, minimum RAM and processor counts, its supported features, and the quality
 * settings to apply. FeatureSupport reads these through read-only properties when it chooses and
 * applies a profile.
 */
using UnityEngine;

namespace RENNOTIA.FeatureSupport
{
    [System.Serializable]
    public class DeviceProfile
    {
        #region Fields

        [Header("Device Specifications")]
        [SerializeField] private EDeviceType m_deviceType = EDeviceType.HighEnd;
        [SerializeField] private string[] m_devices;
        /// <summary>
        /// This is compared with SystemInfo.systemMemorySize, which Unity reports in megabytes, so
        /// 2048 means about 2 GB.
        /// </summary>
        [SerializeField] private int m_minRAM = 2048;
        [SerializeField] private int m_minPocessorsCount = 4;

        [SerializeField] private int m_masterTextureLimit;
        [SerializeField] private EFeatureType[] m_supportedFeatures;
        [Header("Quality Settings")]
        [SerializeField] private BlendWeights m_blendWeights = BlendWeights.TwoBones;
        [SerializeField] private ShadowQuality m_shadowQuality = ShadowQuality.All;

        #endregion

        #region Public Methods

        /// <summary>
        /// Matches when any configured entry contains the given model as a substring, so an entry
        /// "Galaxy S9 Plus" matches the model "Galaxy S9". The loop returns on the first hit.
        /// </summary>
        public bool HasDevice(string deviceModel)
        {
            for(int i=0; i<m_devices.Length; ++i)
            {
                if (m_devices[i].Contains(deviceModel))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Properties

        public EDeviceType DeviceType
        {
            get { return m_deviceType; }
        }

        public int MinRAM
        {
            get { return m_minRAM; }
        }

        public int MinProcessorsCount
        {
            get { return m_minPocessorsCount; }
        }

        public EFeatureType[] SupportedFeatures
        {
            get { return m_supportedFeatures; }
        }

        public int MasterTextureLimit
        {
            get { return m_masterTextureLimit; }
        }

        public BlendWeights BlendWeights
        {
            get { return m_blendWeights; }
        }

        public ShadowQuality ShadowQuality
        {
            get { return m_shadowQuality; }
        }

        #endregion
    }
}
