using RENNOTIA.FeatureSupport;
using UnityEngine;
using Xunit;

/// <summary>The device's profile chosen, quality settings applied, materials and objects switched.</summary>
public class DeviceProfileTests : EngineTest
{
    /// <summary>
    /// Builds a profile by writing its private inspector fields; the supported features are an
    /// empty array, so none are listed.
    /// </summary>
    private static DeviceProfile Profile( EDeviceType type, string[] devices, int minRAM, int minCPU, ShadowQuality shadows, int textureLimit )
    {
        var profile = new DeviceProfile();
        Host.SetField( profile, "m_deviceType", type );
        Host.SetField( profile, "m_devices", devices );
        Host.SetField( profile, "m_minRAM", minRAM );
        Host.SetField( profile, "m_minPocessorsCount", minCPU );
        Host.SetField( profile, "m_shadowQuality", shadows );
        Host.SetField( profile, "m_masterTextureLimit", textureLimit );
        Host.SetField( profile, "m_supportedFeatures", new EFeatureType[0] );
        return profile;
    }

    private static void StartFeatureSupport()
    {
        // The low-end profile asks for 512 RAM and 1 processor, the high-end one for 4096 and 8.
        New<FeatureSupport>( "FeatureSupport", "m_deviceProfiles", new[]
        {
            Profile( EDeviceType.LowEnd, new[] { "Galaxy J1 Ace" }, 512, 1, ShadowQuality.Disable, 1 ),
            Profile( EDeviceType.HighEnd, new[] { "Pixel 9 Pro" }, 4096, 8, ShadowQuality.All, 0 ),
        } );
    }

    [Fact]
    public void ListedModelPicksItsProfileAndSwitchesObjectsAndMaterials()
    {
        // Specs of 1024 and 2 meet only the low-end minimums of 512 and 1, so the HighEnd asserted
        // below can come only from the model name and the listed "Pixel 9 Pro" entry.
        SystemInfo.SetDevice( "Pixel 9", 1024, 2 );
        StartFeatureSupport();

        Assert.Equal( EDeviceType.HighEnd, FeatureSupport.CurrentDeviceType );
        Assert.Equal( ShadowQuality.All, QualitySettings.shadows );
        Assert.Equal( 0, QualitySettings.masterTextureLimit );

        var detail = new GameObject( "Detail" );
        var cheap = new GameObject( "Cheap" );
        // The high-end enabler keeps Detail active, and the low-end one turns Cheap off.
        New<ObjectEnabler>( "HighOnly", "m_enabledFor", EDeviceType.HighEnd, "m_objects", new[] { detail } );
        New<ObjectEnabler>( "LowOnly", "m_enabledFor", EDeviceType.LowEnd, "m_objects", new[] { cheap } );
        Assert.True( detail.activeSelf );
        Assert.False( cheap.activeSelf );

        var rich = new Material( (Shader)null ) { name = "rich" };
        var plain = new Material( (Shader)null ) { name = "plain" };
        var renderer = new GameObject( "Mesh" ).AddComponent<MeshRenderer>();
        New<MaterialSwapper>( "Swapper", "m_meshRenderer", renderer, "m_devices", EDeviceType.HighEnd, "m_material1", rich, "m_material2", plain );
        // The name is compared with " (Instance)" removed, so the check holds whether the renderer
        // got the material or a copy of it.
        Assert.Equal( "rich", renderer.sharedMaterial.name.Replace( " (Instance)", "" ) );

        var choice = new DeviceMaterialSelector.MaterialChoice { device = EDeviceType.HighEnd, material = rich };
        var selector = New<DeviceMaterialSelector>( "Selector", "m_choices", new[] { choice } );
        Assert.Same( rich, selector.GetMaterial() );
    }

    [Fact]
    public void UnlistedModelGetsTheHighestClassItsSpecsMeet()
    {
        // 8192 and 8 meet the high-end minimums of 4096 and 8, so an unlisted model still gets
        // HighEnd.
        SystemInfo.SetDevice( "Unknown Phone", 8192, 8 );
        StartFeatureSupport();
        Assert.Equal( EDeviceType.HighEnd, FeatureSupport.CurrentDeviceType );

        // After the reset, 2048 and 4 reach only the low-end minimums, so LowEnd's shadows and
        // texture limit are applied.
        Host.Reset();
        SystemInfo.SetDevice( "Unknown Phone", 2048, 4 );
        StartFeatureSupport();
        Assert.Equal( EDeviceType.LowEnd, FeatureSupport.CurrentDeviceType );
        Assert.Equal( ShadowQuality.Disable, QualitySettings.shadows );
        Assert.Equal( 1, QualitySettings.masterTextureLimit );
    }

    [Fact]
    public void WithoutFeatureSupportNothingIsSwitched()
    {
        // With no FeatureSupport, the enabler leaves Detail active although it lists only LowEnd,
        // and the selector returns null instead of its LowEnd material.
        var detail = new GameObject( "Detail" );
        New<ObjectEnabler>( "LowOnly", "m_enabledFor", EDeviceType.LowEnd, "m_objects", new[] { detail } );
        var choice = new DeviceMaterialSelector.MaterialChoice { device = EDeviceType.LowEnd, material = new Material( (Shader)null ) };
        var selector = New<DeviceMaterialSelector>( "Selector", "m_choices", new[] { choice } );

        Assert.False( FeatureSupport.IsInitialised() );
        Assert.True( detail.activeSelf );
        Assert.Null( selector.GetMaterial() );
    }
}
