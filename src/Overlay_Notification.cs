using RENNOTIA.SceneManager;
using UnityEngine;
using UnityEngine.UI;
using RENNOTIA.Audio;

/// <summary>
/// Short notification that hides itself after m_timeToStay seconds. Its content is set statically
/// through SetNotification before it is shown.
/// </summary>
public class Overlay_Notification : UIScreen
{
    [Header("Game Objects")]
    [SerializeField] private Text m_titleText = null;
    [SerializeField] private Text m_descriptionText = null;
    [SerializeField] private Image m_image = null;
    [SerializeField] private GameObject m_panel = null;
    [SerializeField] private PlaySound m_playSound = null;

    [Header("Properties")]
    [Tooltip("How long should this notification stay for before it hides")]
    [SerializeField] private float m_timeToStay = 1.0f;

    private static string s_title = null;
    private static string s_description = null;
    private static Sprite s_sprite = null;
    private static bool s_muteSound = false;
    /// <summary>
    /// This static copy lets the static MuteSoundEffect stop the sound without an instance.
    /// </summary>
    private static PlaySound s_playSound = null;

    private float m_timeElapsed;
    private bool m_closing = false;

    protected override void Awake()
    {
        base.Awake();
        s_playSound = m_playSound;
    }
    
    private void Update()
    {
        if (m_closing)
        {
            return;
        }

        if (IsShown)
        {
            // Unscaled time keeps the countdown running while the game is paused.
            m_timeElapsed += Time.unscaledDeltaTime;
            if(m_timeElapsed >= m_timeToStay)
            {
                // This flag stops Close from being called again on later frames while the dialog
                // is hiding. It is set first, as a next notification may be shown within Close.
                m_closing = true;
                Close();
            }
        }
    }

    [HideInInspector]
    public override void OnShowStart()
    {
        base.OnShowStart();

        if (!s_muteSound)
        {
            m_playSound.Play();
        }

        m_timeElapsed = 0.0f;
        m_closing = false;

        // If there is no title or description, the panel is hidden and the dialog only plays its
        // sound.
        if (s_title == null || s_description == null)
        {
            m_panel.SetActive(false);
            return;
        }

        m_panel.SetActive(true);
        m_titleText.text = s_title;
        m_descriptionText.text = s_description;

        // Some notifications might not require an image
        if (s_sprite != null)
        {
            m_image.gameObject.SetActive(true);
            m_image.sprite = s_sprite;
        }
        else
        {
            m_image.gameObject.SetActive(false);
        }
    }

    public override void OnHideComplete()
    {
        // All static content is cleared, so each notification has to be set up again. The mute flag
        // stays until UnmuteSoundEffect.
        s_title = null;
        s_description = null;
        s_sprite = null;
        base.OnHideComplete();
    }

    public static void SetNotification(string title, string description, Sprite image = null)
    {
        s_title                 = title;
        s_description           = description;
        s_sprite                = image;
    }

    public static void MuteSoundEffect()
    {
        s_muteSound = true;
        
        if(s_playSound != null)
        {
            s_playSound.Stop();
        }
    }

    public static void UnmuteSoundEffect()
    {
        s_muteSound = false;
    }
}
