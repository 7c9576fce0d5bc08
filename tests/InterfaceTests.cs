/*
 * Drives the game's UI scenes through the scene Manager, against a new save folder and the
 * persistent objects that StartGame builds. It checks the settings, the potion equip dialog, the
 * level-up dialog, level-gated features and quest notifications. Screens are built by LoadScreen
 * with their inspector fields filled, then shown, closed or unloaded through Manager. Buttons are
 * pressed through listeners wired by method name, as the inspector would wire them. Host.Step and
 * Host.Run advance frames and time, so a check right after a show or close often needs a step
 * first.
 */
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using Galtevel;
using RENNOTIA.SceneManager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameSetup;

/// <summary>Settings, equip potions, the level-up dialog, feature unlock and notifications.</summary>
public class InterfaceTests : EngineTest
{
    #region Settings

    [Fact]
    public void SettingsReachTheMenuMusicAndSoundsAndTheDialogShowsVersionAndPages()
    {
        // Each test points saves at a new empty folder, so no earlier test's settings or inventory
        // carry over.
        NewSaveFolder();
        StartGame();
        // The step lets the guitar start its AudioSource before any volumes are read.
        RandomGuitar guitar = New<RandomGuitar>( "MenuMusic", "m_clips", new[] { Clip( "g1", 1f ), Clip( "g2", 1f ) } );
        AudioSource music = guitar.GetComponent<AudioSource>();
        Host.Step();
        GameDataSettings settings = GameDataMain.Settings;

        // The music volume reaches both the guitar's source and Master Audio's playlist volume,
        // and 3 is clamped to 1.
        settings.MusicVolume = 0.25f;
        Assert.Equal( 0.25f, music.volume );
        Assert.Equal( 0.25f, MasterAudio.PlaylistMasterVolume );
        settings.MusicVolume = 3f;
        Assert.Equal( 1f, settings.MusicVolume );
        // Muting the playlists also stops the guitar within two seconds, and unmuting starts it
        // again at once.
        settings.IsMusicMuted = true;
        Assert.True( MasterAudio.PlaylistsMuted );
        Host.Run( 2f );
        Assert.False( music.isPlaying );
        settings.IsMusicMuted = false;
        Assert.False( MasterAudio.PlaylistsMuted );
        Assert.True( music.isPlaying );

        // The sound volume becomes Master Audio's master level; muting sets that level to 0, and
        // unmuting restores the kept 0.5.
        settings.SFXVolume = 0.5f;
        Assert.Equal( 0.5f, MasterAudio.MasterVolumeLevel );
        settings.IsSfxMuted = true;
        Assert.Equal( 0f, MasterAudio.MasterVolumeLevel );
        settings.IsSfxMuted = false;
        Assert.Equal( 0.5f, MasterAudio.MasterVolumeLevel );

        var buttons = new List<Button>();
        // Each page button is wired by name to the dialog method of the same name.
        LoadScreen<Dialog_Settings>( "s_dialog_settings", root =>
        {
            var dialog = Add<Dialog_Settings>( root, "m_versionNumber", Child<Text>( root, "Version" ) );
            foreach( string page in new[] { "OpenFacebookPage", "OpenTwitter", "OpenMoreGames" } )
                buttons.Add( GameSetup.Button( root, page, dialog, page ) );
        } );
        Manager.ShowScene( "s_dialog_settings" );
        var version = (Dialog_Settings)Manager.GetSceneByName( "s_dialog_settings" );
        // The version text is "v" followed by Application.version.
        Assert.Equal( "v" + Application.version, Host.GetField<Text>( version, "m_versionNumber" ).text );
        var opened = new List<string>();
        // After each press, the last opened address is recorded, so opened follows the order of
        // the buttons.
        foreach( Button button in buttons )
        {
            Assert.True( button.Press() );
            opened.Add( Application.LastOpenedURL );
        }
        Assert.Contains( "facebook.com", opened[0] );
        Assert.Contains( "twitter.com", opened[1] );
        Assert.Contains( "play.google.com", opened[2] );
    }

