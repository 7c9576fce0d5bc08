/*
 * Acts as a singleton that persists across scenes. On Awake it classifies the running device
 * against the configured profiles and applies that profile's texture limit, blend weights and
 * shadow settings. Other components query it statically: IsInitialised guards against use before
 * an instance exists, CurrentDeviceType and DeviceProfile expose the chosen profile, and
 * IsFeatureSupported searches that profile's feature list.
 */
using UnityEngine;

namespace RENNOTIA.FeatureSupport
{
    public class FeatureSupport : MonoBehaviour
    {
        #region Fields

        [SerializeField] private DeviceProfile[] m_deviceProfiles;

        private DeviceProfile m_currentDeviceProfile;
        private static FeatureSupport s_instance = null;

        #endregion

        #region MonoBehaviour

        private void Awake()
        {
            // Only the first instance is registered and kept across scene loads. A later instance
            // still detects the device and reapplies quality settings, but the static queries keep
            // reading the first instance's profile.
            if (s_instance == null)
            {
                s_instance = this;
                DontDestroyOnLoad(this);
            }

            m_currentDeviceProfile = DetectDevice();
            SetQualitySettings(m_currentDeviceProfile);
        }

        #endregion

        #region Public Methods

        public static bool IsFeatureSupported(EFeatureType featureType)
        {
            if (s_instance != null)
            {
                EFeatureType[] supportedFeatures = s_instance.m_currentDeviceProfile.SupportedFeatures;
                for(int i=0; i<supportedFeatures.Length; ++i)
                {
                    if (supportedFeatures[i] == featureType)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool IsInitialised()
        {
            return s_instance != null;
        }

        #endregion

        #region Private Methods

        private DeviceProfile DetectDevice()
        {
            string deviceModel = SystemInfo.deviceModel;
            int RAMSize = SystemInfo.systemMemorySize;
            int processorsCount = SystemInfo.processorCount;
            RENNOTIA.Debugging.Debug.Log("[RENNOTIA.FeatureSupport] Device Model = " + SystemInfo.deviceModel);
            RENNOTIA.Debugging.Debug.Log("[RENNOTIA.FeatureSupport] Device total RAM = " + RAMSize);
            RENNOTIA.Debugging.Debug.Log("[RENNOTIA.FeatureSupport] Device processorsCount = " + processorsCount);

            DeviceProfile selectedProfile = null; 
            // A profile whose model list contains the device wins at once and ends the loop.
            // Otherwise each profile that meets both the RAM and core minimums is a candidate, and
            // the one with the lowest EDeviceType value is kept. For example, with 3072 MB and 4
            // cores, profiles needing 2048/4 and 1024/2 both qualify, and the one with the lower
            // type wins. A model match later in the array still overrides an earlier hardware
            // match.
            for (int i=0; i<m_deviceProfiles.Length; ++i)
            {
                if (m_deviceProfiles[i].HasDevice(deviceModel))
                {
                    selectedProfile = m_deviceProfiles[i];
                    break;
                }
                else
                {
                    if (RAMSize >= m_deviceProfiles[i].MinRAM && processorsCount >= m_deviceProfiles[i].MinProcessorsCount)
                    {
                        if (selectedProfile == null || m_deviceProfiles[i].DeviceType < selectedProfile.DeviceType)
                        {
                            selectedProfile = m_deviceProfiles[i];
                        }
                    }
                }
            }
            RENNOTIA.Debugging.Debug.Log(string.Format("[RENNOTIA.FeatureSupport] Device is = {0}", selectedProfile.DeviceType));
            
            return selectedProfile;
        }

        private void SetQualitySettings(DeviceProfile deviceProfile)
        {
            QualitySettings.masterTextureLimit = deviceProfile.MasterTextureLimit;
            QualitySettings.blendWeights = deviceProfile.BlendWeights;
            QualitySettings.shadows = deviceProfile.ShadowQuality;
        }

        #endregion

        #region Properties

        /// <summary>
        /// These accessors read s_instance directly, so callers should check IsInitialised first,
        /// as the other components do.
        /// </summary>
        public static DeviceProfile DeviceProfile
        {
            get { return s_instance.m_currentDeviceProfile; }
        }

        public static EDeviceType CurrentDeviceType
        {
            get { return s_instance.m_currentDeviceProfile.DeviceType; }
        }

        #endregion
    }
}
