/*
 * Builds a one-clip MasterAudio sound group, then plays it through PlaySound components. It checks
 * when the sound plays, where its source sits and that StopAllSounds silences it, probing at exact
 * times with Host.Run and Host.Step.
 */
using DarkTonic.MasterAudio;
using RENNOTIA.Audio;
using UnityEngine;
using Xunit;

/// <summary>PlaySound with delay, spawn modes and repeat; StopAllSounds.</summary>
public class SoundTests : EngineTest
{
    private static void Groups()
    {
        // The single clip lasts 1 second, and the play and gap windows in the tests below are
        // timed on that length.
        var group = new SoundGroupDefinition { name = "horn", clips = new[] { Clip( "horn", 1f ) } };
        New<DynamicSoundGroupCreator>( "Sounds", "m_soundGroups", new System.Collections.Generic.List<SoundGroupDefinition> { group } ).CreateItems( false );
    }

    [Fact]
    public void DelayedRepeatingSoundPlaysAgainUntilStopped()
    {
        Groups();
        var parent = new GameObject( "Battle" );
        var child = new GameObject( "Horn" );
        child.transform.SetParent( parent.transform );
        Add<PlaySound>( child, "m_audioName", "horn", "m_startDelay", 0.5f, "m_playOnAwake", true,
            "m_repeat", true, "m_repeatDelay", 0.5f, "m_spawnMode", MasterAudio.SoundSpawnLocationMode.MasterAudioLocation );
        // StopAllSounds goes on the parent of the PlaySound object.
        var stopper = Add<StopAllSounds>( parent );

        Host.Run( 0.3f );
        Assert.False( MasterAudio.IsSoundGroupPlaying( "horn" ) );
        Host.Run( 0.5f );
        Assert.True( MasterAudio.IsSoundGroupPlaying( "horn" ) );
        // Each repeat, the first too, waits the repeat delay after the previous play ends.
        Host.Run( 1.0f );
        Assert.False( MasterAudio.IsSoundGroupPlaying( "horn" ) );
        Host.Run( 0.5f );
        Assert.True( MasterAudio.IsSoundGroupPlaying( "horn" ) );
        Host.Run( 0.9f );
        Assert.False( MasterAudio.IsSoundGroupPlaying( "horn" ) );
        Host.Run( 0.5f );
        Assert.True( MasterAudio.IsSoundGroupPlaying( "horn" ) );

        stopper.Stop();
        Assert.False( MasterAudio.IsSoundGroupPlaying( "horn" ) );
        // Three more seconds of silence show that the stop also cancels any later repeat.
        Host.Run( 3f );
        Assert.False( MasterAudio.IsSoundGroupPlaying( "horn" ) );
    }

    [Fact]
    public void AttachedSoundFollowsItsCallerAndPlacedOneStays()
    {
        Groups();
        var follower = new GameObject( "Follower" );
        var placed = new GameObject( "Placed" );
        Add<PlaySound>( follower, "m_audioName", "horn", "m_playOnAwake", true, "m_spawnMode", MasterAudio.SoundSpawnLocationMode.AttachToCaller );
        Add<PlaySound>( placed, "m_audioName", "horn", "m_playOnAwake", true, "m_spawnMode", MasterAudio.SoundSpawnLocationMode.CallerLocation );
        // One step lets both sounds start at the origin before the objects move.
        Host.Step();

        follower.transform.position = new Vector3( 5f, 0f, 0f );
        placed.transform.position = new Vector3( -5f, 0f, 0f );
        Host.Step();

        var positions = new System.Collections.Generic.List<float>();
        foreach( AudioSource source in Object.FindObjectsOfType<AudioSource>() )
            if( source.isPlaying )
                positions.Add( source.transform.position.x );
        positions.Sort();
        // The attached source moves with its caller to x 5, while the placed one stays at x 0,
        // where its caller was when it played.
        Assert.Equal( new[] { 0f, 5f }, positions );
    }
}
