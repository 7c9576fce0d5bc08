/*
 * Base component for a managed scene. It caches the required SceneController on Awake and exposes
 * that controller's shown state. SceneController calls the empty virtual hooks at each load,
 * unload, show and hide stage so subclasses can react, and closing is forwarded to the controller.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace RENNOTIA.SceneManager
{
    [RequireComponent(typeof(SceneController))]
    public class SceneBase : MonoBehaviour 
    {
        private SceneController m_sceneController;
        /// <summary>
        /// Set by subclasses before base Awake, as PersistentScene does; nothing in this class sets
        /// it.
        /// </summary>
        protected bool m_persistentScene;
        /// <summary>
        /// Usable only after Awake has cached the controller.
        /// </summary>
        public bool IsShown { get { return m_sceneController.IsShown; } }
        public SceneController SceneController { get { return m_sceneController; } }
        public bool IsPersistentScene { get { return m_persistentScene; } }
        
        #region Public Methods
        
        protected virtual void Awake()
        {
            m_sceneController = GetComponent<SceneController>();
        }

        protected virtual void Start()
        {
            
        }

        [HideInInspector] public virtual void OnLoaded() {}
        [HideInInspector] public virtual void OnAboutToUnload() {}
        [HideInInspector] public virtual void OnShowStart() {}
        [HideInInspector] public virtual void OnShowComplete() {}
        [HideInInspector] public virtual void OnHideStart() {}
        [HideInInspector] public virtual void OnHideComplete() {}

        public virtual void Close( Action onClosed )
        {
            m_sceneController.Close( onClosed );
        }

        public void Close()
        {
            Close( null );
        }
        #endregion
    }
}
