using DG.Tweening;
using RENNOTIA.SceneManager;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Top bar with the player's level, experience toward the next level, attribute points and both
/// currencies. Values given with immediate false count up to the new value on unscaled time, so
/// they also run while the game is paused.
/// </summary>
public class Overlay_TopBar : UIScreen
{
    [Header("Scene Objects")]
    [SerializeField] private Text m_levelText = null;
    [SerializeField] private Text m_experienceText = null;
    [SerializeField] private Text m_attributePointsText = null;
    [SerializeField] private Text m_softCurrencyText = null;
    [SerializeField] private Text m_hardCurrencyText = null;

    [Header("Properties")]
    [SerializeField] private float m_countDuration = 1.0f;

    private static Overlay_TopBar s_instance;

    // The values shown; a count-up moves these toward the latest value asked for.
    private int m_experience;
    private int m_nextLevelExperience;
    private int m_softCurrency;
    private int m_hardCurrency;

    // Only the latest tween of each value may write it, so a newer update takes over from an
    // older count-up still running.
    private Tweener m_experienceTweener;
    private Tweener m_softCurrencyTweener;
    private Tweener m_hardCurrencyTweener;

    public static Overlay_TopBar Instance { get { return s_instance; } }

    protected override void Awake()
    {
        base.Awake();
        s_instance = this;
    }

    /// <summary>
    /// The bar starts out with the player data, which the persistent scene has created by then.
    /// </summary>
    [HideInInspector]
    public override void OnLoaded()
    {
        base.OnLoaded();

        UpdateAll(true);
    }

    public void UpdateAll(bool immediate)
    {
        UpdateExperience(immediate);
        UpdateCurrency(immediate);
    }

    public void UpdateExperience(bool immediate)
    {
        GameDataPlayer playerData = GameDataMain.PlayerData;
        UpdateExperience(playerData.PlayerLevel, playerData.PlayerExperience, playerData.GetNextLevelExperienceRequired(), playerData.AttributePoints, immediate);
    }

    /// <summary>
    /// Level and attribute points change at once; only the experience counts.
    /// </summary>
    public void UpdateExperience(int level, int experience, int nextLevelExperience, int attributePoints, bool immediate)
    {
        m_levelText.text = level.ToString();
        m_attributePointsText.text = attributePoints.ToString();
        m_nextLevelExperience = nextLevelExperience;

        m_experienceTweener = null;
        if (immediate)
        {
            SetExperience(experience);
            return;
        }

        Tweener tweener = null;
        tweener = DOTween.To(() => m_experience, value => { if (m_experienceTweener == tweener) SetExperience(value); }, experience, m_countDuration)
                        .SetUpdate(true)
                        .SetEase(Ease.Linear);
        m_experienceTweener = tweener;
        tweener.Play();
    }

    public void UpdateCurrency(bool immediate)
    {
        UpdateCurrency(immediate, GameDataPlayer.ECurrency.Soft);
        UpdateCurrency(immediate, GameDataPlayer.ECurrency.Hard);
    }

    public void UpdateCurrency(bool immediate, GameDataPlayer.ECurrency currency)
    {
        int amount = GameDataMain.PlayerData.GetCurrency(currency);
        if (currency == GameDataPlayer.ECurrency.Soft)
        {
            CountSoftCurrency(amount, immediate);
        }
        else
        {
            CountHardCurrency(amount, immediate);
        }
    }

    public void UpdateCurrency(int softCurrency, int hardCurrency, bool immediate)
    {
        CountSoftCurrency(softCurrency, immediate);
        CountHardCurrency(hardCurrency, immediate);
    }

    private void CountSoftCurrency(int amount, bool immediate)
    {
        m_softCurrencyTweener = null;
        if (immediate)
        {
            SetSoftCurrency(amount);
            return;
        }

        Tweener tweener = null;
        tweener = DOTween.To(() => m_softCurrency, value => { if (m_softCurrencyTweener == tweener) SetSoftCurrency(value); }, amount, m_countDuration)
                        .SetUpdate(true)
                        .SetEase(Ease.Linear);
        m_softCurrencyTweener = tweener;
        tweener.Play();
    }

    private void CountHardCurrency(int amount, bool immediate)
    {
        m_hardCurrencyTweener = null;
        if (immediate)
        {
            SetHardCurrency(amount);
            return;
        }

        Tweener tweener = null;
        tweener = DOTween.To(() => m_hardCurrency, value => { if (m_hardCurrencyTweener == tweener) SetHardCurrency(value); }, amount, m_countDuration)
                        .SetUpdate(true)
                        .SetEase(Ease.Linear);
        m_hardCurrencyTweener = tweener;
        tweener.Play();
    }

    private void SetExperience(int experience)
    {
        m_experience = experience;
        m_experienceText.text = m_experience + " / " + m_nextLevelExperience;
    }

    private void SetSoftCurrency(int amount)
    {
        m_softCurrency = amount;
        m_softCurrencyText.text = m_softCurrency.ToString();
    }

    private void SetHardCurrency(int amount)
    {
        m_hardCurrency = amount;
        m_hardCurrencyText.text = m_hardCurrency.ToString();
    }
}