    [Fact]
    public void SavedSettingsAreAppliedWhenTheGameStartsAgain()
    {
        NewSaveFolder();
        StartGame();
        GameDataMain.Settings.MusicVolume = 0.3f;
        GameDataMain.Settings.SFXVolume = 0.6f;
        GameDataMain.Settings.IsMusicMuted = true;
        GameDataMain.Settings.IsSfxMuted = true;
        // Quitting before the close lets the game save its settings the way it would on exit.
        Host.Quit();
        CloseApp();

        // On restart, the saved mutes and the 0.3 playlist volume are already applied before any
        // setting is touched.
        StartGame();
        Assert.Equal( 0f, MasterAudio.MasterVolumeLevel );
        Assert.True( MasterAudio.PlaylistsMuted );
        Assert.Equal( 0.3f, MasterAudio.PlaylistMasterVolume );
        // A guitar created after start reads the saved settings: it stays silent but has the saved
        // volume.
        RandomGuitar guitar = New<RandomGuitar>( "MenuMusic", "m_clips", new[] { Clip( "g1", 1f ) } );
        Host.Run( 0.5f );
        Assert.False( guitar.GetComponent<AudioSource>().isPlaying );
        Assert.Equal( 0.3f, guitar.GetComponent<AudioSource>().volume );

        // Unmuting restores the 0.6 that was kept while muted.
        GameDataMain.Settings.IsSfxMuted = false;
        Assert.Equal( 0.6f, MasterAudio.MasterVolumeLevel );
    }
    #endregion

    #region Equip potions

    /// <summary>
    /// Builds the potion dialog: a tile prefab whose Tap button calls ToggleEquip on its item, and
    /// two slots whose Tap buttons show their potion's description. The slots are assigned to the
    /// dialog after the loop, because each slot needs the dialog first, and the caller receives the
    /// same array.
    /// </summary>
    private static Dialog_EquipPotions LoadPotionsDialog( out UIEquipPotionSlot[] slots )
    {
        GameObject tile = Host.BuildPrefab( "PotionTile", root =>
        {
            root.AddComponent<RectTransform>();
            var item = Add<UIEquipPotionItem>( root, "m_image", Child<Image>( root, "Icon" ), "m_quantity", Child<Text>( root, "Quantity" ),
                "m_selection", Child<Transform>( root, "Selection" ).gameObject );
            GameSetup.Button( root, "Tap", item, "ToggleEquip" );
        } );
        var built = new UIEquipPotionSlot[2];
        Dialog_EquipPotions dialog = LoadScreen<Dialog_EquipPotions>( "s_dialog_equip_potions", root =>
        {
            var screen = Add<Dialog_EquipPotions>( root, "m_potionTitleText", Child<Text>( root, "Title" ), "m_potionDescriptionText",
                Child<Text>( root, "Description" ), "m_ownedPotionsGrid", Child<Transform>( root, "Grid" ).gameObject, "m_potionItemPrefab", tile );
            for( int i = 0; i < built.Length; i++ )
            {
                GameObject slot = Child<Transform>( root, "Slot" + i ).gameObject;
                GameObject content = Child<Transform>( slot, "Content" ).gameObject;
                built[i] = Add<UIEquipPotionSlot>( slot, "m_uniqueSlotIndex", i, "m_dialog", screen, "m_image", Child<Image>( content, "Icon" ),
                    "m_quantity", Child<Text>( content, "Quantity" ), "m_content", content );
                GameSetup.Button( slot, "Tap", built[i], "DisplayPotionDescription" );
            }
            Host.SetField( screen, "m_potionSlots", built );
        } );
        slots = built;
        return dialog;
    }

    /// <summary>
    /// Returns the tile buttons under the grid in child order.
    /// </summary>
    private static Button[] Tiles( Dialog_EquipPotions dialog )
    {
        Transform grid = Host.GetField<GameObject>( dialog, "m_ownedPotionsGrid" ).transform;
        return Enumerable.Range( 0, grid.childCount ).Select( i => grid.GetChild( i ).GetComponentInChildren<Button>() ).ToArray();
    }

    /// <summary>
    /// Returns the ID of the potion equipped in a slot, or null when the slot is empty.
    /// </summary>
    private static string Equipped( int slot )
    {
        return GameDataMain.PlayerData.Inventory.GetEquippedPotion( slot )?.ItemDef.ID;
    }

