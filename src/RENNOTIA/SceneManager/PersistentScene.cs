/*
 * A scene marked persistent by setting the flag before SceneBase.Awake runs.
 */
using UnityEngine;
using UnityEngine.Events;

namespace RENNOTIA.SceneManager
{
    public class PersistentScene : SceneBase 
    {
        protected override void Awake()
        {
            m_persistentScene = true;
            base.Awake();
        }
    }
}
