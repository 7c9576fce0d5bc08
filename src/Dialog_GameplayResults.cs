/*
 * Runs the end-of-level results screen. On a fresh show it picks victory or defeat, offers a
 * rewarded-ad reward when an ad is ready, and resets four tallies. Once shown, the tallies count
 * up one after another with DOTween (kills, experience, soft currency, hard currency), and each
 * tween's OnComplete starts the next. If the player level rose, a level-up dialog is inserted
 * after the experience tally. SkipStats jumps to the end state. m_showedResults marks the sequence
 * done, so a re-show after the rewarded-ad dialog keeps the values instead of starting over.
 */
using DG.Tweening;
using DarkTonic.MasterAudio;
using RENNOTIA.SceneManager;
using SceneManager = RENNOTIA.SceneManager;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class Dialog_GameplayResults : UIScreen
{
    [Header("Properties")]
    [SerializeField] private float m_statTweenDuration = 1.0f;

    [Header("Scene Objects")]
    [SerializeField] private Text m_titleText = null;
    [SerializeField] private Text m_killsText = null;
    [SerializeField] private Text m_expText = null;
    [SerializeField] private Text m_softCurrencyText = null;
    [SerializeField] private Text m_hardCurrencyText = null;
    [SerializeField] private GameObject m_successDialog = null;
    [SerializeField] private GameObject m_failureDialog = null;
    [SerializeField] private GameObject m_skipText = null;    
    [SerializeField] private GameObject m_skipButton = null;
    [SerializeField] private GameObject m_UI = null;

    [Header("Rewarded Video")]
    [SerializeField] private GameObject m_successRewardedAdButton = null;
    [SerializeField] private Text m_successRewardedAdText = null;
    [SerializeField] private GameObject m_failureRewardedAdButton = null;
    [SerializeField] private Text m_failureRewardedAdText = null;

    private int m_killsCount;
    private int m_experienceCount;
    private int m_softCurrencyCount;
    private int m_hardCurrencyCount;

    /// <summary>
    /// Hard currency offered for watching the ad: twice StatsManager.RewardedVideoHardCurrency on
    /// victory, the plain amount on defeat; for example, 5 becomes 10 after a win.
    /// </summary>
    private int m_hardCurrencyRewardedVideo;
        
    /// <summary>
    /// Lets the level-up dialog open at most once per results sequence, even when both the tween
    /// chain and SkipStats ask for it.
    /// </summary>
    private bool m_showedNextLevelDialog;
    /// <summary>
    /// Set once all tallies are final; while true, OnShowStart and OnShowComplete skip the reset
    /// and the counting. RestartGame and QuitGame clear it.
    /// </summary>
    private bool m_showedResults;
    /// <summary>
    /// True while this screen closes to show the rewarded-video dialog, so OnHideStart leaves the
    /// top bar overlay open for that dialog.
    /// </summary>
    private bool m_showingExtraRewardDialog;
    
    /// <summary>
    /// Kept so SkipStats can complete any tally still running; each stays null until its step of
    /// the chain starts.
    /// </summary>
    private Tweener m_killsTweener;
    private Tweener m_expTweener;
    private Tweener m_softCurrencyTweener;
    private Tweener m_hardCurrencyTweener;

    [HideInInspector]
    public override void OnShowStart() {

        base.OnShowStart();
        
        // Notification sounds stay muted while this screen is up; OnHideStart unmutes them.
        Overlay_Notification.MuteSoundEffect();
        m_showingExtraRewardDialog = false;

        // This path runs when the screen returns after the rewarded-video dialog. Tallies and
        // panels keep their state, and if that ad was watched to the end, both ad buttons are
        // hidden so the reward is not offered again.
        if (m_showedResults)
        {
            if (Dialog_RewardedVideo.Success)
            {
                m_successRewardedAdButton.SetActive(false);
                m_failureRewardedAdButton.SetActive(false);
            }
            return;
        }
        
        m_successDialog.SetActive(false);
        m_failureDialog.SetActive(false);

        if (GameManager.IsGameSuccess)
        {
            m_titleText.text = "VICTORY";
            m_hardCurrencyRewardedVideo = GameManager.StatsManager.RewardedVideoHardCurrency * 2;

            // The button appears only if an ad can play right now, and it shows the doubled
            // victory amount.
            if (Advertisement.IsReady())
            {
                m_successRewardedAdText.text = m_hardCurrencyRewardedVideo.ToString();
                m_successRewardedAdButton.SetActive(true);
            }
            else
            {
                m_successRewardedAdButton.SetActive(false);
            }
            m_failureRewardedAdButton.SetActive(false);
        }
        else if (GameManager.IsGameFailed)
        {
            m_titleText.text = "DEFEATED";
            m_hardCurrencyRewardedVideo = GameManager.StatsManager.RewardedVideoHardCurrency;

            m_successRewardedAdButton.SetActive(false);
            if (Advertisement.IsReady())
            {
                m_failureRewardedAdText.text = m_hardCurrencyRewardedVideo.ToString();
                m_failureRewardedAdButton.SetActive(true);
            }
            else
            {
                m_failureRewardedAdButton.SetActive(false);
            }
        }

        // Counts and texts start at zero, so each tween counts up from zero to the final stat.
        m_killsCount = 0;
        m_experienceCount = 0;
        m_softCurrencyCount = 0;
        m_hardCurrencyCount = 0;

        m_killsText.text = "0";
        m_expText.text = "0";
        m_softCurrencyText.text = "0";
        m_hardCurrencyText.text = "0";

        m_showedNextLevelDialog = false;
        m_showedResults = false;
    }

    [HideInInspector]
    public override void OnShowComplete()
    {
        base.OnShowComplete();

        if (!m_showedResults)
        {
            m_skipText.SetActive(true);
            m_skipButton.SetActive(true);

            // Starts the chain with the kills tally. SetUpdate(true) lets the tween run regardless
            // of Time.timeScale, and the linear ease means that halfway through a 1 s tween of 40
            // kills the text shows about 20.
            m_killsTweener = DOTween.To(GetKillsCount, SetKillsCount, GameManager.StatsManager.EnemyKills, m_statTweenDuration)
                                .SetUpdate(true)
                                .SetAutoKill(true)
                                .SetEase(Ease.Linear)
                                .OnComplete(OnKillsCounted)
                                .Play();
        }
        
        // The quests overlay opens on every show completion, including the return from the
        // rewarded video, and OnHideStart closes it under the same check.
        if ( QuestsManager.Instance.HasActiveQuests())
        {
            SceneManager.Manager.ShowScene("s_quests_overlay");
        }
    }

    public override void OnHideStart()
    {
        Overlay_Notification.UnmuteSoundEffect();

        if (QuestsManager.Instance.HasActiveQuests())
        {
            SceneManager.Manager.CloseScene("s_quests_overlay");
        }

        if (!m_showingExtraRewardDialog)
        {
            SceneManager.Manager.CloseScene("s_topbar_overlay");
        }

        base.OnHideStart();
    }

    public void RestartGame()
    {
        Close();
        // Cleared after Close so that the next time this screen shows, it runs the full results
        // sequence from zero.
        m_showedResults = false;
        GameManager.Instance.RestartGame();
    }

    public void QuitGame()
    {
        Close();
        m_showedResults = false;
        GameManager.Instance.QuitGame();
    }

    /// <summary>
    /// This jumps every tally to its final value. Completing a tween also fires its OnComplete,
    /// which may start the next tween, and those are completed below in turn. The counts and texts
    /// are then set directly in case a tween was never created, so no tally counts again.
    /// </summary>
    public void SkipStats()
    {
        GameplayStatsManager gameStatsManager = GameManager.StatsManager;

        if(m_killsTweener != null)
            m_killsTweener.Complete();

        if (m_expTweener != null)
            m_expTweener.Complete();

        if (m_softCurrencyTweener != null)
            m_softCurrencyTweener.Complete();

        if (m_hardCurrencyTweener != null)
            m_hardCurrencyTweener.Complete();

        SetKillsCount(gameStatsManager.EnemyKills);
        SetExperienceCount(gameStatsManager.EarnedExperience + gameStatsManager.BossExperience);
        SetSoftCurrencyCount(gameStatsManager.TotalEarnedSoftCurrency);
        SetHardCurrencyCount(gameStatsManager.EarnedHardCurrency + gameStatsManager.BossHardCurrency);

        Overlay_TopBar topBar = Overlay_TopBar.Instance;
        topBar.UpdateCurrency(true);
        topBar.UpdateExperience(true);

        if (GameManager.IsGameSuccess)
        {            
            m_successDialog.SetActive(true);
        }
        else if (GameManager.IsGameFailed)
        {
            m_failureDialog.SetActive(true);
        }

        m_skipText.SetActive(false);
        m_skipButton.SetActive(false);

        // This is the same level check as in OnExperienceCounted; if the chain already opened the
        // level-up dialog, ShowLevelUpDialog does nothing.
        if (GameDataMain.PlayerData.PlayerLevel > GameManager.StatsManager.CurrentPlayerLevel)
        {
            ShowLevelUpDialog();
        }

        m_showedResults = true;
    }

    public void ShowRewardedVideo() {

        // Set before closing so that OnHideStart keeps the top bar overlay open for the reward
        // dialog.
        m_showingExtraRewardDialog = true;

        // The reward dialog is set up and shown only after this screen has closed. The callback
        // passed to its ShowScene reopens this screen, which takes the early return in OnShowStart
        // when m_showedResults is set.
        Close(() => {
            
            Dialog_RewardedVideo rewardedVideoDialog = SceneManager.Manager.GetSceneByName("s_dialog_rewarded_video") as Dialog_RewardedVideo;
            rewardedVideoDialog.SetupHardCurrencyReward(m_hardCurrencyRewardedVideo);

            SceneManager.Manager.ShowScene("s_dialog_rewarded_video", () =>
            {
                SceneManager.Manager.ShowScene("s_dialog_gameplay_result");
            });
        });
    }

    private void ShowLevelUpDialog()
    {
        if (!m_showedNextLevelDialog)
        {
            m_showedNextLevelDialog = true;

            // Only the sound group matching the outcome is paused, and OnLevelUpDialogClosed
            // unpauses the same group.
            if (GameManager.IsGameSuccess)
            {
                MasterAudio.PauseSoundGroup("victory");
            }
            else
            {
                MasterAudio.PauseSoundGroup("defeat");
            }
            // The results UI stays hidden while the level-up dialog is up; OnLevelUpDialogClosed
            // shows it again and resumes the chain at the soft-currency tally.
            m_UI.SetActive(false);
            SceneManager.Manager.ShowScene("s_dialog_levelup", OnLevelUpDialogClosed);
        }
    }

    private void OnKillsCounted()
    {
        // The experience target is earned plus boss experience, so 120 + 30 gives a target of 150;
        // SkipStats uses the same sum.
        int gainedExperience = GameManager.StatsManager.EarnedExperience + GameManager.StatsManager.BossExperience;
        m_expTweener = DOTween.To(GetExperienceCount, SetExperienceCount, gainedExperience, m_statTweenDuration)
                            .SetUpdate(true)
                            .SetAutoKill(true)
                            .SetEase(Ease.Linear)
                            .OnComplete(OnExperienceCounted)
                            .Play();

        Overlay_TopBar.Instance.UpdateExperience(false);
    }

    private void OnExperienceCounted()
    {
        // A level gain pauses the chain here, and OnLevelUpDialogClosed then starts the
        // soft-currency tween in place of this else branch.
        if (GameDataMain.PlayerData.PlayerLevel > GameManager.StatsManager.CurrentPlayerLevel)
        {
            ShowLevelUpDialog();
        }
        else
        {
            m_softCurrencyTweener = DOTween.To(GetSoftCurrencyCount, SetSoftCurrencyCount, GameManager.StatsManager.TotalEarnedSoftCurrency, m_statTweenDuration)
                                .SetUpdate(true)
                                .SetAutoKill(true)
                                .SetEase(Ease.Linear)
                                .OnComplete(OnSoftCurrencyCounted)
                                .Play();
            
            Overlay_TopBar.Instance.UpdateCurrency(false, GameDataPlayer.ECurrency.Soft);
        }
    }

    private void OnLevelUpDialogClosed()
    {        
        m_UI.SetActive(true);

        if (GameManager.IsGameSuccess)
        {
            MasterAudio.UnpauseSoundGroup("victory");
        }
        else
        {
            MasterAudio.UnpauseSoundGroup("defeat");
        }

        // Soft
        m_softCurrencyTweener = DOTween.To(GetSoftCurrencyCount, SetSoftCurrencyCount, GameManager.StatsManager.TotalEarnedSoftCurrency, m_statTweenDuration)
                                .SetUpdate(true)
                                .SetAutoKill(true)
                                .SetEase(Ease.Linear)
                                .OnComplete(OnSoftCurrencyCounted)
                                .Play();
        
        Overlay_TopBar.Instance.UpdateCurrency(false, GameDataPlayer.ECurrency.Soft);
    }

    private void OnSoftCurrencyCounted()
    {
        // The hard-currency target is earned plus boss hard currency, the same sum SkipStats sets.
        int gainedCurrency = GameManager.StatsManager.EarnedHardCurrency + GameManager.StatsManager.BossHardCurrency;
        m_hardCurrencyTweener = DOTween.To(GetHardCurrencyCount, SetHardCurrencyCount, gainedCurrency, m_statTweenDuration)
                                .SetUpdate(true)
                                .SetAutoKill(true)
                                .SetEase(Ease.Linear)
                                .OnComplete(OnFinishedShowingResults)
                                .Play();

        Overlay_TopBar.Instance.UpdateCurrency(false, GameDataPlayer.ECurrency.Hard);
    }

    /// <summary>
    /// Last step of the chain: it reveals the victory or defeat panel, hides the skip controls and
    /// marks the results as shown, which is the same end state SkipStats reaches.
    /// </summary>
    private void OnFinishedShowingResults()
    {
        if (GameManager.IsGameSuccess)
        {
            m_successDialog.SetActive(true);
        }
        else if (GameManager.IsGameFailed)
        {
            m_failureDialog.SetActive(true);
        }

        m_skipText.SetActive(false);
        m_skipButton.SetActive(false);

        m_showedResults = true;
    }
        
    /// <summary>
    /// These getter/setter pairs feed DOTween.To; each setter stores the tweened value and writes
    /// it to its text on every tween update.
    /// </summary>
    private int GetKillsCount()
    {
        return m_killsCount;
    }

    private void SetKillsCount(int kills)
    {
        m_killsCount = kills;
        m_killsText.text = m_killsCount.ToString();
    }

    private int GetExperienceCount()
    {
        return m_experienceCount;
    }

    private void SetExperienceCount(int experience)
    {
        m_experienceCount = experience;
        m_expText.text = m_experienceCount.ToString();
    }

    private int GetSoftCurrencyCount()
    {
        return m_softCurrencyCount;
    }

    private void SetSoftCurrencyCount(int currency)
    {
        m_softCurrencyCount = currency;
        m_softCurrencyText.text = m_softCurrencyCount.ToString();
    }

    private  int GetHardCurrencyCount()
    {
        return m_hardCurrencyCount;
    }

    private void SetHardCurrencyCount(int currency)
    {
        m_hardCurrencyCount = currency;
        m_hardCurrencyText.text = m_hardCurrencyCount.ToString();
    }
}