    [Fact]
    public void OwnedPotionsAreTappedIntoFreeSlotsAndOutAgain()
    {
        NewSaveFolder();
        // Only two potions get stock, so the dialog is expected to list exactly those two.
        Dictionary<string, InventoryItem> potions = StartGame().Inventory.GetAllPotionItems();
        potions["potion_damage"].Quantity = 3;
        potions["potion_speed"].Quantity = 2;
        Dialog_EquipPotions dialog = LoadPotionsDialog( out UIEquipPotionSlot[] slots );
        Text title = Host.GetField<Text>( dialog, "m_potionTitleText" );

        Manager.ShowScene( "s_dialog_equip_potions" );
        Button[] tiles = Tiles( dialog );
        Assert.Equal( 2, tiles.Length );
        Assert.False( slots[0].IsPopulated() || slots[1].IsPopulated() );

        // A tap equips the potion into the first free slot and shows its title; the slot shows the
        // quantity 3.
        Assert.True( tiles[0].Press() );
        Assert.Equal( "potion_damage", Equipped( 0 ) );
        Assert.Equal( "Potion of Strength", title.text );
        Assert.Equal( "3", Host.GetField<Text>( slots[0], "m_quantity" ).text );
        tiles[1].Press();
        Assert.Equal( "potion_speed", Equipped( 1 ) );
        // Tapping an equipped tile unequips it and empties its slot, while slot 1 keeps its
        // potion.
        tiles[0].Press();
        Assert.Null( Equipped( 0 ) );
        Assert.False( slots[0].IsPopulated() );
        Assert.True( slots[1].IsPopulated() );

        // Tapping a slot shows its potion's title and description without changing what is
        // equipped.
        slots[1].GetComponentInChildren<Button>().Press();
        Assert.Equal( "Potion of Haste", title.text );
        Assert.Equal( "You shoot 50% faster for 15 seconds", Host.GetField<Text>( dialog, "m_potionDescriptionText" ).text );
        // The damage potion goes back into slot 0, the free one, while slot 1 keeps haste.
        tiles[0].Press();
        Assert.Equal( "potion_damage", Equipped( 0 ) );
        Assert.Equal( "potion_speed", Equipped( 1 ) );
    }

    [Fact]
    public void ReopenedDialogListsOnlyPotionsInStockAndShowsWhichAreEquipped()
    {
        NewSaveFolder();
        Dictionary<string, InventoryItem> potions = StartGame().Inventory.GetAllPotionItems();
        potions["potion_speed"].Quantity = 2;
        Dialog_EquipPotions dialog = LoadPotionsDialog( out UIEquipPotionSlot[] slots );

        Manager.ShowScene( "s_dialog_equip_potions" );
        // Only the speed potion has stock, so there is exactly one tile.
        Assert.Single( Tiles( dialog ) ).Press();
        Assert.Equal( "potion_speed", Equipped( 0 ) );
        // Closing, then one step, empties the grid, so each show builds its tiles again.
        Manager.CloseScene( "s_dialog_equip_potions" );
        Host.Step();
        Assert.Empty( Tiles( dialog ) );

        // With damage now in stock there are two tiles, damage first, and the speed tile shows its
        // selection because it is still equipped.
        potions["potion_damage"].Quantity = 1;
        Manager.ShowScene( "s_dialog_equip_potions" );
        Button[] tiles = Tiles( dialog );
        Assert.Equal( 2, tiles.Length );
        UIEquipPotionItem speed = tiles[1].GetComponentInParent<UIEquipPotionItem>();
        Assert.Equal( "potion_speed", speed.GetInventoryItem().ItemDef.ID );
        Assert.True( Host.GetField<GameObject>( speed, "m_selection" ).activeSelf );
        Assert.True( slots[0].IsPopulated() );
        // Tapping the equipped speed tile frees slot 0; damage then takes slot 0 and speed takes
        // slot 1.
        tiles[1].Press();
        Assert.Null( Equipped( 0 ) );
        Assert.False( slots[0].IsPopulated() );
        tiles[0].Press();
        tiles[1].Press();
        Assert.Equal( new[] { "potion_damage", "potion_speed" }, new[] { Equipped( 0 ), Equipped( 1 ) } );
    }
    #endregion

    #region Level-up dialog

    /// <summary>
    /// A one-second show clip with an event at 0.5 that calls OnPlayerLevelAnimationStart on the
    /// dialog.
    /// </summary>
    private static AnimationClip LevelUpClip()
    {
        var clip = new AnimationClip { name = "Show", length = 1f };
        clip.AddEvent( new AnimationEvent { time = 0.5f, functionName = "OnPlayerLevelAnimationStart" } );
        return clip;
    }

