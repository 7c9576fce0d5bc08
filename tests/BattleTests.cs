using System;
using System.Collections.Generic;
using System.IO;
using RENNOTIA.Social;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Base of the tests that run the example's game: a fresh save folder, the engine started on the
/// example's scenes (the persistent scene first, as the build would).
/// </summary>
public abstract class ExampleTest : EngineTest
{
    protected ExampleTest()
    {
        // Each test gets its own new save folder, so progress saved by one test is never loaded by
        // another. The reboot in the boss test reuses the same variable and so reloads its own
        // save.
        Environment.SetEnvironmentVariable( "UNITY_PERSISTENT_DATA_PATH", Path.Combine( Path.GetTempPath(), "example_tests", Guid.NewGuid().ToString( "N" ) ) );
        // A fixed seed makes spawns and drops repeat from run to run, and the exact kill, day and
        // reward counts asserted below depend on that.
        UnityEngine.Random.InitState( 7 );
        // Rewarded videos stay unavailable unless a test turns them on itself. This is a static
        // flag, so the video test switches it back at its end.
        Advertisement.s_readyForTests = false;
        Example.Boot();
    }

    protected static GameDataPlayer Data { get { return GameDataMain.PlayerData; } }

    protected static string UIText( string scene, string name ) { return Example.Find<Text>( scene, name ).text; }

    protected static float BarricadeHealth { get { return Host.GetField<float>( GameManager.Player, "m_health" ); } }

    /// <summary>An enemy of the zone brought onto the battlefield at x, z, the way the spawner brings one.</summary>
    protected static Enemy Spawn( string prefab, float x, float z )
    {
        Transform t = PoolBoss.SpawnInPool( Example.GetEnemy( prefab ).transform, new Vector3( x, 0f, z ), Quaternion.identity );
        var enemy = t.GetComponent<Enemy>();
        // The enemy is started and given the spawner's target before the enemy manager counts it,
        // as the spawner's own enemies are.
        enemy.OnBeginProcess();
        enemy.SetTarget( Host.GetField<Transform>( GameManager.EnemySpawner, "m_targetPosition" ) );
        GameManager.EnemyManager.AddEnemy( enemy );
        return enemy;
    }
}

/// <summary>A day's battle from the main menu to the results, as the user plays it.</summary>
public class BattleTests : ExampleTest
{
    [Fact]
    public void ThePotionButtonDrinksTheEquippedPotionForItsTime()
    {
        Example.WaitForMenu();
        InventoryItem strength = Data.Inventory.GetAllPotionItems()["potion_damage"];
        strength.Quantity = 1;
        Data.Inventory.EquipPotion( strength, 0 );
        Example.StartBattle();

        Assert.True( Example.Press( Example.GameplayScene, "Potion0" ) );
        Assert.True( GameManager.Player.IsDamagePotionApplied() );
        Assert.Equal( 0, strength.Quantity );
        Assert.Null( Data.Inventory.GetEquippedPotion( 0 ) );
        // The condition never holds, so this runs the whole 16 seconds without shooting. The
        // potion must have run out while the day is still going.
        Example.Play( () => false, 16f, false );
        Assert.True( GameManager.IsGameRunning );
        Assert.False( GameManager.Player.IsDamagePotionApplied() );
    }

