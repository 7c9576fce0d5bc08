/*
 * Canvas-based scene whose input follows its visibility. Raycasters start disabled on Awake, and
 * the canvas is enabled when showing starts. Interaction and raycasts turn on only when showing
 * completes, and turn off again with the canvas once hiding completes. SetInteractable lets
 * subclasses block input in between, as LoadingScreen does while loading.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace RENNOTIA.SceneManager
{
    [RequireComponent(typeof(Canvas))]
    [RequireComponent(typeof(CanvasScaler))]
    [RequireComponent(typeof(CanvasGroup))]
    public class UIScreen : SceneBase 
    {
        protected Canvas m_canvas;
        protected GraphicRaycaster[] m_raycasters;
        protected CanvasGroup m_canvasGroup;

        protected override void Awake()
        {
            base.Awake();

            m_canvas = GetComponent<Canvas>();
            m_canvasGroup = GetComponent<CanvasGroup>();
            // Includes inactive children, so raycasters under disabled objects are controlled too.
            m_raycasters = GetComponentsInChildren<GraphicRaycaster>( true );
            
            SetRaycastersActive( false );
        }

        protected override void Start()
        {
            base.Start();
        }

        [HideInInspector]
        public override void OnLoaded()
        {
            base.OnLoaded();
        }

        [HideInInspector]
        public override void OnShowStart()
        {
            // planeDistance matters only in screen-space camera mode; the canvas is enabled before
            // base.OnShowStart so it is visible while show handlers and animations run.
            m_canvas.planeDistance = 1;
            m_canvas.enabled = true;

            base.OnShowStart();
        }

        [HideInInspector]
        public override void OnShowComplete()
        {
            base.OnShowComplete();

            SetInteractable( true );
            SetRaycastersActive( true );
        }

        [HideInInspector]
        public override void OnHideStart()
        {
            base.OnHideStart();
        }

        [HideInInspector]
        public override void OnHideComplete()
        {
            base.OnHideComplete();

            SetInteractable( false );
            SetRaycastersActive( false );
            
            // The canvas is disabled last, after the hide hooks and events have run.
            m_canvas.enabled = false;
        }

        /// <summary>
        /// Changes only CanvasGroup.interactable; raycasters are left as they are.
        /// </summary>
        public void SetInteractable( bool interactable )
        {
            m_canvasGroup.interactable = interactable;
        }

        [HideInInspector]
        public void SetCamera( Camera uiCamera )
        {
            m_canvas.worldCamera = uiCamera;
        }

        private void SetRaycastersActive( bool active )
        {
            if( m_raycasters != null )
            {
                for( int i = 0; i < m_raycasters.Length; i++ )
                    m_raycasters[i].enabled = active;
            }
        }
    }
}
