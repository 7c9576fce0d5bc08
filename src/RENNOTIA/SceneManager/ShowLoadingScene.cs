/*
 * Inspector-facing builder for loading requests. Lists edited in the inspector or through the Add
 * and Clear methods are packed into a LoadingScreenData when Show is called, and that data is
 * handed to Manager. Scene lists are copied into new arrays, so later edits do not change a
 * request already sent. The resource array and the events are passed by reference.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace RENNOTIA.SceneManager
{
    public class ShowLoadingScene : MonoBehaviour 
    {
        [Header( "Events" )]
        [SerializeField] private UnityEvent m_onStartedLoading;
        [SerializeField] private UnityEvent m_onFinishedLoading;

        [Header( "Scenes" )]
        [SerializeField] private List<string> m_scenesToLoad;
        [SerializeField] private List<string> m_scenesToUnload;
        [SerializeField] private List<string> m_scenesToShow;
        [SerializeField][Tooltip("What is the main active scene?")] private string m_mainActiveScene;
        [SerializeField] private bool m_unloadAllScenes = false;

        [Header( "Settings" )]
        [SerializeField] private bool m_waitForUserInput;
        [SerializeField][Tooltip("Set true, if loading screen needs to be manually dismissed")] private bool m_manualDismiss = false;

        [Header( "Resources" )]
        [SerializeField] private string[] m_resourcesToLoad;
        [SerializeField] private bool m_keepResources = false;


        /// <summary>
        /// Changes which shown scene is flagged as main; it takes effect only if it equals an entry
        /// of the show list exactly.
        /// </summary>
        public string MainActiveScene { get { return m_mainActiveScene; } set { m_mainActiveScene = value; } }

        #region Public Methods

        /// <summary>
        /// Each call builds a new request from the current settings.
        /// </summary>
        public void Show()
        {
            LoadingScreenData data = CreateData();
            Manager.ShowLoadingScene( data );
        }

        public void AddSceneToLoad( string sceneID )
        {
            // avoid duplicates
            if( !m_scenesToLoad.Contains( sceneID ) )
                m_scenesToLoad.Add( sceneID );
        }

        public void AddSceneToUnload( string sceneID )
        {
            if( !m_scenesToUnload.Contains( sceneID ) )
                m_scenesToUnload.Add( sceneID );
        }

        public void AddSceneToShow( string sceneID )
        {
            if( !m_scenesToShow.Contains( sceneID ) )
                m_scenesToShow.Add( sceneID );
        }

        /// <summary>
        /// The Clear methods skip a null list; the Add methods and CreateData expect the lists to
        /// exist.
        /// </summary>
        public void ClearScenesToLoad()
        {
            if( m_scenesToLoad != null )
                m_scenesToLoad.Clear();
        }

        public void ClearScenesToUnload()
        {
            if( m_scenesToUnload != null )
                m_scenesToUnload.Clear();
        }

        public void ClearScenesToShow()
        {
            if( m_scenesToShow != null )
                m_scenesToShow.Clear();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// ToArray makes fresh scene arrays; an empty list yields an empty array rather than null,
        /// so LoadingScreen's loops run zero times.
        /// </summary>
        private LoadingScreenData CreateData()
        {
            return new LoadingScreenData()
            {
                ScenesToUnload = m_scenesToUnload.ToArray(),
                UnloadAllScenes = m_unloadAllScenes,
                ScenesToLoad = m_scenesToLoad.ToArray(), 
                ScenesToShow = m_scenesToShow.ToArray(),
                MainActiveScene = m_mainActiveScene,
                OnStartedLoading = m_onStartedLoading,
                OnFinishedLoading = m_onFinishedLoading,
                WaitForUserInput = m_waitForUserInput,
                ManualDismiss = m_manualDismiss,
                ResourcesToLoad = m_resourcesToLoad,
                KeepResources = m_keepResources
            };
        }
        #endregion
    }
}
