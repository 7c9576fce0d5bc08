using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using RENNOTIA.SceneManager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// What the game's scenes hold, built the way the engine would: the persistent objects that start the
/// game's data, and small UI scenes loaded and shown through the game's scene Manager.
/// </summary>
public static class GameSetup
{
    /// <summary>Points the save folder at a new empty temp folder; returns the save file's path.</summary>
    public static string NewSaveFolder()
    {
        string folder = Path.Combine( Path.GetTempPath(), "game_tests", Guid.NewGuid().ToString( "N" ) );
        Directory.CreateDirectory( folder );
        Environment.SetEnvironmentVariable( "UNITY_PERSISTENT_DATA_PATH", folder );
        return Path.Combine( folder, "savegame.json" );
    }

    /// <summary>Writes a save file by hand, as an older build would have left it.</summary>
    public static void WriteSave( string path, Dictionary<string, string> values )
    {
        File.WriteAllText( path, System.Text.Json.JsonSerializer.Serialize( values ) );
    }

    /// <summary>The app is closed: every object goes, the save folder stays.</summary>
    public static void CloseApp()
    {
        Assert.Empty( Host.Exceptions );
        Host.Reset();
    }

    /// <summary>
    /// The persistent scene: scene Manager, Master Audio with the UI sounds, ZonesManager, QuestsManager
    /// (the progressive quests in order) and GameDataMain; frames run until the data is created.
    /// </summary>
    public static GameDataPlayer StartGame( params ZonesManager.Zone[] zones )
    {
        GameDataPlayer before = GameDataMain.PlayerData;
        Add<Manager>( new GameObject( "SceneManager" ) );
        Add<MasterAudio>( new GameObject( "MasterAudio" ), "m_soundGroups", new List<SoundGroupDefinition>
        {
            new SoundGroupDefinition { name = "notification", clips = new[] { AudioClip.Create( "ding", 500, 1, 1000, false ) } },
            new SoundGroupDefinition { name = "levelup", clips = new[] { AudioClip.Create( "fanfare", 2000, 1, 1000, false ) } },
        } );
        Add<ZonesManager>( new GameObject( "ZonesManager" ), "m_zones", zones.Length > 0 ? zones : new[] { Zone( 3, null ) } );
        Add<QuestsManager>( new GameObject( "QuestsManager" ), "m_progressiveQuests", ProgressiveQuests() );
        Add<GameDataMain>( new GameObject( "GameDataMain" ) );
        Assert.True( Host.RunUntil( () => GameDataMain.PlayerData != before, 1f ) );
        return GameDataMain.PlayerData;
    }

    public static ZonesManager.Zone Zone( int days, Enemy[] enemies, params Enemy[] bosses )
    {
        var zone = new ZonesManager.Zone();
        Host.SetField( zone, "m_days", days );
        Host.SetField( zone, "m_enemies", enemies );
        Host.SetField( zone, "m_bosses", bosses );
        return zone;
    }

    /// <summary>A melee enemy prefab of the given difficulty.</summary>
    public static Enemy EnemyPrefab( string name, int difficulty )
    {
        EnemyMelee enemy = null;
        Host.BuildPrefab( name, root => enemy = Add<EnemyMelee>( root, "m_difficultyScore", difficulty ) );
        return enemy;
    }

    /// <summary>The quest definitions in the order the QuestsManager's inspector lists them.</summary>
    public static QuestDef[] ProgressiveQuests()
    {
        return Resources.LoadAll<QuestDef>( "Definitions/Quests/Progressive" )
            .OrderBy( q => int.Parse( q.ID.Substring( "progressive_quest".Length ) ) ).ToArray();
    }

    /// <summary>
    /// Registers a UI scene whose root holds a raycaster and what build adds, loads it through the
    /// Manager and returns its scene component.
    /// </summary>
    public static T LoadScreen<T>( string sceneName, Action<GameObject> build ) where T : SceneBase
    {
        Host.RegisterScene( sceneName, () =>
        {
            var root = new GameObject( sceneName );
            root.AddComponent<GraphicRaycaster>();
            build( root );
        } );
        Manager.LoadScene( sceneName, null );
        Assert.True( Host.RunUntil( () => Manager.GetSceneByName( sceneName ) != null, 1f ) );
        return (T)Manager.GetSceneByName( sceneName );
    }