    [Fact]
    public void WinningADayRewardsThePlayerAndMovesToTheNextDay()
    {
        Example.StartBattle();
        Assert.Equal( 1, Data.CurrentDayToSurvive );
        var notes = new List<string>();
        Func<bool> shown = () => Example.IsShown( Example.Results );
        // Notifications are read on every frame because one can hide again before the results
        // appear.
        Assert.True( Example.Play( shown, 120f, true, () =>
        {
            if( Example.IsShown( Example.Notification ) && !notes.Contains( UIText( Example.Notification, "Description" ) ) )
                notes.Add( UIText( Example.Notification, "Description" ) );
        } ) );

        GameplayStatsManager stats = GameManager.StatsManager;
        Assert.True( GameManager.IsGameSuccess );
        Assert.Equal( 5, stats.EnemyKills );
        Assert.Equal( 5, GameManager.EnemySpawner.SpawnedUnits );
        Assert.Equal( 2, Data.CurrentDayToSurvive );
        Assert.Equal( 1, GoogleGamesManager.s_lastPostedScore );
        Assert.True( Data.QuestsData.GetQuest( "progressive_quest1" ).IsCompleted() );
        Assert.Contains( "Survive your first day", notes );

        // The tallies count up, one value after another.
        var kills = new HashSet<string>();
        var log = new StringWriter();
        // Every distinct kill value shown during the count-up is kept. More than three values
        // means the tally counted up rather than jumping to 5.
        Assert.True( Example.CountResults( log, () => kills.Add( UIText( Example.Results, "Kills" ) ) ) );
        Assert.True( kills.Count > 3 );
        Assert.Equal( "VICTORY", UIText( Example.Results, "Title" ) );
        Assert.Equal( "5", UIText( Example.Results, "Kills" ) );
        Assert.Equal( "50", UIText( Example.Results, "Experience" ) );
        Assert.Equal( stats.TotalEarnedSoftCurrency.ToString(), UIText( Example.Results, "Gold" ) );
        Assert.Equal( "1", UIText( Example.Results, "Crystals" ) );
        Assert.Equal( 1, Data.GetCurrency( GameDataPlayer.ECurrency.Hard ) );
        Assert.Equal( 15 + stats.CollectedSoftCurrency, Data.GetCurrency( GameDataPlayer.ECurrency.Soft ) );
        Assert.Equal( 2, Data.PlayerLevel );
        Assert.Equal( 6, Data.PlayerExperience );
        Assert.Contains( "LEVEL UP! 2", log.ToString() );
    }

    [Fact]
    public void LosingADayLeavesTheDayAndGivesNoCrystals()
    {
        Example.StartBattle();
        // The user shoots one enemy down, then stops.
        Assert.True( Example.Play( () => GameManager.StatsManager.EnemyKills == 1, 60f ) );
        // With no more shooting, the enemies reach the barricade and the day is lost.
        Assert.True( Example.Play( () => Example.IsShown( Example.Results ), 180f, false ) );

        GameplayStatsManager stats = GameManager.StatsManager;
        Assert.True( GameManager.IsGameFailed );
        Assert.True( GameManager.Player.IsDead() );
        Example.CountResults( TextWriter.Null );
        Assert.Equal( "DEFEATED", UIText( Example.Results, "Title" ) );
        Assert.Equal( "0", UIText( Example.Results, "Crystals" ) );
        Assert.True( Example.Find<Transform>( Example.Results, "Failure" ).gameObject.activeSelf );
        Assert.Equal( 0, Data.GetCurrency( GameDataPlayer.ECurrency.Hard ) );
        Assert.True( stats.EnemyKills >= 1 );
        // Each kill is worth 10 experience, so the 5 kills of a won day give the 50 shown there.
        Assert.Equal( 10 * stats.EnemyKills, Data.PlayerExperience );
        Assert.Equal( stats.EarnedSoftCurrency + stats.CollectedSoftCurrency, Data.GetCurrency( GameDataPlayer.ECurrency.Soft ) );
        Assert.True( Data.GetCurrency( GameDataPlayer.ECurrency.Soft ) >= 3 );
        Assert.Equal( 1, Data.CurrentDayToSurvive );

        Example.Press( Example.Results, "Menu" );
        Assert.True( Example.Play( () => Example.IsShown( Example.MainMenu ), 10f, false ) );
        // Going back to the menu after a loss still leaves the day unchanged.
        Assert.Equal( 1, Data.CurrentDayToSurvive );
    }

