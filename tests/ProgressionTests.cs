/*
 * Tests level generation, player progression, saving and the debug cheats, with the game data set
 * up fresh in each test through NewSaveFolder and StartGame. LevelDataGenerator is checked on how
 * it spends a score on enemies and how it sets the spawn pacing; in these tests, EnemyPrefab's
 * number works as the enemy's cost. The progression tests change a GameDataPlayer, quit or
 * background the app, then start again and read the save back. The cheat tests wire buttons to
 * DebugCheats methods by name and press them.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameSetup;

/// <summary>Level generation, player progression and saves, and the debug cheats.</summary>
public class ProgressionTests : EngineTest
{
    /// <summary>
    /// Short names for the two currencies used throughout.
    /// </summary>
    private const GameDataPlayer.ECurrency Soft = GameDataPlayer.ECurrency.Soft;
    private const GameDataPlayer.ECurrency Hard = GameDataPlayer.ECurrency.Hard;

    #region Level generation

    [Fact]
    public void LevelSpendsTheDayScoreOnTheZonesEnemiesAndBringsTheBossOnItsDay()
    {
        NewSaveFolder();
        Enemy grunt = EnemyPrefab( "Grunt", 1 ), brute = EnemyPrefab( "Brute", 3 ), warlord = EnemyPrefab( "Warlord", 10 );
        StartGame( Zone( 2, new[] { grunt, brute }, warlord ) );
        var generator = New<LevelDataGenerator>( "LevelDataGenerator" );
        ZonesManager zones = ZonesManager.Instance;

        // Day 1 of a two-day zone is not the boss day, so IsBossBattle is false and no boss is
        // chosen.
        LevelData day1 = generator.GenerateLevelData( 5, zones.CurrentZone.Enemies, zones.CurrentZone.Bosses, zones.IsBossBattle );
        Assert.Equal( 1, day1.GetEnemiesCount() );
        // The score of 5 buys five grunts at 1 each; the brute at 3 is not taken, so only one
        // enemy kind is listed.
        Assert.Equal( 5, day1.GetEnemyData( grunt ).MaxCount );
        Assert.Null( day1.Boss );
        Assert.Equal( 0, day1.MaxEnemiesSpawnAtOnce );
        // Pacing for a small level: 3.9 s between spawns (to four decimals), zero at once, and at
        // most 10 on the field.
        Assert.Equal( 3.9f, day1.SpawnTime, 4 );
        Assert.Equal( 10, day1.MaxEnemiesOnBattlefield );
        // A melee enemy at the strongest allowed score is the weakest, whatever the zone lists first.
        LevelData ogreFirst = generator.GenerateLevelData( 5, new[] { EnemyPrefab( "Ogre", 4 ), grunt }, new Enemy[0], false );
        // The ogre at 4 is listed first, yet the grunt is chosen and takes all five points.
        Assert.Equal( 5, ogreFirst.GetEnemyData( grunt ).MaxCount );

        // Winning day 1 makes the next day the boss day.
        zones.OnGameSuccess();
        LevelData bossDay = generator.GenerateLevelData( 5, zones.CurrentZone.Enemies, zones.CurrentZone.Bosses, zones.IsBossBattle );
        Assert.Same( warlord, bossDay.Boss );
        // The boss comes on top of the same five grunts, so it does not use up the score.
        Assert.Equal( 5, bossDay.GetEnemyData( grunt ).MaxCount );
    }

    [Fact]
    public void WhenNoEnemyFitsTheScoreBandTheNearestWeakerOnesFillItAndPacingStaysInBounds()
    {
        Enemy grunt = EnemyPrefab( "Grunt", 1 ), brute = EnemyPrefab( "Brute", 3 );
        var generator = New<LevelDataGenerator>( "LevelDataGenerator" );

        // Band 4..200: none fits, so brutes (the strongest below it) come until the score left can
        // no longer afford one in its band, then the weakest melee enemy spends the rest.
        LevelData level = generator.GenerateLevelData( 1000, new[] { grunt, brute }, new Enemy[0], true );
        // 329 brutes at 3 cost 987 of the 1000; the 13 points left buy 13 grunts at 1 each, so the
        // score is spent exactly.
        Assert.Equal( 329, level.GetEnemyData( brute ).MaxCount );
        Assert.Equal( 13, level.GetEnemyData( grunt ).MaxCount );
        // The pacing values for this large score: 34 at once, one second between spawns and at
        // most 43 on the field.
        Assert.Equal( 34, level.MaxEnemiesSpawnAtOnce );
        Assert.Equal( 1f, level.SpawnTime );
        Assert.Equal( 43, level.MaxEnemiesOnBattlefield );
        // isBossBattle is true but the boss list is empty, so Boss stays null.
        Assert.Null( level.Boss );

        // Score 5 allows difficulty 1 at most: stronger enemies are not drawn, the fallback stays in budget.
        UnityEngine.Random.InitState( 3 );
        LevelData low = generator.GenerateLevelData( 5, new[] { brute, EnemyPrefab( "Titan", 10 ) }, new Enemy[0], false );
        Assert.Equal( 1, low.GetEnemiesCount() );
        // One brute at 3 fits in 5; the titan at 10 is never taken, and the 2 points left buy
        // nothing more.
        Assert.Equal( 1, low.GetEnemyData( brute ).MaxCount );
    }
    #endregion

    #region Progression and saves

    [Fact]
    public void PlayerProgressIsSavedOnQuitAndComesBackInAFreshWorld()
    {
        NewSaveFolder();
        Enemy boss = EnemyPrefab( "Boss", 10 );
        // Zone one has a single day and no boss; zone two has two days and a boss, so the steps
        // below end on zone two's boss day.
        var zones = new[] { Zone( 1, null ), Zone( 2, null, boss ) };
        GameDataPlayer player = StartGame( zones );
        var push = Resources.Load<ItemSpellDef>( "Definitions/Spells/spell_push" );

        // 50 experience passes level 1's requirement of 44, leaving level 2 with 6, and the
        // attribute point it grants is spent two lines down.
        player.AddExperience( 50 );
        player.IncrementAttribute( GameDataPlayer.EAttribute.Strength );
        player.SpendAttributePoint();
        player.AddCurrency( Soft, 120 );
        player.AddCurrency( Hard, 7 );
        player.Spells.AddSpell( push );
        player.Spells.UpgradeSpell( push );
        player.Spells.UnlockSpellSlot( 2 );
        player.Spells.EquipSpell( push, 2 );
        // The quantity is set on the inventory item itself before the item is equipped to slot 1.
        InventoryItem speed = player.Inventory.GetAllPotionItems()["potion_speed"];
        speed.Quantity = 3;
        player.Inventory.EquipPotion( speed, 1 );
        // Winning zone one's only day, moving on, then winning zone two's first day leaves zone
        // two's boss day as the state to save.
        ZonesManager.Instance.OnGameSuccess();
        ZonesManager.Instance.MoveToNextZone();
        ZonesManager.Instance.OnGameSuccess();
        player.SetNextDayToSurvive();
        QuestsManager.Instance.IncrementProgress( "progressive_quest1" );
        GameDataMain.Settings.MusicVolume = 0.4f;
        // Quit and CloseApp end this run; the next StartGame reads everything back from the save
        // in the same folder.
        Host.Quit();
        CloseApp();

        GameDataPlayer loaded = StartGame( zones );
        // The player is a new object, so every value below came through the save.
        Assert.NotSame( player, loaded );
        Assert.Equal( 2, loaded.PlayerLevel );
        Assert.Equal( 6, loaded.PlayerExperience );
        Assert.Equal( 0, loaded.AttributePoints );
        // Strength shows the single increment, while agility keeps its starting value.
        Assert.Equal( 3, loaded.GetAttribute( GameDataPlayer.EAttribute.Strength ) );
        Assert.Equal( 8, loaded.GetAttribute( GameDataPlayer.EAttribute.Agility ) );
        Assert.Equal( 120, loaded.GetCurrency( Soft ) );
        Assert.Equal( 7, loaded.GetCurrency( Hard ) );
        Assert.Equal( 2, loaded.CurrentDayToSurvive );
        Assert.Equal( 2, loaded.Spells.GetSpellLevel( push ) );
        Assert.True( loaded.Spells.HasSpellSlot( 2 ) );
        // After loading, only the unlocked slot 2 exists.
        Assert.False( loaded.Spells.HasSpellSlot( 1 ) );
        Assert.Equal( "spell_push", loaded.Spells.GetEquippedSpell( 2 ).ItemDef.ID );
        // Another spell into the slot does not take the loaded spell's own item (level 2) with it.
        var freeze = Resources.Load<ItemSpellDef>( "Definitions/Spells/spell_freeze" );
        loaded.Spells.AddSpell( freeze );
        loaded.Spells.EquipSpell( freeze, 2 );
        Assert.Equal( 1, loaded.Spells.GetEquippedSpell( 2 ).Level );
        Assert.Equal( 2, loaded.Spells.GetSpellLevel( push ) );
        Assert.Equal( 3, loaded.Inventory.GetEquippedPotion( 1 ).Quantity );
        Assert.Equal( "potion_speed", loaded.Inventory.GetEquippedPotion( 1 ).ItemDef.ID );
        // Slot 0 was never filled and stays empty.
        Assert.Null( loaded.Inventory.GetEquippedPotion( 0 ) );
        Assert.Same( zones[1], ZonesManager.Instance.CurrentZone );
        // The zone and its boss day are restored, and the quest, advanced once, reads as
        // completed.
        Assert.True( ZonesManager.Instance.IsBossBattle );
        Assert.True( loaded.QuestsData.GetQuest( "progressive_quest1" ).IsCompleted() );
        Assert.Equal( 0.4f, GameDataMain.Settings.MusicVolume );
        Assert.Equal( GameDataMain.CURRENT_GAME_DATA_VERSION, GameDataMain.GameDataVersion );
    }

    [Fact]
    public void LevelsComeOneAtATimeAndCurrencyAndPointsNeverGoBelowZero()
    {
        NewSaveFolder();
        GameDataPlayer player = StartGame();

        // Level 1 needs 44, level 2 needs 93: one call gains one level and keeps the rest.
        player.AddExperience( 44 + 93 + 10 );
        Assert.Equal( 2, player.PlayerLevel );
        // 147 − 44 leaves 103 carried over at level 2.
        Assert.Equal( 103, player.PlayerExperience );
        // Adding nothing still applies the pending level: 103 − 93 leaves 10 at level 3, with one
        // attribute point for each level gained.
        player.AddExperience( 0 );
        Assert.Equal( 3, player.PlayerLevel );
        Assert.Equal( 10, player.PlayerExperience );
        Assert.Equal( 2, player.AttributePoints );
        // 148 is the requirement for leaving level 3; any level past the maximum needs 0.
        Assert.Equal( 148, player.GetNextLevelExperienceRequired() );
        Assert.Equal( 0, player.GetNextLevelExperienceRequired( GameDataPlayer.MAX_PLAYER_LEVEL + 1 ) );

        player.AddCurrency( Soft, 30 );
        // 30 − 50 is clamped to 0 instead of going negative, and hard currency at −1 does the
        // same.
        player.AddCurrency( Soft, -50 );
        player.AddCurrency( Hard, -1 );
        Assert.Equal( 0, player.GetCurrency( Soft ) );
        Assert.Equal( 0, player.GetCurrency( Hard ) );

        // Three spends with only two points leave zero, not −1.
        player.SpendAttributePoint();
        player.SpendAttributePoint();
        player.SpendAttributePoint();
        Assert.Equal( 0, player.AttributePoints );
    }

    [Fact]
    public void ZonesMoveOnOnlyWhenAllTheirDaysAreWonAndTheLastZoneStays()
    {
        string save = NewSaveFolder();
        Enemy boss = EnemyPrefab( "Boss", 10 );
        var zones = new[] { Zone( 2, null, boss ), Zone( 2, null, boss ) };
        StartGame( zones );
        ZonesManager manager = ZonesManager.Instance;

        // Each zone has two days, and the second one is the boss day.
        Assert.False( manager.IsBossBattle );
        manager.OnGameSuccess();
        // The move is refused while the boss day has not been won.
        manager.MoveToNextZone();
        Assert.Same( zones[0], manager.CurrentZone );
        Assert.True( manager.IsBossBattle );
        // A loss keeps the boss day so it can be tried again.
        manager.OnGameFailed();
        Assert.True( manager.IsBossBattle );
        manager.OnGameSuccess();
        // Winning the boss day lets the move reach zone two, which starts on a normal day.
        manager.MoveToNextZone();
        Assert.Same( zones[1], manager.CurrentZone );
        Assert.False( manager.IsBossBattle );
        manager.OnGameSuccess();
        Assert.True( manager.IsBossBattle );
        manager.OnGameSuccess();
        // Zone two is the last, so the move keeps it and its days start over without a boss
        // battle.
        manager.MoveToNextZone();
        Assert.Same( zones[1], manager.CurrentZone );
        Assert.False( manager.IsBossBattle );
        CloseApp();
    }

    [Fact]
    public void OnlyGoingToTheBackgroundSaves()
    {
        string save = NewSaveFolder();
        GameDataPlayer player = StartGame();
        player.AddCurrency( Soft, 40 );

        // Pausing with false writes no save; only pausing with true creates the file.
        Host.Pause( false );
        Assert.False( File.Exists( save ) );
        Host.Pause( true );
        Assert.True( File.Exists( save ) );
        CloseApp();

        // The 40 coins come back from that save when the game starts again.
        Assert.Equal( 40, StartGame().GetCurrency( Soft ) );
    }
    #endregion

    #region Debug cheats

    /// <summary>
    /// Builds a canvas with a raycaster and three buttons, each wired through GameSetup.Button to
    /// the named DebugCheats method.
    /// </summary>
    private static DebugCheats CheatsPanel( out Button rich, out Button levelUp, out Button nextDay )
    {
        var panel = new GameObject( "Cheats", typeof( Canvas ), typeof( GraphicRaycaster ) );
        var cheats = panel.AddComponent<DebugCheats>();
        rich = GameSetup.Button( panel, "Rich", cheats, "MakeRich" );
        levelUp = GameSetup.Button( panel, "LevelUp", cheats, "LevelUp" );
        nextDay = GameSetup.Button( panel, "NextDay", cheats, "SetNextDay" );
        return cheats;
    }

    [Fact]
    public void CheatButtonsMakeThePlayerRichLevelHimUpAndSkipADay()
    {
        NewSaveFolder();
        GameDataPlayer player = StartGame();
        Overlay_TopBar topBar = LoadTopBar();
        CheatsPanel( out Button rich, out Button levelUp, out Button nextDay );
        // 10 experience is below level 1's 44, so the effect of the level-up cheat on experience
        // is visible.
        player.AddExperience( 10 );

        Assert.True( rich.Press() );
        Assert.Equal( 999999, player.GetCurrency( Soft ) );
        Assert.Equal( 9999, player.GetCurrency( Hard ) );
        Host.Run( 0.5f );
        var gold = Host.GetField<Text>( topBar, "m_softCurrencyText" );
        // Half a second after MakeRich, the soft-currency text lies between the old and new
        // values, so the top bar counts up; after 1.1 s in all it shows the full amount.
        Assert.InRange( int.Parse( gold.text ), 1, 999998 );
        Host.Run( 0.6f );
        Assert.Equal( "999999", gold.text );
        Assert.Equal( "9999", Host.GetField<Text>( topBar, "m_hardCurrencyText" ).text );

        Assert.True( levelUp.Press() );
        Assert.Equal( 2, player.PlayerLevel );
        // The cheat raises the level without using up the 10 experience and grants one attribute
        // point.
        Assert.Equal( 10, player.PlayerExperience );
        Assert.Equal( 1, player.AttributePoints );

        Assert.True( nextDay.Press() );
        Assert.Equal( 2, player.CurrentDayToSurvive );
    }

    [Fact]
    public void LevelUpCheatStopsAtTheMaximumLevel()
    {
        NewSaveFolder();
        GameDataPlayer player = StartGame();
        CheatsPanel( out Button rich, out Button levelUp, out Button nextDay );

        // Presses the button two more times than there are levels.
        for( int i = 0; i < GameDataPlayer.MAX_PLAYER_LEVEL + 2; i++ )
            levelUp.Press();
        Assert.Equal( GameDataPlayer.MAX_PLAYER_LEVEL, player.PlayerLevel );
        // One point is granted for each level gained from level 1, which makes MAX_PLAYER_LEVEL −
        // 1 in all; the extra presses add none.
        Assert.Equal( GameDataPlayer.MAX_PLAYER_LEVEL - 1, player.AttributePoints );
    }
    #endregion
}
