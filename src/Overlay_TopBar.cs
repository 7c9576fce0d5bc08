using System.Collections.Generic;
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

    // Only the latest tween of each value (by its Text) may write it, so a newer update takes over
    // from an older count-up still running.
    private readonly Dictionary<Text, Tweener> m_tweeners = new Dictionary<Text, Tweener>();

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

        Count(m_experienceText, () => m_experience, SetExperience, experience, immediate);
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
            Count(m_softCurrencyText, () => m_softCurrency, SetSoftCurrency, amount, immediate);
        }
        else
        {
            Count(m_hardCurrencyText, () => m_hardCurrency, SetHardCurrency, amount, immediate);
        }
    }

    public void UpdateCurrency(int softCurrency, int hardCurrency, bool immediate)
    {
        Count(m_softCurrencyText, () => m_softCurrency, SetSoftCurrency, softCurrency, immediate);
        Count(m_hardCurrencyText, () => m_hardCurrency, SetHardCurrency, hardCurrency, immediate);
    }

    /// <summary>
    /// Sets the value at once, or counts it up to the new one with a tween on unscaled time.
    /// </summary>
    private void Count(Text text, DOGetter<int> getter, DOSetter<int> setter, int amount, bool immediate)
    {
        m_tweeners.Remove(text);
        if (immediate)
        {
            setter(amount);
            return;
        }

        Tweener tweener = null;
        tweener = DOTween.To(getter, value => { Tweener latest; if (m_tweeners.TryGetValue(text, out latest) && latest == tweener) setter(value); }, amount, m_countDuration)
                        .SetUpdate(true)
                        .SetEase(Ease.Linear);
        m_tweeners[text] = tweener;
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
