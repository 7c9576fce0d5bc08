namespace RENNOTIA.FeatureSupport
{
    /// <summary>
    /// Optional features a DeviceProfile can list as supported (FeatureSupport.IsFeatureSupported).
    /// The game names none yet.
    /// </summary>
    public enum EFeatureType
    {
    }
}