    [Fact]
    public void LevelUpDialogShowsTheOldThenTheNewLevelAndThisAndTheNextLevelsRewards()
    {
        NewSaveFolder();
        GameDataPlayer player = StartGame();
        Dialog_LevelUp dialog = LoadLevelUpDialog( new[] { 2, 3, 5 }, LevelUpClip(), out GameObject[] rewards );
        Text level = Host.GetField<Text>( dialog, "m_playerLevel" );
        Transform current = Host.GetField<Transform>( dialog, "m_currentRewardsGrid" ), next = Host.GetField<Transform>( dialog, "m_nextRewardsGrid" );

        // 44 experience raises the player from level 1 to 2, but the dialog shows the old level
        // until the clip's event fires.
        player.AddExperience( 44 );
        Manager.ShowScene( "s_dialog_levelup" );
        Assert.Equal( "1", level.text );
        Assert.Equal( "LEVEL UP!", Host.GetField<Text>( dialog, "m_title" ).text );
        Assert.True( MasterAudio.IsSoundGroupPlaying( "levelup" ) );
        // Level 2's reward goes under the current grid, level 3's under the next grid, and level
        // 5's stays hidden.
        Assert.Same( current, rewards[0].transform.parent );
        Assert.Same( next, rewards[1].transform.parent );
        Assert.Equal( new[] { true, true, false }, rewards.Select( r => r.activeSelf ) );
        // 0.6 seconds passes the event at 0.5, so the text becomes 2; after the clip's full
        // second, the dialog is still shown.
        Host.Run( 0.6f );
        Assert.Equal( "2", level.text );
        Host.Run( 0.5f );
        Assert.True( dialog.IsShown );
    }

    [Fact]
    public void LevelUpDialogHidesPassedRewardsAndHasNoNextOneAtTheMaximumLevel()
    {
        NewSaveFolder();
        GameDataPlayer player = StartGame();
        Dialog_LevelUp dialog = LoadLevelUpDialog( new[] { 2, 3, 5 }, null, out GameObject[] rewards );
        Transform next = Host.GetField<Transform>( dialog, "m_nextRewardsGrid" );

        // Three level-ups from level 1 reach level 4: the rewards for 2 and 3 are passed and
        // hidden, and level 5's is the next one.
        for( int i = 0; i < 3; i++ )
            player.AddExperience( player.GetNextLevelExperienceRequired() );
        Manager.ShowScene( "s_dialog_levelup" );
        Assert.Equal( new[] { false, false, true }, rewards.Select( r => r.activeSelf ) );
        Assert.Same( next, rewards[2].transform.parent );
        Manager.CloseScene( "s_dialog_levelup" );

        // At the maximum level the title changes, the next grid hides and no reward is active.
        while( player.PlayerLevel < GameDataPlayer.MAX_PLAYER_LEVEL )
            player.AddExperience( player.GetNextLevelExperienceRequired() );
        Manager.ShowScene( "s_dialog_levelup" );
        Assert.Equal( "MAX LEVEL!", Host.GetField<Text>( dialog, "m_title" ).text );
        Assert.False( next.gameObject.activeSelf );
        Assert.DoesNotContain( rewards, r => r.activeSelf );
    }
    #endregion

    #region Feature unlock by level

    [Fact]
    public void FeaturesUnlockAtTheirLevelWhenThePlayerLevelsUp()
    {
        NewSaveFolder();
        GameDataPlayer player = StartGame();
        GameObject shop = null, spellsLock = null;
        Image spellsIcon = null;
        Button buy = null, locked = null;
        // The menu is kept as a builder so it can be loaded again later; the second load reassigns
        // shop to the newly built object.
        System.Action<GameObject> menu = root =>
        {
            shop = Child<Transform>( root, "Shop" ).gameObject;
            // With m_hideOnLocked left at its default, the shop is hidden while locked. The spells
            // enabler keeps its object shown and instead greys the icon, shows the lock and the
            // locked button, and makes Buy non-interactable.
            Add<GameFeatureEnabler>( shop, "m_requiredPlayerLevel", 2 );
            GameObject spells = Child<Transform>( root, "Spells" ).gameObject;
            spellsIcon = spells.AddComponent<Image>();
            spellsLock = Child<Transform>( spells, "Lock" ).gameObject;
            buy = Child<Button>( spells, "Buy" );
            locked = Child<Button>( spells, "Locked" );
            Add<GameFeatureEnabler>( spells, "m_requiredPlayerLevel", 2, "m_hideOnLocked", false, "m_image", spellsIcon,
                "m_lockedColour", Color.gray, "m_unlockedColour", Color.white, "m_lock", spellsLock, "m_buttonLocked", locked, "m_buttonUnlocked", buy );
            Add<UIScreen>( root );
        };
        LoadScreen<UIScreen>( "s_main_menu_screen", menu );
        // The step lets the enablers apply the level-1 state.
        Host.Step();

        Assert.False( shop.activeSelf );
        Assert.Equal( Color.gray, spellsIcon.color );
        Assert.True( spellsLock.activeSelf && locked.gameObject.activeSelf );
        Assert.False( buy.interactable );

        // 44 experience reaches level 2, and both enablers switch at once, without a step.
        player.AddExperience( 44 );
        Assert.True( shop.activeSelf );
        Assert.Equal( Color.white, spellsIcon.color );
        Assert.False( spellsLock.activeSelf || locked.gameObject.activeSelf );
        Assert.True( buy.interactable );

        // The hidden shop comes back with the menu scene the next time it loads.
        Manager.UnloadScene( "s_main_menu_screen", null );
        Host.Run( 0.1f );
        LoadScreen<UIScreen>( "s_main_menu_screen", menu );
        Host.Step();
        Assert.True( shop.activeInHierarchy );
    }
    #endregion