    /// <summary>The top bar overlay the quests and cheats refresh.</summary>
    public static Overlay_TopBar LoadTopBar()
    {
        return LoadScreen<Overlay_TopBar>( "s_topbar_overlay", root => Add<Overlay_TopBar>( root,
            "m_levelText", Child<Text>( root, "Level" ), "m_experienceText", Child<Text>( root, "XP" ),
            "m_attributePointsText", Child<Text>( root, "Points" ), "m_softCurrencyText", Child<Text>( root, "Gold" ),
            "m_hardCurrencyText", Child<Text>( root, "Crystals" ) ) );
    }

    /// <summary>The quest notification, staying for the given seconds.</summary>
    public static Overlay_Notification LoadNotification( float timeToStay )
    {
        return LoadScreen<Overlay_Notification>( "s_notification_overlay", root =>
        {
            var sound = Add<RENNOTIA.Audio.PlaySound>( Child<Transform>( root, "Sound" ).gameObject, "m_audioName", "notification",
                "m_spawnMode", MasterAudio.SoundSpawnLocationMode.MasterAudioLocation );
            GameObject panel = Child<Transform>( root, "Panel" ).gameObject;
            Add<Overlay_Notification>( root, "m_titleText", Child<Text>( panel, "Title" ), "m_descriptionText", Child<Text>( panel, "Description" ),
                "m_image", Child<Image>( panel, "Image" ), "m_panel", panel, "m_playSound", sound, "m_timeToStay", timeToStay );
        } );
    }

    /// <summary>
    /// The level-up dialog with one reward object for each of the given levels, and the show clip
    /// (played on scaled time) when one is given.
    /// </summary>
    public static Dialog_LevelUp LoadLevelUpDialog( int[] rewardLevels, AnimationClip showClip, out GameObject[] rewardObjects )
    {
        var objects = new GameObject[rewardLevels.Length];
        Dialog_LevelUp dialog = LoadScreen<Dialog_LevelUp>( "s_dialog_levelup", root =>
        {
            var rewards = new Dialog_LevelUp.Reward[rewardLevels.Length];
            for( int i = 0; i < rewards.Length; i++ )
            {
                objects[i] = Child<Transform>( root, "Reward" + rewardLevels[i] ).gameObject;
                rewards[i] = new Dialog_LevelUp.Reward();
                Host.SetField( rewards[i], "m_rewardObjects", new[] { objects[i] } );
                Host.SetField( rewards[i], "m_levelRequired", rewardLevels[i] );
            }
            Add<Dialog_LevelUp>( root, "m_playerLevel", Child<Text>( root, "Level" ), "m_title", Child<Text>( root, "Title" ),
                "m_currentRewardsGrid", Child<Transform>( root, "Current" ), "m_nextRewardsGrid", Child<Transform>( root, "Next" ), "m_rewards", rewards );
            if( showClip != null )
            {
                var animation = root.AddComponent<Animation>();
                animation.AddClip( showClip, "Show" );
                Add<SceneController>( root, "m_animation", animation, "m_ignoreTimeScale", false );
            }
        } );
        rewardObjects = objects;
        return dialog;
    }

    /// <summary>Adds a component with its inspector fields (name, value pairs) set before it wakes.</summary>
    public static T Add<T>( GameObject go, params object[] fields ) where T : Component
    {
        bool active = go.activeSelf;
        go.SetActive( false );
        T component = go.GetComponent<T>() ?? go.AddComponent<T>();
        for( int i = 0; i < fields.Length; i += 2 )
            Host.SetField( component, (string)fields[i], fields[i + 1] );
        go.SetActive( active );
        return component;
    }

    /// <summary>A child object holding a component of type T.</summary>
    public static T Child<T>( GameObject parent, string name ) where T : Component
    {
        var go = new GameObject( name );
        go.transform.SetParent( parent.transform );
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>A button under parent whose click calls the named method, as wired in the inspector.</summary>
    public static Button Button( GameObject parent, string name, UnityEngine.Object target, string method )
    {
        Button button = Child<Button>( parent, name );
        button.onClick.AddPersistentListener( target, method );
        return button;
    }
}
