/*
 * Drives a scene's show and hide sequence. Each stage calls the matching SceneBase hook and then
 * the serialized event. Show or hide either completes at once or after the animation's Play
 * coroutine reports back. Callbacks passed to Show or Close are queued and run, then dropped, on
 * the next hide completion. Disabling the object while it is shown forces hide completion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using RENNOTIA.Animations;

namespace RENNOTIA.SceneManager
{
    public class SceneController : MonoBehaviour 
    {
        [Header("Scene Events")]
        [SerializeField] private UnityEvent m_onLoaded;
        [SerializeField] private UnityEvent m_onAboutToUnload;
        [SerializeField] private UnityEvent m_onShowStart;
        [SerializeField] private UnityEvent m_onShowComplete;
        [SerializeField] private UnityEvent m_onHideStart;
        [SerializeField] private UnityEvent m_onHideComplete;

        [SerializeField] private GameObject[] m_objectsToActivate;

        [Header("Scene Animation")]
        [SerializeField] private Animation m_animation;
        [SerializeField] private string m_showAnimation = "Show";
        [SerializeField] private string m_hideAnimation = "Hide";
        [SerializeField] private bool m_ignoreTimeScale = true;

        private SceneBase m_scene;
        private WaitForSeconds m_waitForSeconds = new WaitForSeconds(1f);

        /// <summary>
        /// Completion callbacks from Show and Close; they run in order and are cleared by
        /// OnHideComplete, so each fires once.
        /// </summary>
        private List<Action> m_onHideCompleteExternal = new List<Action>();

        private bool m_shown;
        
        public bool IsShown { get { return m_shown; } }

        #region Public Methods

        private void Awake()
        {
            m_scene = GetComponent<SceneBase>();
        }

        /// <summary>
        /// If disabled while shown, runs hide completion without animation so the hooks and queued
        /// callbacks still fire.
        /// </summary>
        private void OnDisable()
        {
            if( m_shown )
                OnHideComplete();
        }

        [HideInInspector]
        public void OnLoaded()
        {
            m_scene.OnLoaded();
            if( m_onLoaded != null )
                m_onLoaded.Invoke();
        }

        [HideInInspector]
        public void OnAboutToUnload()
        {
            m_scene.OnAboutToUnload();
            if( m_onAboutToUnload != null )
                m_onAboutToUnload.Invoke();
        }

        /// <summary>
        /// Linked objects are activated before the scene hook, so they are live when OnShowStart
        /// handlers run.
        /// </summary>
        private void OnShowStart()
        {
            SetObjectsActive( true );
            m_scene.OnShowStart();
            if( m_onShowStart != null )
                m_onShowStart.Invoke();

            // A null clip name or missing Animation skips the animation and completes immediately;
            // an empty name is not treated as missing.
            if( m_showAnimation == null || m_animation == null )
            {
                OnShowComplete();
            }
            else
            {
                StartCoroutine( m_animation.Play( m_showAnimation, m_ignoreTimeScale, OnShowAnimationComplete ) );
            }
        }

        private void OnShowAnimationComplete()
        {
            OnShowComplete();
        }

        private void OnShowComplete()
        {
            // m_shown is set only once showing completes, so IsShown stays false during the show
            // animation.
            m_shown = true;
            m_scene.OnShowComplete();
            if( m_onShowComplete != null )
                m_onShowComplete.Invoke();
        }

        private void OnHideStart()
        {
            m_scene.OnHideStart();
            if( m_onHideStart != null )
                m_onHideStart.Invoke();

            if( m_hideAnimation == null || m_animation == null )
            {
                OnHideComplete();
            }
            else
            {
                StartCoroutine( m_animation.Play( m_hideAnimation, m_ignoreTimeScale, OnHideAnimationComplete ) );
            }
        }

        private void OnHideAnimationComplete()
        {
            OnHideComplete();
        }

        /// <summary>
        /// Order: scene hook, event, deactivating linked objects, clearing shown, then queued
        /// callbacks, so the callbacks see the scene already hidden.
        /// </summary>
        private void OnHideComplete()
        {
            m_scene.OnHideComplete();
            if( m_onHideComplete != null )
                m_onHideComplete.Invoke();

            SetObjectsActive( false );

            m_shown = false;
            if( m_onHideCompleteExternal.Count > 0 )
            {
                for( int i = 0; i < m_onHideCompleteExternal.Count; i++ )
                    m_onHideCompleteExternal[i].Invoke();

                // Cleared after the loop, and the loop rereads Count, so callbacks added during it
                // also run and are then discarded.
                m_onHideCompleteExternal.Clear();
            }
        }

        /// <summary>
        /// A callback given to Show waits for the next hide, not for the show; a screen shown with
        /// a callback fires it when it is later closed.
        /// </summary>
        [HideInInspector]
        public void Show( Action onClosed = null )
        {
            if( onClosed != null )
                m_onHideCompleteExternal.Add( onClosed );

            OnShowStart();
        }

        /// <summary>
        /// Does not check m_shown, so closing a hidden scene still runs the hide hooks and
        /// callbacks.
        /// </summary>
        public void Close( Action onClosed = null )
        {
            if( onClosed != null )
                m_onHideCompleteExternal.Add( onClosed );

            OnHideStart();
        }
        #endregion
        
        /// <summary>
        /// Null slots in the array are skipped.
        /// </summary>
        private void SetObjectsActive( bool active )
        {
            if( m_objectsToActivate != null )
            {
                for( int i = 0; i < m_objectsToActivate.Length; i++ )
                {
                    if( m_objectsToActivate[i] != null )
                        m_objectsToActivate[i].SetActive( active );
                }
            }
        }
    }
}
