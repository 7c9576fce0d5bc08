/*
 * Gates a UI element on the player's level. When the level reaches the required value the element
 * is shown; otherwise it is hidden, or, with hiding off, its image is recoloured, a lock and a
 * locked button are shown and the real button is disabled. Refresh runs at Start and again on
 * every PlayerLevelUP message.
 */
using UnityEngine;
using UnityEngine.UI;
using com.ootii.Messages;

public class GameFeatureEnabler : MonoBehaviour
{
    // Panel to unlock.
    [SerializeField]
    private int m_requiredPlayerLevel;

    // Locked.
    [SerializeField]
    private Image m_image;
    [SerializeField]
    private Color m_lockedColour;
    [SerializeField]
    private GameObject m_lock;
    [SerializeField]
    private Button m_buttonLocked;

    // Unlocked.
    [Header("Unlocked")]
    [SerializeField]
    private Color m_unlockedColour;
    [SerializeField]
    private Button m_buttonUnlocked;

    // Locked.
    [Header("Locked")]
    [SerializeField]
    private bool m_hideOnLocked = true;

    // UNITY METHODS
    private void Start()
    {
        Refresh();
    }

    private void Awake()
    {
        // The listener stays from Awake to OnDestroy, so a hidden object still receives level-ups
        // and re-shows itself.
        MessageDispatcher.AddListener("PlayerLevelUP", OnPlayerLevelUp, true);
    }

    private void OnDestroy()
    {
        MessageDispatcher.RemoveListener("PlayerLevelUP", OnPlayerLevelUp, true);
    }

    // PUBLIC METHODS
    public void Refresh()
    {
        // Example: with a required level of 5 and player level 4, the locked branch runs; after
        // the level-up message at level 5, the unlocked branch runs.
        if (GameDataMain.PlayerData.PlayerLevel >= m_requiredPlayerLevel)
        {
            if (m_hideOnLocked == true)
            {
                gameObject.SetActive(true);
            }
            else
            {
                // Each reference is optional, and a missing one is skipped.
                if (m_image) { m_image.color = m_unlockedColour; }
                if (m_lock) { m_lock.SetActive(false); }
                if (m_buttonUnlocked) { m_buttonUnlocked.interactable = true; }
                if (m_buttonLocked) { m_buttonLocked.gameObject.SetActive(false); }
            }
        }
        else
        {
            if (m_hideOnLocked == true)
            {
                gameObject.SetActive(false);
            }
            else
            {
                if (m_image) { m_image.color = m_lockedColour; }
                if (m_lock) { m_lock.SetActive(true); }
                if (m_buttonUnlocked) { m_buttonUnlocked.interactable = false; }
                if (m_buttonLocked) { m_buttonLocked.gameObject.SetActive(true); }
            }
        }
    }

    // PRIVATE METHODS
    private void OnPlayerLevelUp(IMessage rMessage)
    {
        if (gameObject != null)
        {
            Refresh();
        }
    }
}
