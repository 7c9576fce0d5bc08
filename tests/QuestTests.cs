/*
 * Drives quests through QuestsManager against a fresh save or a hand-written one, then checks the
 * active quest IDs, quest progress, the notification overlay, the level-up dialog, the top bar and
 * player data. In every test, NewSaveFolder and, where used, WriteSave come before StartGame, so
 * the game starts from that save. Tests that restart call Host.Quit and CloseApp before the second
 * StartGame, so the values asserted afterwards are the ones read back from the save.
 */
using System.Collections.Generic;
using System.Linq;
using RENNOTIA.SceneManager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameSetup;

/// <summary>Quest progress, notifications, rewards, unlocking and migration of old saves.</summary>
public class QuestTests : EngineTest
{
    /// <summary>
    /// Returns the IDs in the order GetActiveQuests yields them, so the equality checks below also
    /// fix that order.
    /// </summary>
    private static string[] Active()
    {
        return QuestsManager.Instance.GetActiveQuests().Select( q => q.ID ).ToArray();
    }

    private static QuestData Quest( int number )
    {
        // Goes through the player's QuestsData rather than the manager, so it also reaches locked
        // and claimed quests that Active leaves out.
        return GameDataMain.PlayerData.QuestsData.GetQuest( "progressive_quest" + number );
    }

    private static void LoadMainMenu()
    {
        // Loads the main menu scene without showing it; tests that need it visible call
        // Manager.ShowScene themselves.
        LoadScreen<UIScreen>( "s_main_menu_screen", root => Add<UIScreen>( root ) );
    }

    [Fact]
    public void CompletedQuestsNotifyInTurnAndClaimedRewardsUnlockTheNextOnes()
    {
        NewSaveFolder();
        GameDataPlayer player = StartGame();
        Overlay_TopBar topBar = LoadTopBar();
        // Each Host.Run(1.1f) below steps just past the 1f given here; the asserts show one queued
        // notification leaving per run.
        Overlay_Notification notification = LoadNotification( 1f );
        Text description = Host.GetField<Text>( notification, "m_descriptionText" );
        // The level-up dialog must be loaded before the claim, because the claim that raises the
        // level is expected to show it.
        LoadLevelUpDialog( new int[0], null, out _ );
        LoadMainMenu();
        Manager.ShowScene( "s_main_menu_screen" );
        QuestsManager quests = QuestsManager.Instance;
        Assert.Equal( new[] { "progressive_quest1" }, Active() );

        // Completing a quest shows its notification at once, with the quest's text as the
        // description and progress at 1.
        quests.IncrementProgress( "progressive_quest1" );
        Assert.True( Manager.IsSceneShown( "s_notification_overlay" ) );
        Assert.Equal( "Survive your first day", description.text );
        Assert.Equal( 1f, Quest( 1 ).GetProgress() );

        // Its XP brings level 2: the level-up dialog takes the main menu's place until it closes.
        player.AddExperience( 30 );
        quests.ClaimQuestReward( "progressive_quest1" );
        Assert.Equal( 2, player.PlayerLevel );
        Assert.True( Manager.IsSceneShown( "s_dialog_levelup" ) );
        Assert.False( Manager.IsSceneShown( "s_main_menu_screen" ) );
        Manager.CloseScene( "s_dialog_levelup" );
        Assert.True( Manager.IsSceneShown( "s_main_menu_screen" ) );
        // Claiming quest 1 makes quests 2 and 3 active together.
        Assert.Equal( new[] { "progressive_quest2", "progressive_quest3" }, Active() );

        Host.Run( 1.1f );
        Assert.Equal( "2", Host.GetField<Text>( topBar, "m_levelText" ).text );
        Assert.Equal( "6 / 93", Host.GetField<Text>( topBar, "m_experienceText" ).text );
        // By now the first notification has timed out.
        Assert.False( Manager.IsSceneShown( "s_notification_overlay" ) );
        for( int i = 0; i < 10; i++ )
            quests.IncrementProgress( QuestData.EType.Kill );
        // Quest 2 completes on the tenth kill and quest 3 completes right after it. The
        // description still reads the kill quest, so the second notification waits in a queue
        // until the first one's time is up.
        quests.IncrementProgress( "progressive_quest3" );
        Assert.Equal( "Kill 10 enemies", description.text );
        Host.Run( 1.1f );
        Assert.True( Manager.IsSceneShown( "s_notification_overlay" ) );
        Assert.Equal( "Spend an attribute point", description.text );
        Host.Run( 1.1f );
        Assert.False( Manager.IsSceneShown( "s_notification_overlay" ) );

        quests.ClaimQuestReward( "progressive_quest2" );
        // The claim is deliberately repeated, so the currency check of 50 also covers a duplicate
        // claim.
        quests.ClaimQuestReward( "progressive_quest2" );
        Assert.Equal( 50, player.GetCurrency( GameDataPlayer.ECurrency.Soft ) );
        // Claiming quest 2 moves it out of the active list and unlocks quest 4.
        Assert.Equal( new[] { "progressive_quest3", "progressive_quest4" }, Active() );
        Host.Run( 1.1f );
        Assert.Equal( "50", Host.GetField<Text>( topBar, "m_softCurrencyText" ).text );
    }

