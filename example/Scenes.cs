/*
 * Registers each scene by name with a builder that makes its objects in code: the persistent scene
 * with the managers and the splash, the menus, overlays and dialogs, and the gameplay scene. The
 * builders use the Prefabs.cs helpers (Add, Child, Event, Sounds, GetEnemy) and local UI helpers,
 * and they link scenes only through the name constants, which serve both as registration keys and
 * as entries in the ShowLoadingScene, ShowScenes, ShowScene and CloseScene fields. The splash
 * loads the menus, the menu's Play button loads the gameplay scene, and GameManager's events show
 * the results or load the battle or the menu. User.cs finds several of these objects by name, so
 * those names must stay as they are.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Galtevel;
using RENNOTIA.FeatureSupport;
using RENNOTIA.SceneManager;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// What the project's scenes hold. Each scene is registered under its name; its builder creates the
/// objects, sets their inspector fields and wires the inspector events, as the scene file would.
/// </summary>
public static partial class Example
{
    /// <summary>
    /// Each constant is the key a builder is registered under and also the string other builders
    /// put in their load, show and close lists, so both uses must name the same scene.
    /// </summary>
    public const string PersistentScene = "s_persistent";
    public const string GameplayScene = "s_gameplay";
    public const string LoadingScene = "s_loading_screen";
    public const string MainMenu = "s_main_menu_screen";
    public const string TopBar = "s_topbar_overlay";
    public const string Notification = "s_notification_overlay";
    public const string QuestsOverlay = "s_quests_overlay";
    public const string Results = "s_dialog_gameplay_result";
    public const string LevelUp = "s_dialog_levelup";
    public const string RewardedVideo = "s_dialog_rewarded_video";
    public const string PauseMenu = "s_dialog_pause_menu";

    /// <summary>Battle music, preloaded by the loading screen for MedievalBattleMusic.</summary>
    private static readonly string[] s_music =
    {
        "melody/highflute_soft", "melody/recorder_loud_A", "melody/recorder_loud_B", "melody/highrecorder_loud_A",
        "melody/highrecorder_loud_B", "percs/lion_soft", "percs/lion_loud", "trans/start_lion", "trans/end_lion",
        "percs/tambourine_soft", "percs/tambourine_loud", "trans/crash", "acc/shofar",
    };

    /// <summary>Registers every scene of the build, the way the build settings list them.</summary>
    public static void RegisterScenes()
    {
        // Boot calls this before loading PersistentScene by name, so every scene is registered
        // before the first load.
        Host.RegisterScene( PersistentScene, BuildPersistent );
        // The loading screen and the quests overlay are a bare screen of their type with nothing
        // inside.
        Host.RegisterScene( LoadingScene, () => Screen<LoadingScreen>( "LoadingScreen" ) );
        Host.RegisterScene( MainMenu, BuildMainMenu );
        Host.RegisterScene( TopBar, BuildTopBar );
        Host.RegisterScene( Notification, BuildNotification );
        Host.RegisterScene( QuestsOverlay, () => Screen<UIScreen>( "QuestsOverlay" ) );
        Host.RegisterScene( Results, BuildResults );
        Host.RegisterScene( LevelUp, BuildLevelUp );
        Host.RegisterScene( RewardedVideo, BuildRewardedVideo );
        Host.RegisterScene( PauseMenu, BuildPauseMenu );
        Host.RegisterScene( GameplayScene, BuildGameplay );
    }

    #region UI helpers

    private static T Screen<T>( string name ) where T : UIScreen
    {
        // Each screen is a new root object holding its T component and a GraphicRaycaster, which
        // lets the UI under it receive pointer input.
        var go = new GameObject( name );
        T screen = go.AddComponent<T>();
        go.AddComponent<GraphicRaycaster>();
        return screen;
    }

    private static Text Label( Component parent, string name, string text = "" )
    {
        // text is empty until the screen's code writes it.
        Text label = Add<Text>( Child( parent.gameObject, name ) );
        label.text = text;
        return label;
    }

    private static Button Btn( Component parent, string name, params object[] calls )
    {
        // The pairs become persistent listeners of m_OnClick, run in order on each click. With no
        // pairs the button does nothing until a listener is added, as the potion buttons get
        // theirs in BuildGameplay.
        return Add<Button>( Child( parent.gameObject, name ), "m_OnClick", ButtonEvent( calls ) );
    }

    private static Button.ButtonClickedEvent ButtonEvent( object[] calls )
    {
        // Built like Event but as Button.ButtonClickedEvent, the type m_OnClick holds.
        var e = new Button.ButtonClickedEvent();
        for( int i = 0; i < calls.Length; i += 2 )
            e.AddPersistentListener( (Object)calls[i], (string)calls[i + 1] );
        return e;
    }

    /// <summary>A ShowLoadingScene set up in the inspector: what to unload, load and show.</summary>
    private static ShowLoadingScene Loading( GameObject go, string[] unload, string[] load, string[] show, string mainActive, bool music )
    {
        // Without music, m_resourcesToLoad stays null.
        string[] resources = null;
        if( music )
            resources = System.Array.ConvertAll( s_music, path => "Galtevel/random/minor/4-4/140/" + path );
        // The lists are copied into new List<string>s, and the start and finish events are new and
        // empty.
        return Add<ShowLoadingScene>( go, "m_scenesToUnload", new List<string>( unload ), "m_scenesToLoad", new List<string>( load ),
            "m_scenesToShow", new List<string>( show ), "m_mainActiveScene", mainActive, "m_resourcesToLoad", resources,
            "m_onStartedLoading", new UnityEvent(), "m_onFinishedLoading", new UnityEvent() );
    }
    #endregion

    #region Persistent scene

    private static void BuildPersistent()
    {
        GameObject root = Child( null, "Persistent" );
        Add<PersistentScene>( root );
        Add<Manager>( Child( root, "SceneManager" ) );
        // These group names are played elsewhere by name: "notification" by the notification
        // overlay's PlaySound, "barricade_hit" by the barricade's m_impactSfx, and "victory" and
        // "defeat" by the gameplay scene's sounds.
        Add<MasterAudio>( Child( root, "MasterAudio" ), "m_soundGroups",
            Sounds( "victory", "defeat", "levelup", "notification", "barricade_hit" ) );
        // Two profiles: low end with no RAM or processor minimums and shadows off, high end from
        // 3072 RAM and 6 processors with all shadows.
        Add<FeatureSupport>( Child( root, "FeatureSupport" ), "m_deviceProfiles", new[]
        {
            Profile( EDeviceType.LowEnd, 0, 0, ShadowQuality.Disable ),
            Profile( EDeviceType.HighEnd, 3072, 6, ShadowQuality.All ),
        } );
        // Two zones of 2 and 3 days, five days in all, both with the same three enemy kinds.
        Add<ZonesManager>( Child( root, "ZonesManager" ), "m_zones", new[]
        {
            Zone( 2, "Melee", "Ranged", "Healer" ),
            Zone( 3, "Melee", "Ranged", "Healer" ),
        } );
        // Every QuestDef asset under that Resources path becomes a progressive quest.
        var quests = new List<QuestDef>( Resources.LoadAll<QuestDef>( "Definitions/Quests/Progressive" ) );
        // The IDs are ordered by the integer parsed from index 17 on, so a suffix of 10 comes
        // after 2, where an ordinal string sort would put it before. An ID shorter than 17
        // characters or with a non-numeric rest throws during the sort.
        quests.Sort( ( a, b ) => int.Parse( a.ID.Substring( 17 ) ).CompareTo( int.Parse( b.ID.Substring( 17 ) ) ) );
        Add<QuestsManager>( Child( root, "QuestsManager" ), "m_progressiveQuests", quests.ToArray() );
        Add<GameDataMain>( Child( root, "GameData" ) );

        // The splash: when its clip ends, its event shows the loading screen that opens the menus.
        GameObject splash = Child( root, "Splash" );
        // The splash unloads nothing, loads the eight menu and dialog scenes, shows MainMenu and
        // TopBar, sets no main active scene and preloads no music.
        Loading( splash, new string[0],
            new[] { TopBar, Notification, QuestsOverlay, Results, LevelUp, RewardedVideo, PauseMenu, MainMenu },
            new[] { MainMenu, TopBar }, null, false );
        var animation = splash.AddComponent<Animation>();
        // Animation events call the named method on components of the animated object, so the
        // "Show" event at 0.5 s reaches the ShowLoadingScene added to the splash just above.
        animation.AddClip( AnimClip( "splash", 0.5f, WrapMode.Once, "Show", 0.5f ), "splash" );
        // animation.clip is the default clip, the one Animation plays on its own when it starts.
        animation.clip = animation.GetClip( "splash" );
    }

    private static DeviceProfile Profile( EDeviceType type, int minRAM, int minCPU, ShadowQuality shadows )
    {
        var profile = new DeviceProfile();
        Host.SetField( profile, "m_deviceType", type );
        // Both profiles list no devices and no supported features.
        Host.SetField( profile, "m_devices", new string[0] );
        Host.SetField( profile, "m_minRAM", minRAM );
        Host.SetField( profile, "m_minPocessorsCount", minCPU );
        Host.SetField( profile, "m_shadowQuality", shadows );
        Host.SetField( profile, "m_supportedFeatures", new EFeatureType[0] );
        return profile;
    }

    /// <summary>A zone of some days with these enemies; its last day is the boss's.</summary>
    private static ZonesManager.Zone Zone( int days, params string[] enemies )
    {
        var zone = new ZonesManager.Zone();
        // Each kind name goes through GetEnemy, so zones share the cached prefabs instead of
        // building their own.
        Host.SetField( zone, "m_enemies", System.Array.ConvertAll( enemies, GetEnemy ) );
        // Every zone gets the one cached "Boss" prefab as its only boss.
        Host.SetField( zone, "m_bosses", new[] { GetEnemy( "Boss" ) } );
        Host.SetField( zone, "m_days", days );
        return zone;
    }
    #endregion

    #region Menus, overlays and dialogs

    private static void BuildMainMenu()
    {
        UIScreen menu = Screen<UIScreen>( "MainMenu" );
        // The menu music gets two 30-second clips.
        var guitar = Add<RandomGuitar>( Child( menu.gameObject, "Music" ), "m_clips", new[] { Clip( "guitar_1", 30f ), Clip( "guitar_2", 30f ) } );
        // The music object is what the menu's SceneController activates.
        Host.SetField( menu.GetComponent<SceneController>(), "m_objectsToActivate", new[] { guitar.gameObject } );
        GameObject play = Child( menu.gameObject, "PlayLoading" );
        // Unloads nothing, then loads and shows the gameplay scene, makes it the active scene and
        // preloads the battle music.
        Loading( play, new string[0], new[] { GameplayScene }, new[] { GameplayScene }, GameplayScene, true );
        var closeTopBar = Add<CloseScene>( play, "m_sceneName", TopBar );
        // A click closes the menu, closes the top bar through CloseScene, then shows the loading
        // screen, in that order; StartBattle in User.cs presses this button by the name "Play".
        Btn( menu, "Play", menu, "Close", closeTopBar, "Close", play.GetComponent<ShowLoadingScene>(), "Show" );
    }

    private static void BuildTopBar()
    {
        Overlay_TopBar bar = Screen<Overlay_TopBar>( "TopBar" );
        // Each of the five values gets its own label, filled in by Overlay_TopBar.
        Host.SetField( bar, "m_levelText", Label( bar, "Level" ) );
        Host.SetField( bar, "m_experienceText", Label( bar, "Experience" ) );
        Host.SetField( bar, "m_attributePointsText", Label( bar, "AttributePoints" ) );
        Host.SetField( bar, "m_softCurrencyText", Label( bar, "Gold" ) );
        Host.SetField( bar, "m_hardCurrencyText", Label( bar, "Crystals" ) );
    }

    private static void BuildNotification()
    {
        Overlay_Notification overlay = Screen<Overlay_Notification>( "Notification" );
        GameObject panel = Child( overlay.gameObject, "Panel" );
        Add<Overlay_Notification>( overlay.gameObject, "m_titleText", Label( panel.transform, "Title" ),
            "m_descriptionText", Label( panel.transform, "Description" ), "m_image", Add<Image>( Child( panel, "Image" ) ),
            "m_panel", panel, "m_timeToStay", 2f,
            "m_playSound", Add<RENNOTIA.Audio.PlaySound>( Child( overlay.gameObject, "Sound" ), "m_audioName", "notification",
                "m_spawnMode", MasterAudio.SoundSpawnLocationMode.MasterAudioLocation ) );
    }

    private static void BuildResults()
    {
        Dialog_GameplayResults dialog = Screen<Dialog_GameplayResults>( "Results" );
        GameObject ui = Child( dialog.gameObject, "UI" );
        GameObject success = Child( ui, "Success" );
        GameObject failure = Child( ui, "Failure" );
        GameObject skip = Btn( ui.transform, "Skip", dialog, "SkipStats" ).gameObject;
        // Fills the dialog that Screen added. PlayDay reads the Title, Kills, Experience, Gold and
        // Crystals labels by name, and ResultsCounted waits until Success or Failure is active.
        Add<Dialog_GameplayResults>( dialog.gameObject, "m_statTweenDuration", 1f,
            "m_titleText", Label( ui.transform, "Title" ), "m_killsText", Label( ui.transform, "Kills" ),
            "m_expText", Label( ui.transform, "Experience" ), "m_softCurrencyText", Label( ui.transform, "Gold" ),
            "m_hardCurrencyText", Label( ui.transform, "Crystals" ), "m_successDialog", success, "m_failureDialog", failure,
            "m_skipText", Label( ui.transform, "SkipHint", "Tap to skip" ).gameObject, "m_skipButton", skip, "m_UI", ui );
        foreach( GameObject panel in new[] { success, failure } )
        {
            // Continue restarts the game and Menu quits to the menu; PlayDay presses Menu when the
            // results are counted.
            Btn( panel.transform, "Continue", dialog, "RestartGame" );
            Btn( panel.transform, "Menu", dialog, "QuitGame" );
            Button ad = Btn( panel.transform, "Video", dialog, "ShowRewardedVideo" );
            // The prefix picks the matching fields, e.g. success gives "m_successRewardedAdButton"
            // and "m_successRewardedAdText".
            string prefix = panel == success ? "m_success" : "m_failure";
            Host.SetField( dialog, prefix + "RewardedAdButton", ad.gameObject );
            Host.SetField( dialog, prefix + "RewardedAdText", Label( ad, "Amount" ) );
        }
    }

    private static void BuildLevelUp()
    {
        Dialog_LevelUp dialog = Screen<Dialog_LevelUp>( "LevelUp" );
        GameObject current = Child( dialog.gameObject, "CurrentRewards" );
        GameObject next = Child( dialog.gameObject, "NextRewards" );
        var rewards = new List<Dialog_LevelUp.Reward>();
        string[] unlocks = { "Attribute point", "Potions", "Spells", "Second bow" };
        // One reward for each of levels 2 to 5, with unlocks[level - 2] as its text: level 2 gets
        // "Attribute point", level 5 "Second bow".
        for( int level = 2; level <= 5; level++ )
        {
            var reward = new Dialog_LevelUp.Reward();
            Host.SetField( reward, "m_levelRequired", level );
            // Every reward label starts under the current rewards grid; the next rewards grid
            // starts empty.
            Host.SetField( reward, "m_rewardObjects", new[] { Label( current.transform, "Reward" + level, unlocks[level - 2] ).gameObject } );
            rewards.Add( reward );
        }
        // The "Level" and "Title" labels are read by name in CountResults, which writes them to
        // the log.
        Add<Dialog_LevelUp>( dialog.gameObject, "m_playerLevel", Label( dialog, "Level" ), "m_title", Label( dialog, "Title" ),
            "m_currentRewardsGrid", current.transform, "m_nextRewardsGrid", next.transform, "m_rewards", rewards.ToArray() );
        // The level's count-up starts once the dialog is up.
        Host.SetField( dialog.GetComponent<SceneController>(), "m_onShowComplete", Event( dialog, "OnPlayerLevelAnimationStart" ) );
        // CountResults presses this Continue each time the level-up dialog shows.
        Btn( dialog, "Continue", dialog, "Close" );
    }

    private static void BuildRewardedVideo()
    {
        Dialog_RewardedVideo dialog = Screen<Dialog_RewardedVideo>( "RewardedVideo" );
        GameObject watch = Child( dialog.gameObject, "WatchButtons" );
        GameObject received = Child( dialog.gameObject, "ReceivedButtons" );
        GameObject reward = Child( dialog.gameObject, "Reward" );
        Btn( watch.transform, "Watch", dialog, "WatchRewardedVideo" );
        Btn( watch.transform, "NoThanks", dialog, "Close" );
        Btn( received.transform, "Ok", dialog, "Close" );
        // WatchButtons offer the video, ReceivedButtons close the dialog once the reward is given;
        // InputBlocker is an empty child.
        Add<Dialog_RewardedVideo>( dialog.gameObject, "m_descriptionText", Label( dialog, "Description" ),
            "m_watchVideoButtons", watch, "m_receivedRewardButtons", received, "m_inputBlocker", Child( dialog.gameObject, "InputBlocker" ),
            "m_hardCurrencyReward", reward, "m_hardCurrencyAmount", Label( reward.transform, "Amount" ) );
    }

    private static void BuildPauseMenu()
    {
        Dialog_PauseMenu dialog = Screen<Dialog_PauseMenu>( "PauseMenu" );
        // Resume closes the dialog, Restart and Quit go through the dialog's own methods.
        Btn( dialog, "Resume", dialog, "Close" );
        Btn( dialog, "Restart", dialog, "RestartGame" );
        Btn( dialog, "Quit", dialog, "QuitGame" );
    }
    #endregion

    #region Gameplay scene

    /// <summary>
    /// The battlefield: the barricade at z 0 with the ranger behind it, enemies coming from z 25 to
    /// 29, the camera above the barricade looking down the field.
    /// </summary>
    private static void BuildGameplay()
    {
        GameObject root = Child( null, "Gameplay" );
        var scene = Add<SceneBase>( root );

        GameObject cameraObject = Child( root, "Camera", 0f, 7f, -7f );
        // The MainCamera tag is what Camera.main finds, and TapAt in User.cs uses Camera.main to
        // turn enemy positions into taps.
        cameraObject.tag = "MainCamera";
        // Placed 7 up and 7 behind the barricade and turned to look at (0, 0, 12).
        cameraObject.transform.LookAt( new Vector3( 0f, 0f, 12f ) );
        Add<Camera>( cameraObject );
        var gameplayCamera = Add<GameplayCamera>( cameraObject );

        GameObject barricade = Child( root, "Barricade" );
        // The impact sound is the "barricade_hit" group of the persistent MasterAudio; the break
        // sound has its own group on the barricade.
        Add<Barricade>( barricade, "m_impactSfx", "barricade_hit", "m_impactPFX", Pfx( "ImpactPfx" ),
            "m_soundGroup", Add<DynamicSoundGroupCreator>( barricade, "m_soundGroups", Sounds( "barricade_break" ) ) );
        GameObject player = Child( root, "Ranger", 0f, 0f, -1f );
        player.tag = "Player";
        // The bow sits 2 above the ranger, and Arrow() with no effects is the plain cached "Arrow"
        // prefab.
        var shooting = Add<PlayerShooting>( player, "m_bow", Child( player, "Bow", 0f, 2f, 0f ).transform, "m_projectilePrefab", Arrow() );
        var ranger = Add<Player>( player, "m_barricade", barricade.GetComponent<Barricade>(), "m_shooting", shooting );

        GameObject battlefield = Child( root, "Battlefield", 0f, 0f, 15f );
        // A 30-long box centred at z 15, so the field runs from z 0 to 30.
        var area = Add<BoxCollider>( battlefield, "m_Size", new Vector3( 10f, 1f, 30f ) );
        GameObject spawner = Child( root, "EnemySpawner", 0f, 0f, 27f );
        Add<BoxCollider>( spawner, "m_Size", new Vector3( 8f, 1f, 4f ) );
        // The target is an empty object at the gameplay root's origin; the boss timing values are
        // 30, 10 and 10.
        var enemySpawner = Add<EnemySpawner>( spawner, "m_targetPosition", Child( root, "Target" ).transform, "m_bossSpawnedTime", 30,
            "m_bossWaveStartTime", 10f, "m_bossWaveSpawnTime", 10f );

        GameObject canvas = Child( root, "EnemyUI" );
        Add<Canvas>( canvas );
        // Adding a Canvas turns the object's Transform into a RectTransform, which is what
        // GetComponent finds here.
        var projectiles = Add<ProjectilesManager>( Child( root, "Projectiles" ), "m_enemyUICanvas", canvas.GetComponent<RectTransform>() );
        var loots = Add<LootsManager>( Child( root, "Loots" ), "m_lootPrefab", Pfx( "LootPfx" ) );
        var generator = Add<LevelDataGenerator>( Child( root, "LevelData" ), "m_maxSpawnAtOncePct", 25f, "m_maxSpawnTime", 3f );
        var music = Add<MedievalBattleMusic>( Child( root, "Music" ) );
        var victory = Add<RENNOTIA.Audio.PlaySound>( Child( root, "VictorySound" ), "m_audioName", "victory" );
        var defeat = Add<RENNOTIA.Audio.PlaySound>( Child( root, "DefeatSound" ), "m_audioName", "defeat" );
        // Shows the top bar and the results dialog together.
        var showResults = Add<ShowScenes>( Child( root, "ShowResults" ), "m_sceneNames", new[] { TopBar, Results } );
        // Restart unloads the gameplay scene, then loads and shows it again, makes it active and
        // preloads the music.
        var restart = Loading( Child( root, "RestartLoading" ), new[] { GameplayScene }, new[] { GameplayScene },
            new[] { GameplayScene }, GameplayScene, true );
        // Quit unloads the gameplay scene, loads nothing and shows the menu and top bar, with no
        // main active scene.
        var quit = Loading( Child( root, "QuitLoading" ), new[] { GameplayScene }, new string[0], new[] { MainMenu, TopBar }, null, false );

        GameObject managerObject = Child( root, "GameManager" );
        // Added before its fields are built, because its restart and quit events call OnEndProcess
        // on the manager itself.
        var manager = managerObject.AddComponent<GameManager>();
        // Within each event the listeners run in the order listed: the music stops before the
        // victory or defeat sound plays and before the results show.
        object[] fields =
        {
            "m_delayResultsScreen", 1.5f, "m_player", ranger, "m_levelDataGenerator", generator, "m_mainCamera", gameplayCamera,
            "m_battlefieldArea", area, "m_musicComposer", music, "m_enemySpawner", enemySpawner,
            "m_projectilesManager", projectiles, "m_lootsManager", loots, "m_showGameplayLoadingScene", restart,
            "m_onGameStarted", Event( music, "StartPlaying", music, "PlayBattleMusic" ),
            "m_onGameSuccess", Event( music, "StopPlaying", victory, "Play", showResults, "Show" ),
            "m_onGameFailed", Event( music, "StopPlaying", defeat, "Play", showResults, "Show" ),
            "m_onGameRestart", Event( manager, "OnEndProcess", restart, "Show" ),
            "m_onGameQuit", Event( manager, "OnEndProcess", music, "StopPlaying", quit, "Show" ),
        };
        for( int i = 0; i < fields.Length; i += 2 )
            Host.SetField( manager, (string)fields[i], fields[i + 1] );

        // The battle starts once the loading screen has shown the battlefield.
        Host.SetField( scene.GetComponent<SceneController>(), "m_onShowComplete", Event( manager, "StartNewGame" ) );

        // The battle screen: the pause button and a potion button a slot.
        GameObject hud = Child( root, "BattleHUD" );
        Add<Canvas>( hud );
        Add<GraphicRaycaster>( hud );
        var showPause = Add<ShowScene>( hud, "m_sceneName", PauseMenu );
        // A click pauses the game first, then shows the pause menu scene.
        Btn( hud.transform, "Pause", manager, "PauseGame", showPause, "Show" );
        // One button per potion slot, named Potion0, Potion1 and so on, each bound to UsePotion
        // with its own slot number.
        for( int slot = 0; slot < GameDataInventory.POTION_SLOTS; slot++ )
            Btn( hud.transform, "Potion" + slot ).onClick.AddPersistentListener( ranger, "UsePotion", slot );
    }
    #endregion
}
