// Stand-in for the Unity engine's UI (not the real engine): RectTransform, Canvas and CanvasGroup in
// UnityEngine, and the UnityEngine.UI components the game's screens use. Nothing is drawn; the
// state is kept, a root screen-space canvas takes the screen's size, and Button.Press (host side)
// clicks a button only where a tap could reach it.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// A Transform with a rectangle laid out in its parent's rectangle: anchors (0..1 of the parent
    /// rectangle), pivot (0..1 of its own) and sizeDelta; anchoredPosition is the pivot's offset from
    /// the anchor point, kept in localPosition.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchorMin = new Vector2( 0.5f, 0.5f );
        [SerializeField] private Vector2 m_AnchorMax = new Vector2( 0.5f, 0.5f );
        [SerializeField] private Vector2 m_Pivot = new Vector2( 0.5f, 0.5f );
        [SerializeField] private Vector2 m_SizeDelta = new Vector2( 100f, 100f );

        /// <summary>A root screen-space canvas is driven to the screen's size over its scale factor.</summary>
        public Vector2 sizeDelta
        {
            get
            {
                Canvas canvas = gameObject.GetComponent<Canvas>();
                if( canvas != null && canvas.renderMode != RenderMode.WorldSpace && canvas.isRootCanvas )
                    return new Vector2( Screen.width, Screen.height ) / canvas.scaleFactor;
                return m_SizeDelta;
            }
            set { m_SizeDelta = value; }
        }

        /// <summary>Its rectangle in its own local space (the pivot at the origin).</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta + Vector2.Scale( ParentRect().size, m_AnchorMax - m_AnchorMin );
                return new Rect( -Vector2.Scale( m_Pivot, size ), size );
            }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorPoint(); }
            set
            {
                Vector2 p = value + AnchorPoint();
                localPosition = new Vector3( p.x, p.y, localPosition.z );
            }
        }

        /// <summary>Where in the parent's local space the pivot sits when anchoredPosition is zero.</summary>
        private Vector2 AnchorPoint()
        {
            Rect parentRect = ParentRect();
            Vector2 anchor = m_AnchorMin + Vector2.Scale( m_AnchorMax - m_AnchorMin, m_Pivot );
            return parentRect.min + Vector2.Scale( parentRect.size, anchor );
        }

        private Rect ParentRect()
        {
            return parent is RectTransform p ? p.rect : Rect.zero;
        }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, WorldSpace = 2 }

    /// <summary>Draws the UI below it while enabled.</summary>
    [RequireComponent( typeof( RectTransform ) )]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private float m_PlaneDistance = 100f;
        [SerializeField] private float m_ScaleFactor = 1f;

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }
        public float planeDistance { get { return m_PlaneDistance; } set { m_PlaneDistance = value; } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max( 0.0001f, value ); } }

        /// <summary>No other canvas above it.</summary>
        public bool isRootCanvas
        {
            get
            {
                for( Transform t = transform.parent; t != null; t = t.parent )
                    if( t.gameObject.GetComponent<Canvas>() != null )
                        return false;
                return true;
            }
        }
    }

    /// <summary>Alpha, interactivity and raycast blocking for everything below it.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent( typeof( RectTransform ) )]
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class Text : Graphic
    {
        [SerializeField] private string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01( value ); } }
    }

    /// <summary>Takes taps for its canvas; a screen turns it off while it may not be clicked.</summary>
    [RequireComponent( typeof( Canvas ) )]
    public class GraphicRaycaster : MonoBehaviour {}

    [RequireComponent( typeof( Canvas ) )]
    public class CanvasScaler : MonoBehaviour {}

    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        /// <summary>Its own flag and every enabled CanvasGroup above it, up to one that ignores its parents.</summary>
        public virtual bool IsInteractable()
        {
            if( !m_Interactable )
                return false;
            for( Transform t = transform; t != null; t = t.parent )
            {
                CanvasGroup group = t.gameObject.GetComponent<CanvasGroup>();
                if( group == null || !group.enabled )
                    continue;
                if( !group.interactable )
                    return false;
                if( group.ignoreParentGroups )
                    break;
            }
            return true;
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent {}

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        /// <summary>
        /// Host side (not Unity API): the click a tap on the button gives. It counts only when the
        /// button is active and interactable, its canvas enabled with an enabled GraphicRaycaster, and
        /// no CanvasGroup above it stops raycasts; tells whether onClick was invoked.
        /// </summary>
        public bool Press()
        {
            if( !isActiveAndEnabled || !IsInteractable() || !CanBeTapped() )
                return false;
            onClick.Invoke();
            return true;
        }

        private bool CanBeTapped()
        {
            bool hasCanvas = false, hasRaycaster = false, groupsChecked = false;
            for( Transform t = transform; t != null; t = t.parent )
            {
                GameObject go = t.gameObject;
                CanvasGroup group = go.GetComponent<CanvasGroup>();
                if( !groupsChecked && group != null && group.enabled )
                {
                    if( !group.blocksRaycasts )
                        return false;
                    groupsChecked = group.ignoreParentGroups;
                }
                Canvas canvas = go.GetComponent<Canvas>();
                if( canvas != null )
                {
                    if( !canvas.enabled )
                        return false;
                    hasCanvas = true;
                    GraphicRaycaster raycaster = go.GetComponent<GraphicRaycaster>();
                    hasRaycaster |= raycaster != null && raycaster.enabled;
                }
            }
            return hasCanvas && hasRaycaster;
        }
    }
}
