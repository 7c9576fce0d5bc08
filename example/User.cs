using System;
using System.IO;
using RENNOTIA.SceneManager;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The engine's start and the user's hands: the first scene loaded, frames run, taps where the
/// enemies are, buttons pressed on the screens.
/// </summary>
public static partial class Example
{
    /// <summary>The engine starts: the build's scenes are known and the first one, the persistent scene, loads.</summary>
    public static void Boot()
    {
        RegisterScenes();
        SceneManager.LoadScene( PersistentScene );
    }

    /// <summary>
    /// Runs frames until done() holds (false after maxSeconds). With taps, the user taps the nearest
    /// enemy (of those aimAt accepts, if given) every few frames while the battle runs.
    /// </summary>
    public static bool Play( Func<bool> done, float maxSeconds, bool taps = true, Action eachFrame = null, Func<Enemy, bool> aimAt = null )
    {
        return Host.RunUntil( () =>
        {
            eachFrame?.Invoke();
            if( taps && GameManager.IsGameRunning && Time.frameCount % 8 == 0 )
            {
                Enemy enemy = NearestEnemy( aimAt );
                if( enemy != null )
                    TapAt( enemy.transform.position + Vector3.up );
            }
            return done();
        }, maxSeconds );
    }

    /// <summary>The live enemy closest to the barricade.</summary>
    public static Enemy NearestEnemy( Func<Enemy, bool> aimAt = null )
    {
        Enemy nearest = null;
        foreach( Enemy enemy in UnityEngine.Object.FindObjectsOfType<Enemy>() )
            if( !enemy.IsDead && ( aimAt == null || aimAt( enemy ) ) && ( nearest == null || enemy.transform.position.z < nearest.transform.position.z ) )
                nearest = enemy;
        return nearest;
    }

    /// <summary>A tap on the screen where this point of the battlefield is seen.</summary>
    public static void TapAt( Vector3 worldPoint )
    {
        Host.Tap( Camera.main.WorldToScreenPoint( worldPoint ) );
    }

    /// <summary>An object of the scene by name (inactive ones too).</summary>
    public static T Find<T>( string sceneName, string name ) where T : Component
    {
        foreach( GameObject root in SceneManager.GetSceneByName( sceneName ).GetRootGameObjects() )
            foreach( T component in root.GetComponentsInChildren<T>( true ) )
                if( component.name == name )
                    return component;
        return null;
    }

    /// <summary>Taps the named button of the scene where it can be tapped; tells whether it clicked.</summary>
    public static bool Press( string sceneName, string buttonName )
    {
        foreach( GameObject root in SceneManager.GetSceneByName( sceneName ).GetRootGameObjects() )
            foreach( Button button in root.GetComponentsInChildren<Button>( true ) )
                if( button.name == buttonName && button.Press() )
                    return true;
        return false;
    }

    public static bool IsShown( string sceneName )
    {
        return Manager.IsSceneShown( sceneName );
    }

    /// <summary>Runs until the main menu is up (the splash, the data loaded, the menus loaded).</summary>
    public static void WaitForMenu()
    {
        if( !Play( () => IsShown( MainMenu ), 30f, false ) )
            throw new TimeoutException( "The main menu did not show." );
    }

    /// <summary>Presses Play on the main menu and runs until the battle has started.</summary>
    public static void StartBattle()
    {
        WaitForMenu();
        Press( MainMenu, "Play" );
        if( !Play( () => GameManager.IsGameRunning, 30f, false ) )
            throw new TimeoutException( "The battle did not start." );
    }

    /// <summary>The results dialog has counted everything up and shows its success or failure panel.</summary>
    public static bool ResultsCounted()
    {
        return IsShown( Results ) && ( Find<Transform>( Results, "Success" ).gameObject.activeSelf || Find<Transform>( Results, "Failure" ).gameObject.activeSelf );
    }

    /// <summary>
    /// Runs until the results dialog has counted up, pressing Continue on the level-up dialog when it
    /// comes (its title and level written to the log); tells whether it came.
    /// </summary>
    public static bool CountResults( TextWriter log, Action eachFrame = null )
    {
        bool levelUp = false;
        Play( () =>
        {
            if( IsShown( LevelUp ) )
            {
                levelUp = true;
                log.WriteLine( "  {0} {1}", Find<Text>( LevelUp, "Title" ).text, Find<Text>( LevelUp, "Level" ).text );
                Press( LevelUp, "Continue" );
            }
            return ResultsCounted();
        }, 60f, false, eachFrame );
        return levelUp;
    }

    /// <summary>
    /// One day from the main menu: Play, the battle (tapping the enemies, or not), the results counted
    /// up with the level-up dialog closed when it comes, then back to the menu. Writes what happens.
    /// </summary>
    public static void PlayDay( bool taps, TextWriter log )
    {
        StartBattle();
        GameDataPlayer data = GameDataMain.PlayerData;
        log.WriteLine( "Day {0}{1}: the battle starts (level {2}, barricade {3} HP)", data.CurrentDayToSurvive,
            GameManager.IsBossBattle ? " (boss day)" : "", data.PlayerLevel, data.PlayerHealth );

        string lastNote = null;
        Enemy seenBoss = null;
        Action watch = () =>
        {
            Enemy boss = GameManager.Instance != null && GameManager.IsGameRunning ? GameManager.EnemySpawner.SpawnedBoss : null;
            if( boss != null && seenBoss == null )
            {
                seenBoss = boss;
                log.WriteLine( "  the boss {0} comes with {1} HP", boss.name.Replace( "(Clone)", "" ), boss.Health );
            }
            string note = IsShown( Notification ) ? Find<Text>( Notification, "Description" ).text : null;
            if( note != null && note != lastNote )
                log.WriteLine( "  notification: {0}: {1}", Find<Text>( Notification, "Title" ).text, note );
            lastNote = note;
        };
        if( !Play( () => IsShown( Results ), 600f, taps, watch ) )
            throw new TimeoutException( "The battle did not end." );

        int spawned = GameManager.EnemySpawner.SpawnedUnits + ( GameManager.EnemySpawner.IsBossSpawned ? 1 : 0 );
        int killed = GameManager.StatsManager.EnemyKills + ( GameManager.IsBossBattle && GameManager.IsBossDead ? 1 : 0 );
        log.WriteLine( "  {0} enemies spawned, {1} killed, the barricade has {2} HP left", spawned, killed,
            Host.GetField<float>( GameManager.Player, "m_health" ) );

        CountResults( log, watch );
        log.WriteLine( "  {0}: {1} kills, +{2} XP, +{3} gold, +{4} crystals", Find<Text>( Results, "Title" ).text, Find<Text>( Results, "Kills" ).text,
            Find<Text>( Results, "Experience" ).text, Find<Text>( Results, "Gold" ).text, Find<Text>( Results, "Crystals" ).text );

        Press( Results, "Menu" );
        Play( () => IsShown( MainMenu ), 30f, false );
        data = GameDataMain.PlayerData;
        log.WriteLine( "  back at the menu: day {0}, level {1}, {2} gold, {3} crystals", data.CurrentDayToSurvive, data.PlayerLevel,
            data.GetCurrency( GameDataPlayer.ECurrency.Soft ), data.GetCurrency( GameDataPlayer.ECurrency.Hard ) );
    }
}
