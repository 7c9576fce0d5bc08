using UnityEngine;

namespace RENNOTIA.FeatureSupport
{
    /// <summary>
    /// Marks an enum field to be edited in the inspector as a mask of flags rather than a single
    /// value.
    /// </summary>
    public class EnumFlagAttribute : PropertyAttribute
    {
    }
}
