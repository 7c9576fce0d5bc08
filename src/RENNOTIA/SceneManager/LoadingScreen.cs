/*
 * Runs a queued load job while the screen is visible. PrepareLoading stores a LoadingScreenData
 * request, and loading starts at once if the screen is shown, or otherwise when it next starts
 * showing. The coroutine unloads scenes, loads resource folders into a static cache, and loads
 * scenes one by one. It then closes the screen or waits for a dismissal. Closing is refused
 * mid-load; once allowed, it shows the requested scenes and clears the request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace RENNOTIA.SceneManager
{
    public class LoadingScreen : UIScreen
    {
        /// <summary>
        /// Designer-set events fired on every load; the per-request callbacks further down come
        /// from LoadingScreenData instead.
        /// </summary>
        [SerializeField] private UnityEvent m_onStartedLoading;
        [SerializeField] private UnityEvent m_onFinishedLoading;

        private string[] m_scenesToLoad;
        private string[] m_scenesToUnload;
        private string[] m_scenesToShow;
        private string[] m_resourcesToLoad;
        private string m_mainActiveSceneName;
        private bool m_unloadAllScenes;
        private bool m_keepResources;
        
        private UnityEvent m_onStartedLoadingCallback;
        private UnityEvent m_onFinishedLoadingCallback;
        private bool m_waitForUserInput;
        private bool m_manualDismiss;
        /// <summary>
        /// m_prepared means a request is stored and not yet consumed; m_loading is true only while
        /// the coroutine runs, and it blocks new requests and closing.
        /// </summary>
        private bool m_prepared;
        private bool m_loading;

        /// <summary>
        /// Static, so GetResource reads it from anywhere; keyed by the path given to
        /// Resources.LoadAll and emptied at the start of each load unless the request keeps
        /// resources.
        /// </summary>
        private static Dictionary<string, UnityEngine.Object[]> s_loadedResources = new Dictionary<string, UnityEngine.Object[]>();

        public bool IsLoading { get { return m_loading; } }

        #region Public Methods

        [HideInInspector]
        public override void OnShowStart()
        {
            base.OnShowStart();
            StartLoading();
        }

        protected virtual void OnLoadingScenesStarted()
        {
            if( m_onStartedLoading != null )
                m_onStartedLoading.Invoke();
        }

        /// <summary>
        /// Ignored while a load runs; if the screen is not shown yet, the stored request waits for
        /// OnShowStart to start it.
        /// </summary>
        public void PrepareLoading( LoadingScreenData data )
        {
            if( m_loading )
                return;

            m_scenesToLoad = data.ScenesToLoad;
            m_scenesToUnload = data.ScenesToUnload;
            m_unloadAllScenes = data.UnloadAllScenes;
            m_onStartedLoadingCallback = data.OnStartedLoading;
            m_onFinishedLoadingCallback = data.OnFinishedLoading;
            m_waitForUserInput = data.WaitForUserInput;
            m_manualDismiss = data.ManualDismiss;
            m_scenesToShow = data.ScenesToShow;
            m_mainActiveSceneName = data.MainActiveScene;
            m_resourcesToLoad = data.ResourcesToLoad;
            m_keepResources = data.KeepResources;

            m_prepared = true;

            if( IsShown )
                StartLoading();
        }

        /// <summary>
        /// Does nothing while loading. Otherwise it hides the screen and shows each requested
        /// scene, passing true only for the name equal to the main active scene. For example,
        /// scenes {A, B} with main B give ShowScene(A, false) then ShowScene(B, true). The request
        /// is then cleared.
        /// </summary>
        public override void Close( Action onClosed = null )
        {
            if( m_loading )
                return;
            
            base.Close( onClosed );
            
            if( m_scenesToShow != null )
            {
                for( int i = 0; i < m_scenesToShow.Length; i++ )
                {
                    if( m_mainActiveSceneName != null && m_scenesToShow[i] == m_mainActiveSceneName )
                    {
                        Manager.ShowScene( m_scenesToShow[i], true );
                    }
                    else
                    {
                        Manager.ShowScene( m_scenesToShow[i], false );                    
                    }
                }
            }

            Reset();
        }

        /// <summary>
        /// Input is blocked before the coroutine starts, and StopAllCoroutines drops any earlier
        /// run still on this component.
        /// </summary>
        private void StartLoading()
        {
            if( m_loading || !m_prepared )
                return;
            
            OnLoadingScenesStarted();
            SetInteractable( false );
            
            m_loading = true;
            if( m_prepared )
            {
                StopAllCoroutines();
                StartCoroutine( StartLoadingCoroutine() );
            }
        }

        /// <summary>
        /// Clearing m_prepared means a later show does not reload until PrepareLoading is called
        /// again.
        /// </summary>
        private void Reset()
        {
            m_scenesToLoad = null;
            m_scenesToUnload = null;
            m_unloadAllScenes = false;
            m_onStartedLoadingCallback = null;
            m_waitForUserInput = false;
            m_scenesToShow = null;
            m_resourcesToLoad = null;
            m_keepResources = false;
            m_mainActiveSceneName = null;

            m_prepared = false;
        }
        #endregion

        #region Coroutines
        /// <summary>
        /// Fixed order: drop cached resources, unload scenes, load resources, then load scenes,
        /// each scene awaited before the next.
        /// </summary>
        private IEnumerator StartLoadingCoroutine()
        {
            if( m_onStartedLoadingCallback != null )
                m_onStartedLoadingCallback.Invoke();

            // unload resources
            if( !m_keepResources )
            {
                s_loadedResources.Clear();
                Resources.UnloadUnusedAssets();
            }

            // unload scenes
            if( m_unloadAllScenes )
            {
                // UnloadAllScenes takes precedence; the explicit unload list is used only when it
                // is false.
                yield return Manager.Instance.UnloadAllScenesCoroutine();
            }
            else if( m_scenesToUnload != null )
            {
                for( int i = 0; i < m_scenesToUnload.Length; i++ )
                    yield return Manager.Instance.UnloadSceneCoroutine( m_scenesToUnload[i] ); 
            }
            
            // load resources
            if( m_resourcesToLoad != null )
            {
                for( int i = 0; i < m_resourcesToLoad.Length; i++ )
                {
                    UnityEngine.Object[] loadedObject = Resources.LoadAll( m_resourcesToLoad[i] );
                   // LoadAll still runs for a path already cached, but the array cached first is
                   // kept.
                   if( !s_loadedResources.ContainsKey( m_resourcesToLoad[i] ) )
                        s_loadedResources.Add( m_resourcesToLoad[i], loadedObject );
                }
            }

            // load scenes
            if( m_scenesToLoad != null )
            {
                for( int i = 0; i < m_scenesToLoad.Length; i++ )
                    yield return Manager.Instance.LoadSceneCoroutine( m_scenesToLoad[i] ); 
            }

            // Must be cleared before the Close call below, because Close returns early while
            // m_loading is true.
            m_loading = false;
            // With manual dismiss, the serialized finished event is skipped and the screen stays
            // up, non-interactable, until something calls Close.
            if( !m_manualDismiss )
            {
                if( m_onFinishedLoading != null )
                    m_onFinishedLoading.Invoke();

                // Waiting for input leaves the screen open and re-enables its controls so the user
                // can dismiss it.
                if( !m_waitForUserInput )
                {
                    Close();

                }
                else
                {
                    SetInteractable( true );
                }
            }
            
            // The per-request finished callback fires in every case, after any close has begun.
            if( m_onFinishedLoadingCallback != null )
                m_onFinishedLoadingCallback.Invoke();
        }
        #endregion

        #region Static
        /// <summary>
        /// Returns the cached objects for a path, or null when the ID is null, empty or not cached.
        /// </summary>
        public static UnityEngine.Object[] GetResource( string resourceID )
        {
            if( string.IsNullOrEmpty( resourceID ) )
                return null;

            UnityEngine.Object[] obj;
            if( s_loadedResources.TryGetValue( resourceID, out obj ) )
                return obj;
            
            return null;
        }
        #endregion
    }
}