    #region Notifications

    [Fact]
    public void NotificationStaysItsTimeEvenWhilePausedAndIsSilentWhileTheResultsPlay()
    {
        NewSaveFolder();
        StartGame();
        Overlay_Notification overlay = LoadNotification( 2f );
        Overlay_Notification.UnmuteSoundEffect(); // no results dialog is up (an earlier test may have left one)
        var icon = new Sprite { name = "quest" };
        bool closed = false;

        // The text and icon are set on the class before the scene is shown, and the close callback
        // records when the overlay hides itself.
        Overlay_Notification.SetNotification( "QUEST COMPLETED", "Kill 10 enemies", icon );
        Manager.ShowScene( "s_notification_overlay", () => closed = true );
        Assert.Equal( "QUEST COMPLETED", Host.GetField<Text>( overlay, "m_titleText" ).text );
        Assert.Same( icon, Host.GetField<Image>( overlay, "m_image" ).sprite );
        Host.Step();
        Assert.True( MasterAudio.IsSoundGroupPlaying( "notification" ) );
        // With time scale at 0, the overlay is still shown at 1.5 seconds and gone by 2.1, so its
        // stay is not stopped by the pause.
        Time.timeScale = 0f;
        Host.Run( 1.5f );
        Assert.True( overlay.IsShown );
        Host.Run( 0.6f );
        Assert.True( closed );
        Assert.False( overlay.IsShown );

        // The results dialog mutes it while it is up: the one showing goes quiet, the next is silent.
        Overlay_Notification.SetNotification( "QUEST COMPLETED", "Survive your first day" );
        Manager.ShowScene( "s_notification_overlay" );
        Host.Step();
        Assert.True( MasterAudio.IsSoundGroupPlaying( "notification" ) );
        // Muting stops the sound that is playing, and the next notification stays silent until
        // unmuted.
        Overlay_Notification.MuteSoundEffect();
        Assert.False( MasterAudio.IsSoundGroupPlaying( "notification" ) );
        Host.Run( 2.1f );
        Overlay_Notification.SetNotification( "QUEST COMPLETED", "Spend an attribute point" );
        Manager.ShowScene( "s_notification_overlay" );
        Host.Step();
        Assert.False( MasterAudio.IsSoundGroupPlaying( "notification" ) );
        // A notification given no icon hides its image object.
        Assert.False( Host.GetField<Image>( overlay, "m_image" ).gameObject.activeSelf );
        Host.Run( 2.1f );
        Overlay_Notification.UnmuteSoundEffect();
        Overlay_Notification.SetNotification( "QUEST COMPLETED", "Kill 20 enemies" );
        Manager.ShowScene( "s_notification_overlay" );
        Host.Step();
        Assert.True( MasterAudio.IsSoundGroupPlaying( "notification" ) );

        // One with no text only sounds, and hides in its time too.
        Host.Run( 2.1f );
        // Shown with no SetNotification since the last one, the overlay hides its panel but still
        // closes after its time.
        Manager.ShowScene( "s_notification_overlay" );
        Host.Step();
        Assert.False( Host.GetField<GameObject>( overlay, "m_panel" ).activeSelf );
        Host.Run( 2.1f );
        Assert.False( overlay.IsShown );
    }
    #endregion
}
