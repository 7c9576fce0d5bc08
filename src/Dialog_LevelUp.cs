/*
 * Shows the level-up dialog. The level text starts at the previous level until
 * OnPlayerLevelAnimationStart switches it to the new one, and the title reads max level at the
 * cap. Reward entries, each set for a required level, are moved into one grid for this level and
 * one for the next, and then shown.
 */
using DarkTonic.MasterAudio;
using RENNOTIA.SceneManager;
using UnityEngine;
using UnityEngine.UI;

public class Dialog_LevelUp : UIScreen
{
    /// <summary>
    /// A group of scene objects shown together as the reward for LevelRequired; SetParent moves all
    /// of them under one grid.
    /// </summary>
    [System.Serializable]
    public class Reward
    {
        [SerializeField] GameObject[] m_rewardObjects;

        [SerializeField] private int m_levelRequired = 1;

        public Reward() { }

        public void Show()
        {
            for (int i = 0; i < m_rewardObjects.Length; i++)
            {
                m_rewardObjects[i].SetActive(true);
            }
        }

        public void Hide()
        {
            for(int i = 0; i < m_rewardObjects.Length; i++)
            {
                m_rewardObjects[i].SetActive(false);
            }
        }

        public void SetParent(Transform parent)
        {
            for(int i = 0; i < m_rewardObjects.Length; i++)
            {
                m_rewardObjects[i].transform.parent = parent;
            }
        }

        public int LevelRequired
        {
            get { return m_levelRequired; }
        }
    }

    [Header("Scene Objects")]
    [SerializeField] private Text m_playerLevel = null;
    [SerializeField] private Text m_title = null;
    [SerializeField] private Transform m_currentRewardsGrid = null;
    [SerializeField] private Transform m_nextRewardsGrid = null;

    [Header("Level Rewards")]
    [SerializeField] private Reward[] m_rewards = null;

    private GameDataPlayer m_playerData = null;

    [HideInInspector]
    public override void OnShowStart()
    {
        base.OnShowStart();

        // Hide all the rewards first
        for(int i = 0; i < m_rewards.Length; i++)
        {
            m_rewards[i].Hide();
        }

        m_playerData = GameDataMain.PlayerData;
        int currentPlayerLevel = m_playerData.PlayerLevel;
        m_playerLevel.text = (currentPlayerLevel - 1).ToString();

        // There is no next reward grid from the level cap onward.
        if (currentPlayerLevel + 1 > GameDataPlayer.MAX_PLAYER_LEVEL)
        {
            m_nextRewardsGrid.gameObject.SetActive(false);
            m_title.text = "MAX LEVEL!";
        }
        else
        {
            m_nextRewardsGrid.gameObject.SetActive(true);
            m_title.text = "LEVEL UP!";
        }

        // Find the rewards for the next level and for this level
        for (int i = 0; i < m_rewards.Length; i++)
        {
            // This checks entry i + 1, so any entry except the first can appear as the next reward
            // when it requires exactly one more level. With required levels 1, 2, 3, 5 at level 2,
            // pass i = 1 shows the level-3 entry in the next grid and the level-2 entry in the
            // current grid.
            if (i + 1 < m_rewards.Length && currentPlayerLevel + 1 == m_rewards[i + 1].LevelRequired)
            {
                m_rewards[i + 1].SetParent(m_nextRewardsGrid);
                m_rewards[i + 1].Show();
            }

            if (m_rewards[i].LevelRequired == m_playerData.PlayerLevel)
            {
                m_rewards[i].SetParent(m_currentRewardsGrid);
                m_rewards[i].Show();
                // Stops at the first entry for the current level; at level 4 in that example no
                // entry matches, so only the level-5 entry shows, in the next grid.
                break;
            }
        }

        MasterAudio.PlaySound("levelup");
    }

    public void OnPlayerLevelAnimationStart()
    {
        m_playerLevel.text = m_playerData.PlayerLevel.ToString();
    }
}
