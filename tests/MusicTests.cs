/*
 * Drives MedievalBattleMusic through the loading screen into a registered gameplay scene, then
 * steps frames and watches which AudioSources start and when, checking each cue against a 140 BPM,
 * 4/4 measure clock. StartMusic prepares the save, the settings and the scenes and returns a
 * composer that is already playing. Record samples every watched source's isPlaying on each step
 * and keeps only the starts. AssertMeasuresApart compares two of those starts against a whole
 * number of measures. The tests cover the peace and battle hand-over, pause, volume, stop and
 * restart, muting, and the menu's RandomGuitar, whose clip changes are detected from its source's
 * playback time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galtevel;
using RENNOTIA.SceneManager;
using UnityEngine;
using Xunit;
using static GameSetup;

/// <summary>The battle music's compositions on the measure clock, and the menu guitar.</summary>
public class MusicTests : EngineTest
{
    /// <summary>
    /// One measure in seconds: four beats at 140 beats per minute, 60/140*4 ≈ 1.714 s.
    /// </summary>
    private const float Measure = 60f / 140f * 4f;
    private const string Flute = "m_audioSource_Mel_Highflute1A", BattleMelody = "m_audioSource_Mel_Highrecorder1A",
        BattleDrums = "m_audioSource_percs_loud_A", StartLion = "audio_percs_start", EndLion = "audio_percs_end",
        SoftTambourineA = "audio_percs_tambourine_soft_A", SoftTambourineB = "audio_percs_tambourine_soft_B";

    /// <summary>
    /// Every source field the tests watch; each name is read from the composer through
    /// Host.GetField.
    /// </summary>
    private static readonly string[] s_sources =
    {
        Flute, "m_audioSource_Mel_Highflute1B", BattleMelody, "m_audioSource_Mel_Highrecorder1B", "m_audioSource_Mel_Recorder1A",
        "m_audioSource_Mel_Recorder1B", BattleDrums, "audio_percs_loud_B", "audio_percs_soft_A", "audio_percs_soft_B", StartLion,
        EndLion, "audio_percs_tambourine_loud_A", "audio_percs_tambourine_loud_B", SoftTambourineA, SoftTambourineB,
        "m_audioSource_acc_shofar_A", "m_audioSource_acc_shofar_B", "audio_trans_crash",
    };

    /// <summary>The game's data; the loading screen preloads the music's clips and loads the battle scene with the composer.</summary>
    private static MedievalBattleMusic StartMusic( bool muted = false )
    {
        NewSaveFolder();
        StartGame();
        // Set before the scenes load; the first test expects every source to start at this 0.8
        // volume.
        GameDataMain.Settings.MusicVolume = 0.8f;
        GameDataMain.Settings.IsMusicMuted = muted;
        Host.RegisterScene( "s_loading_screen", () => Add<LoadingScreen>( new GameObject( "LoadingScreen" ) ) );
        Host.RegisterScene( "s_gameplay", () => new GameObject( "Music" ).AddComponent<MedievalBattleMusic>() );
        // Each folder gets the same path prefix below, and the loading screen is asked to preload
        // all of them before it shows s_gameplay.
        string[] folders = { "melody/highflute_soft", "melody/recorder_loud_A", "melody/recorder_loud_B", "melody/highrecorder_loud_A",
            "melody/highrecorder_loud_B", "percs/lion_soft", "percs/lion_loud", "trans/start_lion", "trans/end_lion",
            "percs/tambourine_soft", "percs/tambourine_loud", "trans/crash", "acc/shofar" };
        Manager.ShowLoadingScene( new LoadingScreenData
        {
            ResourcesToLoad = folders.Select( f => "Galtevel/random/minor/4-4/140/" + f ).ToArray(),
            ScenesToLoad = new[] { "s_gameplay" },
        } );
        // Waits up to one second for the gameplay scene to be loaded and the loading screen to be
        // gone; the assert fails the test if that does not happen.
        Assert.True( Host.RunUntil( () => UnityEngine.SceneManagement.SceneManager.GetSceneByName( "s_gameplay" ).isLoaded
            && !Manager.IsSceneShown( "s_loading_screen" ), 1f ) );

        var music = UnityEngine.Object.FindObjectOfType<MedievalBattleMusic>();
        // One step once the scene is up, then StartPlaying; the tests expect the opening soft
        // tambourine to be playing straight away.
        Host.Step();
        music.StartPlaying();
        return music;
    }

    private static AudioSource Source( MedievalBattleMusic music, string name ) { return Host.GetField<AudioSource>( music, name ); }

    /// <summary>Runs the frames and tells which sources started, and when.</summary>
    private static List<(float time, string source)> Record( MedievalBattleMusic music, float seconds )
    {
        var started = new List<(float, string)>();
        // Seeds the previous state from the sources as they are now, so a clip already playing
        // when recording begins is not reported as a new start.
        var playing = s_sources.ToDictionary( n => n, n => Source( music, n ).isPlaying );
        // The loop takes seconds*60 steps; a source that stops and starts again between two
        // samples is never seen as not playing, so it is not recorded.
        for( int frame = 0; frame < seconds * 60f; frame++ )
        {
            Host.Step();
            foreach( string name in s_sources )
            {
                bool now = Source( music, name ).isPlaying;
                if( now && !playing[name] )
                    started.Add( ( Time.unscaledTime, name ) );
                playing[name] = now;
            }
        }
        return started;
    }

    private static void AssertMeasuresApart( int measures, (float time, string source) from, (float time, string source) to )
    {
        // The ±0.04 s window absorbs the gap between step times and the exact measure; three
        // measures, for example, must fall within 5.143 ± 0.04 s.
        Assert.InRange( to.time - from.time, measures * Measure - 0.04f, measures * Measure + 0.04f );
    }

    [Fact]
    public void PeaceAndBattleMusicHandOverOnTheMeasureClock()
    {
        MedievalBattleMusic music = StartMusic();
        // Taken before any recording as the start time of the opening tambourine, which the next
        // assert confirms is already playing.
        var opening = ( Time.unscaledTime, SoftTambourineA );
        Assert.All( s_sources, n => Assert.Equal( 0.8f, Source( music, n ).volume ) );

        // The opening tambourine is measure 2; the flute comes on the next measure's boundary.
        Assert.True( Source( music, SoftTambourineA ).isPlaying );
        var peace = Record( music, 12f );
        // Only two starts in 12 s of peace: the flute one measure after the opening, then the
        // second soft tambourine three measures after the flute.
        Assert.Equal( new[] { Flute, SoftTambourineB }, peace.Select( s => s.source ) );
        AssertMeasuresApart( 1, opening, peace[0] );
        AssertMeasuresApart( 3, peace[0], peace[1] );

        // Battle waits for the peace loop's next exit (measure 10, the flute came at 3): the start
        // lion, then two measures on the battle melody and drums.
        music.PlayBattleMusic();
        var battle = Record( music, 20f );
        Assert.Equal( StartLion, battle[0].source );
        // The flute came at measure 3, and seven measures later is measure 10, where the start
        // lion plays.
        AssertMeasuresApart( 7, peace[0], battle[0] );
        // The melody and the drums start on the same step, so they are sorted before comparing
        // instead of relying on the order in which Record adds them.
        Assert.Equal( new[] { BattleMelody, BattleDrums }, battle.Skip( 1 ).Take( 2 ).Select( s => s.source ).OrderBy( s => s ) );
        AssertMeasuresApart( 2, battle[0], battle[1] );
        // The second loud percussion part follows four measures after the battle melody starts.
        AssertMeasuresApart( 4, battle[1], battle.First( s => s.source == "audio_percs_loud_B" ) );
        // No peace source may start during the 20 s of battle.
        Assert.DoesNotContain( battle, s => s.source == Flute || s.source == SoftTambourineA );

        // Peace comes back at a battle exit: the end lion, three measures on the soft tambourine,
        // then the flute.
        music.PlayPeaceMusic();
        var back = Record( music, 20f );
        // Where the end lion falls depends on where the battle loop was when PlayPeaceMusic was
        // called, so it is searched for rather than taken at a fixed index.
        int end = back.FindIndex( s => s.source == EndLion );
        Assert.True( end >= 0 );
        Assert.Equal( new[] { SoftTambourineA, Flute }, back.Skip( end + 1 ).Take( 2 ).Select( s => s.source ) );
        AssertMeasuresApart( 3, back[end], back[end + 1] );
        AssertMeasuresApart( 1, back[end + 1], back[end + 2] );
        Assert.DoesNotContain( back.Skip( end ), s => s.source == BattleMelody );
    }

    [Fact]
    public void PausedMusicHoldsItsClipsAndStopLetsThemEndOrCutsThem()
    {
        MedievalBattleMusic music = StartMusic();
        // 3.2 s is past the flute's start, which comes one measure (about 1.71 s) after the
        // opening.
        Record( music, 3.2f );
        AudioSource flute = Source( music, Flute );
        Assert.True( flute.isPlaying );

        music.PausePlaying();
        // Pausing silences every source at once, and no source may start while paused.
        Assert.DoesNotContain( s_sources, n => Source( music, n ).isPlaying );
        Assert.Empty( Record( music, 6f ) );
        music.ResumePlaying();
        Assert.True( flute.isPlaying );
        music.SetVolume( 0.3f );
        // SetVolume reaches every watched source, not only the ones playing.
        Assert.All( s_sources, n => Assert.Equal( 0.3f, Source( music, n ).volume ) );
        Assert.NotEmpty( Record( music, 8f ) );
        // Within four measures after those 8 s some source is playing, so the music keeps going
        // after resume and the volume change.
        Assert.True( Host.RunUntil( () => s_sources.Any( n => Source( music, n ).isPlaying ), 4f * Measure ) );

        music.StopPlaying();
        // StopPlaying lets the current clips run on; in the next 6 s none start, and by the end
        // all of them have finished.
        Assert.Contains( s_sources, n => Source( music, n ).isPlaying );
        Assert.Empty( Record( music, 6f ) );
        Assert.DoesNotContain( s_sources, n => Source( music, n ).isPlaying );

        // Started again long after Start, the measures count from the new start, one at a time.
        music.StartPlaying();
        var opening = ( Time.unscaledTime, SoftTambourineA );
        // A single step is enough for the opening tambourine to play again, with the measures
        // counted from this new start.
        Host.Step();
        Assert.True( Source( music, SoftTambourineA ).isPlaying );
        var again = Record( music, 3f );
        Assert.Equal( new[] { Flute }, again.Select( s => s.source ) );
        AssertMeasuresApart( 1, opening, again[0] );
        // Unlike StopPlaying, nothing is left playing right after this call.
        music.StopPlayingImmediately();
        Assert.DoesNotContain( s_sources, n => Source( music, n ).isPlaying );
    }

    [Fact]
    public void MutedMusicPlaysNothingAndOnResumeGoesOnAMeasureAtATime()
    {
        MedievalBattleMusic music = StartMusic( true );
        Assert.DoesNotContain( s_sources, n => Source( music, n ).isPlaying );
        // Muted from the start, 20 s pass without any source starting.
        Assert.Empty( Record( music, 20f ) );

        // Unmuted, the measures go on from where the mute held them: no missed ones caught up.
        music.ResumePlaying();
        // Only the distinct times count, since several sources can start on the same step; each
        // cue must come at least a measure, less the tolerance, after the one before, so missed
        // measures are not played in a burst.
        var cues = Record( music, 10f ).Select( s => s.time ).Distinct().ToList();
        Assert.NotEmpty( cues );
        Assert.True( cues[0] > 1f );
        for( int i = 1; i < cues.Count; i++ )
            Assert.True( cues[i] - cues[i - 1] > Measure - 0.04f );
    }

    [Fact]
    public void MenuGuitarPlaysItsClipsInTurnNeverOneTwiceAndWaitsWhilePaused()
    {
        NewSaveFolder();
        StartGame();
        GameDataMain.Settings.MusicVolume = 0.6f;
        // Three one-second clips, so the counts below expect about one start per second.
        AudioClip[] clips = { Clip( "g1", 1f ), Clip( "g2", 1f ), Clip( "g3", 1f ) };
        RandomGuitar guitar = New<RandomGuitar>( "MenuMusic", "m_clips", clips );
        AudioSource source = guitar.GetComponent<AudioSource>();

        var played = new List<AudioClip>();
        // float.MaxValue makes the first playing frame count as a start; after that, a start is
        // any frame where the source's time drops below the last time seen, meaning a clip began
        // from its beginning.
        float last = float.MaxValue;
        Action<float> run = seconds =>
        {
            for( int frame = 0; frame < seconds * 60f; frame++ )
            {
                Host.Step();
                if( source.isPlaying && source.time < last )
                    played.Add( source.clip );
                // The last time is kept while the source is stopped, so resuming from the same
                // position is not counted as a new clip.
                last = source.isPlaying ? source.time : last;
            }
        };
        run( 20.5f );
        Assert.Equal( 0.6f, source.volume );
        // 20.5 s of one-second clips gives about 20 starts; the range 19 to 21 allows for the
        // first start and any gaps between clips.
        Assert.InRange( played.Count, 19, 21 );
        Assert.All( clips, c => Assert.Contains( c, played ) );
        // Neighbouring entries are compared by reference, so the same clip never plays twice in a
        // row.
        for( int i = 1; i < played.Count; i++ )
            Assert.NotSame( played[i - 1], played[i] );

        guitar.PausePlaying();
        int before = played.Count;
        run( 3f );
        // No new clip starts during 3 s of pause, and the source is stopped.
        Assert.Equal( before, played.Count );
        Assert.False( source.isPlaying );
        guitar.ResumePlaying();
        run( 2.1f );
        // 2.1 s after resuming brings one to three new clips.
        Assert.InRange( played.Count, before + 1, before + 3 );
    }
}
