/*
 * Checks engine-side debug and effect helpers one by one. Each test builds its own objects and
 * advances time with Host.Step or Host.Run. Crash-report output is read back from the static
 * Crashlytics.s_log and s_keyValues.
 */
using System.Collections.Generic;
using Fabric.Crashlytics;
using RENNOTIA.Debugging;
using RENNOTIA.Native;
using UnityEngine;
using Xunit;

/// <summary>Debug tools and effects clean-up (engine side): debug logging and crash keys, storage paths,
/// DebugObjectEnabler, CFX_AutoDestructShuriken; and GameplayCamera's change events.</summary>
public class ToolsTests : EngineTest
{
    [Fact]
    public void ReleaseBuildLogsNothingButCrashReportsGetTheirKeys()
    {
        var logged = new List<string>();
        Application.LogCallback listener = ( text, stack, type ) => logged.Add( text );
        // The listener is removed again before the asserts, so only the three calls in between are
        // captured.
        Application.logMessageReceived += listener;
        RENNOTIA.Debugging.Debug.Log( "hidden" );
        RENNOTIA.Debugging.Debug.LogCrashlytics( "level started" );
        RENNOTIA.Debugging.Debug.SetCrashlyticsKeyValue( "day", "3" );
        Application.logMessageReceived -= listener;

        // Debug.Log reaches no Unity log message, while the crash log line and the key value are
        // still recorded in Crashlytics.
        Assert.Empty( logged );
        Assert.Contains( "level started", Crashlytics.s_log );
        Assert.Equal( "3", Crashlytics.s_keyValues["day"] );
        Assert.Equal( string.Empty, Storage.GetInternalStoragePath() );
        Assert.Equal( string.Empty, Storage.GetExternalStoragePath() );
    }

    [Fact]
    public void DebugObjectEnablerRemovesTheObjectsItListsOutsideADebugBuild()
    {
        var panel = new GameObject( "Panel" );
        var enabler = New<DebugObjectEnabler>( "Cheats", "m_objects", new[] { panel } ).gameObject;
        // One step is enough for the listed panel to be destroyed, while the enabler's own object
        // is kept.
        Host.Step();

        Assert.True( panel == null );
        Assert.True( enabler != null );
    }

    [Fact]
    public void FinishedParticleEffectIsDestroyedOrOnlyDeactivated()
    {
        var destroyed = New<CFX_AutoDestructShuriken>( "Hit" ).gameObject;
        var reused = New<CFX_AutoDestructShuriken>( "Pooled", "OnlyDeactivate", true ).gameObject;

        // Both effects are still present at 4.5 seconds. By 5.7 seconds, the plain one is
        // destroyed and the OnlyDeactivate one is only deactivated.
        Host.Run( 4.5f );
        Assert.True( destroyed != null && reused.activeSelf );
        Host.Run( 1.2f );
        Assert.True( destroyed == null );
        Assert.False( reused.activeSelf );

        // The pooled object is switched back on and checked again, so deactivation repeats on each
        // activation.
        reused.SetActive( true );
        Host.Run( 5.6f );
        Assert.False( reused.activeSelf );
    }

    [Fact]
    public void GameplayCameraTellsListenersOnlyWhenItMoves()
    {
        var camera = New<GameplayCamera>( "Camera" );
        camera.transform.position = new Vector3( 0f, 1f, -1f );
        int changes = 0;
        GameplayCamera.OnCameraChanged listener = () => changes++;
        camera.AddListener( listener );

        Host.Step();
        // The first step reports the starting pose as a change, while a second step with no
        // movement adds nothing.
        Host.Step();
        Assert.Equal( 1, changes );
        camera.transform.position = new Vector3( 0f, 5f, -3f );
        Host.Step();
        Assert.Equal( 2, changes );
        camera.transform.rotation = Quaternion.Euler( 30f, 0f, 0f );
        // The rotation change comes after the listener is removed, so the count stays at 2.
        camera.RemoveListener( listener );
        Host.Step();
        Assert.Equal( 2, changes );
    }
}
