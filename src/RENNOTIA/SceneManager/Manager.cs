using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;

namespace RENNOTIA.SceneManager
{
    /// <summary>
    /// Loads and unloads scenes additively by name, and shows and closes them through the
    /// SceneController of the SceneBase each scene holds on its root objects. Lives in the
    /// persistent scene; the static calls go through its single instance.
    /// </summary>
    public class Manager : MonoBehaviour 
    {
        private const string LOADING_SCENE_NAME = "s_loading_screen";

        private static Manager s_instance;

        /// <summary>
        /// Scenes loaded through LoadSceneCoroutine, in loading order. UnloadAllScenesCoroutine
        /// unloads the ones that are not persistent.
        /// </summary>
        private List<string> m_loadedScenes = new List<string>();
        private HashSet<string> m_scenesLoading = new HashSet<string>();

        public static Manager Instance { get { return s_instance; } }

        #region MonoBehaviour

        private void Awake()
        {
            s_instance = this;
        }

        #endregion

        #region Static Methods

        public static void ShowScene( string sceneName )
        {
            ShowScene( sceneName, null, false );
        }

        /// <summary>
        /// onClosed runs once this showing of the scene has closed.
        /// </summary>
        public static void ShowScene( string sceneName, Action onClosed )
        {
            ShowScene( sceneName, onClosed, false );
        }

        /// <summary>
        /// mainActive makes the scene the engine's active scene, the one new objects are created in.
        /// </summary>
        public static void ShowScene( string sceneName, bool mainActive )
        {
            ShowScene( sceneName, null, mainActive );
        }

        /// <summary>
        /// Goes through SceneBase.Close, so a scene that blocks closing (a loading screen still
        /// loading) stays up.
        /// </summary>
        public static void CloseScene( string sceneName )
        {
            SceneBase scene = GetSceneByName( sceneName );
            if( scene == null )
            {
                Debug.LogWarning( "[SceneManager] Cannot close scene " + sceneName + ": it is not loaded." );
                return;
            }

            scene.Close();
        }

        public static bool IsSceneShown( string sceneName )
        {
            SceneBase scene = GetSceneByName( sceneName );
            return scene != null && scene.IsShown;
        }

        /// <summary>
        /// The SceneBase on the root objects of the loaded scene of that name, or null when the
        /// scene is not loaded or holds none.
        /// </summary>
        public static SceneBase GetSceneByName( string sceneName )
        {
            Scene scene = UnitySceneManager.GetSceneByName( sceneName );
            if( !scene.isLoaded )
                return null;

            GameObject[] roots = scene.GetRootGameObjects();
            for( int i = 0; i < roots.Length; i++ )
            {
                SceneBase sceneBase = roots[i].GetComponentInChildren<SceneBase>( true );
                if( sceneBase != null )
                    return sceneBase;
            }

            return null;
        }

        /// <summary>
        /// onLoaded is invoked once the scene has loaded and its SceneBase has been told.
        /// </summary>
        public static void LoadScene( string sceneName, UnityEvent onLoaded )
        {
            s_instance.StartCoroutine( s_instance.RunThenInvoke( s_instance.LoadSceneCoroutine( sceneName ), onLoaded ) );
        }

        public static void UnloadScene( string sceneName, UnityEvent onUnloaded )
        {
            s_instance.StartCoroutine( s_instance.RunThenInvoke( s_instance.UnloadSceneCoroutine( sceneName ), onUnloaded ) );
        }

        /// <summary>
        /// Loads the loading screen scene if needed, hands it the data and shows it. The screen
        /// then does the loading itself.
        /// </summary>
        public static void ShowLoadingScene( LoadingScreenData data )
        {
            s_instance.StartCoroutine( s_instance.ShowLoadingSceneCoroutine( data ) );
        }

        /// <summary>
        /// Closes the loading screen, which then shows the scenes it was given. onClosed runs when
        /// it has closed.
        /// </summary>
        public static void CloseLoadingScene( Action onClosed )
        {
            GetSceneByName( LOADING_SCENE_NAME ).Close( onClosed );
        }

        #endregion

        #region Coroutines

        /// <summary>
        /// Does nothing for a scene already loaded.
        /// </summary>
        public IEnumerator LoadSceneCoroutine( string sceneName )
        {
            // A load of the same scene already under way is waited for, not repeated.
            while( m_scenesLoading.Contains( sceneName ) )
                yield return null;

            if( UnitySceneManager.GetSceneByName( sceneName ).isLoaded )
                yield break;

            AsyncOperation operation = UnitySceneManager.LoadSceneAsync( sceneName, LoadSceneMode.Additive );

            m_scenesLoading.Add( sceneName );
            while( !operation.isDone )
                yield return null;
            m_scenesLoading.Remove( sceneName );

            m_loadedScenes.Add( sceneName );

            SceneBase scene = GetSceneByName( sceneName );
            if( scene != null )
                scene.SceneController.OnLoaded();
        }

        /// <summary>
        /// Does nothing for a scene that is not loaded.
        /// </summary>
        public IEnumerator UnloadSceneCoroutine( string sceneName )
        {
            if( !UnitySceneManager.GetSceneByName( sceneName ).isLoaded )
                yield break;

            SceneBase scene = GetSceneByName( sceneName );
            if( scene != null )
                scene.SceneController.OnAboutToUnload();

            m_loadedScenes.Remove( sceneName );

            AsyncOperation operation = UnitySceneManager.UnloadSceneAsync( sceneName );
            while( !operation.isDone )
                yield return null;
        }

        /// <summary>
        /// Unloads, one after another, every scene loaded through this manager except persistent
        /// scenes and the loading screen, which runs this while it loads.
        /// </summary>
        public IEnumerator UnloadAllScenesCoroutine()
        {
            string[] sceneNames = m_loadedScenes.ToArray();
            for( int i = 0; i < sceneNames.Length; i++ )
            {
                SceneBase scene = GetSceneByName( sceneNames[i] );
                if( scene != null && ( scene.IsPersistentScene || scene is LoadingScreen ) )
                    continue;

                yield return UnloadSceneCoroutine( sceneNames[i] );
            }
        }

        #endregion

        #region Private Methods

        private static void ShowScene( string sceneName, Action onClosed, bool mainActive )
        {
            SceneBase scene = GetSceneByName( sceneName );
            if( scene == null )
            {
                Debug.LogWarning( "[SceneManager] Cannot show scene " + sceneName + ": it is not loaded." );
                return;
            }

            if( mainActive )
                UnitySceneManager.SetActiveScene( UnitySceneManager.GetSceneByName( sceneName ) );

            scene.SceneController.Show( onClosed );
        }

        private IEnumerator RunThenInvoke( IEnumerator routine, UnityEvent onDone )
        {
            yield return routine;

            if( onDone != null )
                onDone.Invoke();
        }

        private IEnumerator ShowLoadingSceneCoroutine( LoadingScreenData data )
        {
            yield return LoadSceneCoroutine( LOADING_SCENE_NAME );

            LoadingScreen loadingScreen = (LoadingScreen)GetSceneByName( LOADING_SCENE_NAME );
            loadingScreen.PrepareLoading( data );

            // A screen already up has started loading in PrepareLoading; showing it would run its
            // show stage again.
            if( !loadingScreen.IsShown )
                loadingScreen.SceneController.Show();
        }

        #endregion
    }
}