    [Fact]
    public void ProgressCountsOnlyForActiveQuestsAndIsKeptInTheSave()
    {
        string save = NewSaveFolder();
        // The save is already at version 4 and holds partial progress. Quest 3 is absent from it,
        // yet it shows up as active next to the saved active quests 2 and 14.
        WriteSave( save, new Dictionary<string, string>
        {
            { "GameDataMain.GameDataVersion", "4" },
            { "GameDataPlayerRanger.PlayerLevel", "5" },
            { "GameDataPlayerRanger.Quest.progressive_quest1.State", "ClaimedReward" },
            { "GameDataPlayerRanger.Quest.progressive_quest2.State", "Active" },
            { "GameDataPlayerRanger.Quest.progressive_quest2.CurrentKills", "9" },
            { "GameDataPlayerRanger.Quest.progressive_quest13.State", "ClaimedReward" },
            { "GameDataPlayerRanger.Quest.progressive_quest14.State", "Active" },
            { "GameDataPlayerRanger.Quest.progressive_quest14.CurrentCount", "14" },
        } );
        GameDataPlayer player = StartGame();
        QuestsManager quests = QuestsManager.Instance;
        Assert.Equal( new[] { "progressive_quest2", "progressive_quest3", "progressive_quest14" }, Active() );

        // One kill takes quest 2 from the saved 9 to 10, which completes it.
        quests.IncrementProgress( QuestData.EType.Kill );
        quests.IncrementProgress( "progressive_quest14" );
        // The second increment leaves quest 14 at 15, so progress stops counting once the quest is
        // complete.
        quests.IncrementProgress( "progressive_quest14" );
        quests.IncrementProgress( "progressive_quest3" );
        // Quest 5 is still locked, so both its progress and its claim are ignored: its value stays
        // 0, its state stays Locked and no hard currency is paid.
        quests.IncrementProgress( "progressive_quest5" );
        quests.ClaimQuestReward( "progressive_quest5" );
        Assert.True( Quest( 2 ).IsCompleted() && Quest( 14 ).IsCompleted() && Quest( 3 ).IsCompleted() );
        Assert.Equal( 15, Quest( 14 ).GetCurrentValue() );
        Assert.Equal( 0, Quest( 5 ).GetCurrentValue() );
        Assert.Equal( QuestData.EState.Locked, Quest( 5 ).State );
        Assert.Equal( 0, player.GetCurrency( GameDataPlayer.ECurrency.Hard ) );
        Host.Quit();
        CloseApp();

        StartGame();
        // After the restart, quest progress and completion are the values reloaded from the save.
        Assert.Equal( new[] { 10, 1, 15 }, new[] { Quest( 2 ), Quest( 3 ), Quest( 14 ) }.Select( q => q.GetCurrentValue() ) );
        Assert.True( Quest( 2 ).IsCompleted() && Quest( 3 ).IsCompleted() && Quest( 14 ).IsCompleted() );
        Assert.Equal( 1f, Quest( 3 ).GetProgress() );
    }

