namespace RENNOTIA.FeatureSupport
{
    /// <summary>
    /// Device classes as bit flags, so an inspector mask (EnumFlag) can name several. A lower value
    /// is a higher class: FeatureSupport keeps the lowest value, so the highest class whose minimum
    /// specs a device meets.
    /// </summary>
    [System.Flags]
    public enum EDeviceType
    {
        HighEnd = 1 << 0,
        LowEnd = 1 << 1
    }
}