    [Fact]
    public void TheZonesLastDayBringsTheBossAndItsRewards()
    {
        // Day 1 is won and saved; the next run of the game goes on from day 2, the zone's boss day.
        Example.WaitForMenu();
        Example.PlayDay( true, TextWriter.Null );
        // Quitting, resetting and booting again acts like a new run of the game, and it loads day
        // 2 from the save.
        Host.Quit();
        Host.Reset();
        Example.Boot();
        Example.StartBattle();
        Assert.Equal( 2, Data.CurrentDayToSurvive );
        Assert.True( GameManager.IsBossBattle );
        // This is the unit count before the boss fight. Any units spawned beyond it show that the
        // fight brought more.
        int units = GameManager.EnemySpawner.TotalUnitsToSpawn;

        // The user shoots the others and lets the boss come to the barricade, then shoots it too.
        Assert.True( Example.Play( () => GameManager.EnemySpawner.SpawnedBoss != null && GameManager.EnemySpawner.SpawnedBoss.ReachedTarget,
            60f, true, null, enemy => !enemy.IsBoss ) );
        Enemy boss = GameManager.EnemySpawner.SpawnedBoss;
        Assert.Same( boss, GameManager.EnemyManager.Boss );
        Assert.Equal( 124f, boss.Health );
        bool dodged = false, retreated = false;
        Assert.True( Example.Play( () => Example.IsShown( Example.Results ), 240f, true, () =>
        {
            // The boss counts as dodging on any frame where it is alive but cannot take damage.
            dodged |= !boss.IsDead && !boss.CanReceiveDamage;
            retreated |= Host.GetField<bool>( boss, "m_retreating" );
        } ) );

        GameplayStatsManager stats = GameManager.StatsManager;
        Assert.True( GameManager.IsGameSuccess );
        Assert.True( boss.IsDead );
        Assert.True( dodged );
        Assert.True( retreated );
        Assert.True( GameManager.EnemySpawner.SpawnedUnits > units );
        // 50 + 2 × 3 = 56 experience and 40 + 2 × 10 = 60 soft currency.
        Assert.Equal( 50 + 2 * 3, stats.BossExperience );
        Assert.Equal( 40 + 2 * 10, stats.BossSoftCurrency );
        Assert.Equal( 2, stats.BossHardCurrency );
        Example.CountResults( TextWriter.Null );
        // The results show the day's crystals plus the boss's 2.
        Assert.Equal( ( stats.EarnedHardCurrency + 2 ).ToString(), UIText( Example.Results, "Crystals" ) );
        Assert.Equal( 3, Data.CurrentDayToSurvive );
    }

    [Fact]
    public void ABossDueOnlyWhenEveryUnitIsOutStillComes()
    {
        Example.StartBattle();
        EnemySpawner spawner = GameManager.EnemySpawner;
        // The boss falls due only after the level's single unit is out. It must still spawn within
        // 5 seconds.
        Host.SetField( spawner, "m_bossSpawnedTime", 100 );
        var level = new LevelData { SpawnTime = 1f, MaxEnemiesSpawnAtOnce = 1, MaxEnemiesOnBattlefield = 10, Boss = Example.GetEnemy( "Boss" ) };
        var melee = new LevelEnemyData( Example.GetEnemy( "Melee" ) );
        // The melee enemy is allowed one unit, so the level holds one unit in all.
        melee.IncrementMaxCount();
        level.AddEnemy( melee );
        spawner.Prepare( level );
        Assert.True( Example.Play( () => spawner.SpawnedBoss != null, 5f, false ) );
        Assert.Equal( 1, spawner.SpawnedUnits );
    }

    [Fact]
    public void TheMenuGuitarRestsInTheBattleWhoseMusicTurnsToTheBattleComposition()
    {
        Example.WaitForMenu();
        AudioSource guitar = Example.Find<Galtevel.RandomGuitar>( Example.MainMenu, "Music" ).GetComponent<AudioSource>();
        Assert.True( guitar.isPlaying );
        Example.StartBattle();
        AudioSource battleMelody = Host.GetField<AudioSource>( GameManager.MusicComposer, "m_audioSource_Mel_Highrecorder1A" );
        bool guitarPlayed = false;
        // This records whether the menu guitar played on any frame of the battle, up to the start
        // of the battle melody.
        Assert.True( Example.Play( () => battleMelody.isPlaying, 30f, false, () => guitarPlayed |= guitar.isPlaying ) );
        Assert.False( guitarPlayed );

        Example.Press( Example.GameplayScene, "Pause" );
        Example.Press( Example.PauseMenu, "Quit" );
        Assert.True( Example.Play( () => Example.IsShown( Example.MainMenu ), 10f, false ) );
        // One more frame passes before the guitar is checked again.
        Host.Step();
        Assert.True( guitar.isPlaying );
    }

