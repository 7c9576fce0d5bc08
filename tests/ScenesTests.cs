/*
 * Builds a minimal scene setup of its own: it registers scene factories with Host and loads a
 * persistent scene that creates the Manager. It then drives scene components and the loading
 * screen while advancing time with Host.Run. The Manager exists only after
 * PersistentSceneWithManager has run, so every test calls that first.
 */
using System.Collections.Generic;
using RENNOTIA.SceneManager;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Scenes shown, closed, loaded and unloaded, and the loading screen's load then show.</summary>
public class ScenesTests : EngineTest
{
    private static T Screen<T>( string name ) where T : SceneBase
    {
        // Each registered scene builds one root object carrying the requested SceneBase subtype.
        var root = new GameObject( name );
        return root.AddComponent<T>();
    }

    /// <summary>A screen whose SceneController plays show and hide clips of the given length.</summary>
    private static void AnimatedScreen( string name, float clipLength )
    {
        var root = new GameObject( name );
        var animation = root.AddComponent<Animation>();
        var show = new AnimationClip { name = "Show", length = clipLength };
        var hide = new AnimationClip { name = "Hide", length = clipLength };
        // Sets the clips into the Animation's private list, so both clips last clipLength and
        // showing or hiding takes that long.
        Host.SetField( animation, "m_Animations", new[] { show, hide } );
        root.AddComponent<UIScreen>();
        // This relies on the UIScreen just added having put a SceneController on the root, since
        // GetComponent is called right after it.
        Host.SetField( root.GetComponent<SceneController>(), "m_animation", animation );
    }

    private static void PersistentSceneWithManager()
    {
        Host.RegisterScene( "s_loading_screen", () => Screen<LoadingScreen>( "LoadingScreen" ) );
        // Of the registered scenes, only the menu animates, with 0.5-second show and hide clips;
        // the others have no animation set up here.
        Host.RegisterScene( "s_menu", () => AnimatedScreen( "Menu", 0.5f ) );
        Host.RegisterScene( "s_shop", () => Screen<UIScreen>( "Shop" ) );
        Host.RegisterScene( "s_persistent", () =>
        {
            Screen<PersistentScene>( "Persistent" );
            new GameObject( "Manager" ).AddComponent<Manager>();
        } );
        // Loading s_persistent additively runs its factory, which creates the persistent scene and
        // the Manager that the tests use.
        SceneManager.LoadScene( "s_persistent", LoadSceneMode.Additive );
    }

    [Fact]
    public void LoadingScreenLoadsResourcesAndScenesThenShowsTheChosenOnes()
    {
        PersistentSceneWithManager();
        var finished = new UnityEvent();
        int finishedCount = 0;
        finished.AddListener( () => finishedCount++ );
        New<ShowLoadingScene>( "Start", "m_scenesToLoad", new List<string> { "s_menu", "s_shop" }, "m_scenesToUnload", new List<string>(),
            "m_scenesToShow", new List<string> { "s_menu", "s_shop" }, "m_mainActiveScene", "s_menu",
            "m_resourcesToLoad", new[] { "Definitions/Potions" }, "m_onFinishedLoading", finished ).Show();

        // Everything happens while time is advanced, and RunUntil stops as soon as the menu is
        // shown or after 5 seconds.
        Assert.True( Host.RunUntil( () => Manager.IsSceneShown( "s_menu" ), 5f ) );
        Assert.Equal( 1, finishedCount );
        Assert.True( Manager.IsSceneShown( "s_shop" ) );
        Assert.False( Manager.IsSceneShown( "s_loading_screen" ) );
        Assert.Equal( "s_menu", SceneManager.GetActiveScene().name );
        // The resource path loaded by the loading screen yields 2 assets, which can be read back
        // through LoadingScreen.GetResource.
        Assert.Equal( 2, LoadingScreen.GetResource( "Definitions/Potions" ).Length );
    }

    [Fact]
    public void ComponentsShowCloseLoadAndUnloadThroughTheSceneAnimations()
    {
        PersistentSceneWithManager();
        var loaded = new UnityEvent();
        var unloaded = new UnityEvent();
        var calls = new List<string>();
        loaded.AddListener( () => calls.Add( "loaded" ) );
        unloaded.AddListener( () => calls.Add( "unloaded" ) );
        var buttons = new GameObject( "Buttons" );
        Add<LoadScene>( buttons, "m_sceneName", "s_menu", "m_onLoaded", loaded ).Load();
        Host.Run( 0.1f );
        Assert.Equal( new[] { "loaded" }, calls );

        Add<ShowScene>( buttons, "m_sceneName", "s_menu" ).Show();
        // Showing plays the 0.5-second Show clip, so the menu is not shown right away but is shown
        // 0.6 seconds later.
        Assert.False( Manager.IsSceneShown( "s_menu" ) );
        Host.Run( 0.6f );
        Assert.True( Manager.IsSceneShown( "s_menu" ) );

        bool closed = false;
        // The callback given to Show fires only when the later close finishes: it has not fired
        // 0.2 seconds into the 0.5-second Hide clip, and it has fired at 0.6 seconds.
        Manager.GetSceneByName( "s_menu" ).SceneController.Show( () => closed = true );
        Add<CloseScene>( buttons, "m_sceneName", "s_menu" ).Close();
        Host.Run( 0.2f );
        Assert.False( closed );
        Host.Run( 0.4f );
        Assert.True( closed );
        Assert.False( Manager.IsSceneShown( "s_menu" ) );

        Add<UnloadScene>( buttons, "m_sceneName", "s_menu", "m_onUnloaded", unloaded ).Unload();
        Host.Run( 0.1f );
        Assert.Equal( new[] { "loaded", "unloaded" }, calls );
        Assert.False( SceneManager.GetSceneByName( "s_menu" ).isLoaded );
    }

    [Fact]
    public void ManualDismissKeepsTheLoadingScreenUpUntilItIsClosed()
    {
        PersistentSceneWithManager();
        // With ManualDismiss set, loading finishes within a second, but the loading screen stays
        // up and the shop stays hidden.
        Manager.ShowLoadingScene( new LoadingScreenData { ScenesToLoad = new[] { "s_shop" }, ScenesToShow = new[] { "s_shop" }, ManualDismiss = true } );
        Host.Run( 1f );
        var screen = (LoadingScreen)Manager.GetSceneByName( "s_loading_screen" );
        Assert.False( screen.IsLoading );
        Assert.True( screen.IsShown );
        Assert.False( Manager.IsSceneShown( "s_shop" ) );

        bool closed = false;
        var onClosed = new UnityEvent();
        onClosed.AddListener( () => closed = true );
        // Closing the loading screen fires m_onClosed, shows the waiting scenes and hides the
        // screen.
        New<CloseLoadingScene>( "Continue", "m_onClosed", onClosed ).Close();
        Host.Run( 0.1f );
        Assert.True( closed );
        Assert.True( Manager.IsSceneShown( "s_shop" ) );
        Assert.False( screen.IsShown );
    }
}
