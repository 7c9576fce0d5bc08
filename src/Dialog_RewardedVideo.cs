/*
 * Offers extra hard currency for watching a rewarded ad. SetupHardCurrencyReward sets the amount
 * and texts before the dialog is shown. WatchRewardedVideo plays the ad, and only a finished view
 * credits the player, swaps to the received-reward buttons and sets the static Success flag, which
 * Dialog_GameplayResults reads after this dialog closes.
 */
using RENNOTIA.SceneManager;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class Dialog_RewardedVideo : UIScreen
{
    [Header("Game Objects")]
    [SerializeField] private Text m_descriptionText = null;
    [SerializeField] private GameObject m_watchVideoButtons = null;
    [SerializeField] private GameObject m_receivedRewardButtons = null;
    [SerializeField] private GameObject m_inputBlocker = null;

    [Header("Reward")]
    [SerializeField] private GameObject m_hardCurrencyReward = null;
    [SerializeField] private Text m_hardCurrencyAmount = null;

    private enum RewardType
    {
        HardCurrency
    }
    private RewardType m_rewardType;

    private int m_hardCurrency;

    /// <summary>
    /// Static so that it outlives this dialog's close; it is reset on every show.
    /// </summary>
    private static bool s_success = false;
    public static bool Success { get { return s_success; } }

    public override void OnShowStart()
    {
        base.OnShowStart();
        
        m_watchVideoButtons.SetActive(true);
        m_receivedRewardButtons.SetActive(false);

        s_success = false;
    }

    public override void Close(System.Action onClosed)
    {
        base.Close(onClosed);

        // Refreshes the top bar after closing so that credited crystals appear there.
        Overlay_TopBar.Instance.UpdateCurrency(false);
    }

    public void SetupHardCurrencyReward(int hardCurrency)
    {
        m_hardCurrency = hardCurrency;
        m_descriptionText.text = string.Format("Watch a video to earn {0} extra crystals?", hardCurrency);
        m_hardCurrencyAmount.text = string.Format("+{0}", hardCurrency);
        m_rewardType = RewardType.HardCurrency;
    }

    public void WatchRewardedVideo()
    {
        // Does nothing when no ad is ready, leaving the watch buttons in place.
        if(!Advertisement.IsReady())
        {
            return;
        }

        ShowOptions option = new ShowOptions();
        option.resultCallback = (ShowResult result) =>
        {
            // The blocker turned on before Advertisement.Show stops further taps until this result
            // callback runs.
            m_inputBlocker.SetActive(false);
            if (result == ShowResult.Finished)
            {
                m_watchVideoButtons.SetActive(false);
                m_receivedRewardButtons.SetActive(true);

                if(m_rewardType == RewardType.HardCurrency)
                {
                    m_descriptionText.text = string.Format("You have earned {0} extra crystals!", m_hardCurrency);
                    GameDataMain.PlayerData.AddCurrency(GameDataPlayer.ECurrency.Hard, m_hardCurrency);                    
                }

                s_success = true;
            }
            else
            {
                // A skipped or failed view closes the dialog without any reward and leaves Success
                // false.
                Close();
            }
        };

        m_inputBlocker.SetActive(true);
        Advertisement.Show("rewardedVideo", option);
    }    
}
