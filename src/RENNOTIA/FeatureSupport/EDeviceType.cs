namespace RENNOTIA.FeatureSupport
{
    /// <summary>
    /// Device classes as bit flags, so an inspector mask (EnumFlag) can name several. A lower value
    /// is a lower class: FeatureSupport keeps the lowest class whose minimum specs a device meets.
    /// </summary>
    [System.Flags]
    public enum EDeviceType
    {
        LowEnd = 1 << 0,
        HighEnd = 1 << 1
    }
}