    [Fact]
    public void ThePauseMenuResumesRestartsAndQuits()
    {
        Example.StartBattle();
        Host.Run( 4f );
        Assert.True( Example.Press( Example.GameplayScene, "Pause" ) );
        // The pause menu is checked a frame after the press.
        Host.Step();
        Assert.True( Example.IsShown( Example.PauseMenu ) );
        Assert.Equal( 0f, Time.timeScale );
        Enemy enemy = Example.NearestEnemy();
        float z = enemy.transform.position.z;
        // With the time scale at 0, the enemy must not move during this second.
        Host.Run( 1f );
        Assert.Equal( z, enemy.transform.position.z );

        Assert.True( Example.Press( Example.PauseMenu, "Resume" ) );
        Assert.False( Example.IsShown( Example.PauseMenu ) );
        Assert.True( GameManager.IsGameRunning );
        Host.Run( 1f );
        // Once play resumes, the enemy moves toward lower z again.
        Assert.True( enemy.transform.position.z < z );

        GameManager before = GameManager.Instance;
        Example.Press( Example.GameplayScene, "Pause" );
        Assert.True( Example.Press( Example.PauseMenu, "Restart" ) );
        // A new GameManager instance shows that the battle was loaded again, not just resumed.
        Assert.True( Example.Play( () => GameManager.Instance != before && GameManager.IsGameRunning, 10f, false ) );
        Assert.Equal( 1f, Time.timeScale );
        Assert.Equal( 0, GameManager.StatsManager.EnemyKills );
        Assert.Equal( 1, Data.CurrentDayToSurvive );

        Host.Run( 1f );
        Example.Press( Example.GameplayScene, "Pause" );
        Assert.True( Example.Press( Example.PauseMenu, "Quit" ) );
        Assert.True( Example.Play( () => Example.IsShown( Example.MainMenu ), 10f, false ) );
        Assert.False( UnityEngine.SceneManagement.SceneManager.GetSceneByName( Example.GameplayScene ).isLoaded );
        Assert.Equal( 1f, Time.timeScale );
        Assert.Equal( 1, Data.CurrentDayToSurvive );
    }

    [Fact]
    public void ResultsCanBeSkippedShowTheLevelUpAndPayForTheVideo()
    {
        Advertisement.s_readyForTests = true;
        Example.StartBattle();
        Assert.True( Example.Play( () => Example.IsShown( Example.Results ), 120f ) );
        Host.Step();

        Assert.True( Example.Press( Example.Results, "Skip" ) );
        Assert.Equal( "5", UIText( Example.Results, "Kills" ) );
        Assert.Equal( "50", UIText( Example.Results, "Experience" ) );
        Assert.Equal( "1", UIText( Example.Results, "Crystals" ) );
        Assert.True( Example.IsShown( Example.LevelUp ) );
        Assert.Equal( "LEVEL UP!", UIText( Example.LevelUp, "Title" ) );
        Assert.Equal( "2", UIText( Example.LevelUp, "Level" ) );
        Assert.False( Example.Find<Transform>( Example.Results, "UI" ).gameObject.activeSelf );
        string gold = UIText( Example.Results, "Gold" );
        Assert.True( Example.Press( Example.LevelUp, "Continue" ) );
        // Nothing counts again after the skip.
        var shown = new HashSet<string>();
        // The condition never holds, so gold and crystals are sampled on every frame for 3
        // seconds. After a skip they must keep a single value.
        Example.Play( () => false, 3f, false, () => shown.Add( UIText( Example.Results, "Gold" ) + "/" + UIText( Example.Results, "Crystals" ) ) );
        Assert.Equal( new[] { gold + "/1" }, shown );
        Assert.True( Example.ResultsCounted() );
        Assert.True( Example.Find<Transform>( Example.Results, "UI" ).gameObject.activeSelf );

        // The video doubles the day's crystal reward on a win.
        Assert.Equal( "2", UIText( Example.Results, "Amount" ) );
        Assert.True( Example.Press( Example.Results, "Video" ) );
        Assert.True( Example.IsShown( Example.RewardedVideo ) );
        Assert.Equal( "Watch a video to earn 2 extra crystals?", UIText( Example.RewardedVideo, "Description" ) );
        Assert.True( Example.Press( Example.RewardedVideo, "Watch" ) );
        // This is the 1 crystal won for the day plus the 2 from the video.
        Assert.Equal( 3, Data.GetCurrency( GameDataPlayer.ECurrency.Hard ) );
        Assert.True( Example.Press( Example.RewardedVideo, "Ok" ) );
        Assert.True( Example.IsShown( Example.Results ) );
        Assert.False( Example.Find<Transform>( Example.Results, "Video" ).gameObject.activeSelf );
        Advertisement.s_readyForTests = false;
    }
}