    [Fact]
    public void OldSaveIsMigratedToWhatThePlayerHasAlreadyDone()
    {
        // A level-3 player on day 5 from before quests had versions.
        string save = NewSaveFolder();
        // The save has no GameDataVersion key, so the game treats it as an old save and migrates
        // it from the level and the day alone.
        WriteSave( save, new Dictionary<string, string>
        {
            { "GameDataPlayerRanger.PlayerLevel", "3" },
            { "GameDataPlayerRanger.CurrentDayToSurvive", "5" },
        } );
        GameDataPlayer player = StartGame();

        // Migration marks quests 1 to 5 and 7 as claimed and leaves 6 active, while 8 and 9 stay
        // locked. It grants 100 soft currency and sets experience to 0.
        foreach( int done in new[] { 1, 2, 3, 4, 5, 7 } )
            Assert.True( Quest( done ).IsRewardClaimed(), "quest " + done );
        Assert.Equal( new[] { "progressive_quest6" }, Active() );
        Assert.Equal( QuestData.EState.Locked, Quest( 9 ).State );
        Assert.Equal( QuestData.EState.Locked, Quest( 8 ).State );
        Assert.Equal( 100, player.GetCurrency( GameDataPlayer.ECurrency.Soft ) );
        Assert.Equal( 0, player.PlayerExperience );
        Host.Quit();
        CloseApp();

        // Saved at the current version, it is not migrated again.
        player = StartGame();
        Assert.Equal( 100, player.GetCurrency( GameDataPlayer.ECurrency.Soft ) );
        Assert.Equal( new[] { "progressive_quest6" }, Active() );
        Assert.True( Quest( 6 ).IsActive() );
    }

    /// <summary>
    /// Each case gives the player level, the saved experience and the number of the quest expected
    /// to be claimed.
    /// </summary>
    [Theory]
    [InlineData( 2, 50, 5 )]
    [InlineData( 3, 70, 9 )]
    public void OldSaveCloseToTheNextLevelHasItsXPQuestDone( int level, int experience, int quest )
    {
        // Level 2 needs 93 XP (43 left < 30 + 15), level 3 needs 148 (78 left < 50 + 30). The quest
        // before it, whose reward that reads, is already claimed.
        string save = NewSaveFolder();
        WriteSave( save, new Dictionary<string, string>
        {
            { "GameDataMain.GameDataVersion", "3" },
            { "GameDataPlayerRanger.Quest.progressive_quest" + ( quest - 1 ) + ".State", "ClaimedReward" },
            { "GameDataPlayerRanger.PlayerLevel", level.ToString() },
            { "GameDataPlayerRanger.PlayerExperience", experience.ToString() },
            { "GameDataPlayerRanger.CurrentDayToSurvive", "5" },
        } );
        StartGame();
        Assert.True( Quest( quest ).IsRewardClaimed() );
    }

    [Fact]
    public void LevelUpFromAClaimBringsBackOnlyAMenuThatWasShown()
    {
        NewSaveFolder();
        GameDataPlayer player = StartGame();
        LoadTopBar();
        LoadLevelUpDialog( new int[0], null, out _ );
        LoadMainMenu();

        // Here the main menu is loaded but never shown, so closing the level-up dialog must leave
        // it hidden.
        QuestsManager.Instance.IncrementProgress( "progressive_quest1" );
        player.AddExperience( 40 );
        QuestsManager.Instance.ClaimQuestReward( "progressive_quest1" );
        Assert.True( Manager.IsSceneShown( "s_dialog_levelup" ) );
        Manager.CloseScene( "s_dialog_levelup" );
        Assert.False( Manager.IsSceneShown( "s_main_menu_screen" ) );
    }
}
