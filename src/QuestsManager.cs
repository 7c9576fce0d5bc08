/*
 * Keeps the player's progressive quests in order and in step with their saved data. Initialise,
 * called once player data exists, sorts the inspector list into up to m_maxActiveQuests active
 * quests and a waiting list, then runs save-version migrations. Progress calls reach each
 * QuestData and queue a completion notice. ClaimQuestReward pays the reward and frees the slot,
 * and RefreshActiveQuests fills it from the waiting list in inspector order. The migrations mark
 * quests as completed and claimed from the player's level, day, weapons, spells and barricade, so
 * quests an existing player has already passed never become active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = RENNOTIA.Debugging.Debug;

/// <summary>
/// A singleton class managing the player's quests and their progress.
/// </summary>
public class QuestsManager : MonoBehaviour
{
    //-------------------------------------------------
    #region Inspector variables
    //-------------------------------------------------

    [SerializeField] private int m_maxActiveQuests = 3;

    /// <summary>
    /// Order matters: Initialise and the migrations walk this array front to back, so earlier
    /// entries take active slots first, and MigrateExistingUser stops early at some quests.
    /// </summary>
    [SerializeField] private QuestDef[] m_progressiveQuests = null;

    #endregion


    //-------------------------------------------------
    #region Private Variables
    //-------------------------------------------------
    private static QuestsManager s_instance = null;
    /// <summary>
    /// Both are taken from GameDataMain in Initialise, and every other method needs Initialise to
    /// have run first.
    /// </summary>
    private GameDataQuests m_questsData;
    private GameDataPlayer m_playerData;
    /// <summary>
    /// Quests waiting for a free slot or an unlock condition, kept in inspector order, and entries
    /// stay here after they become active.
    /// </summary>
    private List<QuestDef> m_progressiveQuestsToUnlock;
    /// <summary>
    /// Holds definitions rather than QuestData, so each use looks the data up again by ID, and
    /// every add is preceded by a cap check against m_maxActiveQuests.
    /// </summary>
    private List<QuestDef> m_activeProgressiveQuests;
    /// <summary>
    /// Completion notices that arrived while one was on screen, and as a stack it shows the newest
    /// one next.
    /// </summary>
    private Stack<QuestData> m_completedQuests;
    private bool m_showingNotification = false;
    /// <summary>
    /// Set when the level-up dialog closed the main menu, so that its close callback reopens the
    /// menu.
    /// </summary>
    private bool m_restoreMainMenu = false;

    #endregion

    //-------------------------------------------------
    #region Accessors
    //-------------------------------------------------

    public static QuestsManager Instance	{ get { return s_instance; } }

    #endregion


    //-------------------------------------------------
    #region Monobehaviour Methods
    //-------------------------------------------------

    private void Awake()
    {
        // Only the first instance registers and survives scene loads, and a later one leaves
        // s_instance unchanged.
        if (s_instance == null)
        {
            s_instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    #endregion



    //-------------------------------------------------
    #region Methods
    //-------------------------------------------------

    public void Initialise()
    {
        // Each call builds fresh lists, so calling Initialise again rebuilds the active and
        // waiting lists from the saved states.
        m_progressiveQuestsToUnlock = new List<QuestDef>();
        m_activeProgressiveQuests = new List<QuestDef>();
        m_completedQuests = new Stack<QuestData>();
        m_questsData = GameDataMain.PlayerData.QuestsData;
        m_playerData = GameDataMain.PlayerData;
        m_showingNotification = false;
        int playerLevel = m_playerData.PlayerLevel;

        for (int i = 0; i < m_progressiveQuests.Length; i++)
        {
            QuestDef questDef = m_progressiveQuests[i];
            QuestData questData = m_questsData.GetProgressiveQuest(questDef.ID);

            // Definitions with no saved data are skipped and appear in neither list.
            if (questData == null)
                continue;

            if (questData.State == QuestData.EState.ClaimedReward)
                continue;

            // Once the cap is reached, every remaining unclaimed quest goes to the waiting list,
            // whatever its state. With a cap of 3 and quests A to E all Active, A, B and C become
            // active while D and E wait.
            if (m_activeProgressiveQuests.Count >= m_maxActiveQuests)
            {
                m_progressiveQuestsToUnlock.Add(questDef);
            }
            else
            {
                // Completed quests keep their slot until the reward is claimed.
                if (questData.State == QuestData.EState.Active || questData.State == QuestData.EState.Completed)
                {
                    m_activeProgressiveQuests.Add(questDef);
                }
                else if (questData.State == QuestData.EState.Unlocked)
                {
                    m_activeProgressiveQuests.Add(questDef);
                    // SetQuestActive moves the quest from Unlocked to Active and raises the
                    // new-quest flag.
                    questData.SetQuestActive();
                }
                else if (questData.State == QuestData.EState.Locked)
                {
                    // A locked quest unlocks only when the level requirement is met and its
                    // required quest is either not found or already claimed. A required quest that
                    // exists but is unclaimed keeps this one waiting.
                    if (playerLevel < questDef.UnlocksAtPlayerLevel)
                    {
                        m_progressiveQuestsToUnlock.Add(questDef);
                    }
                    else
                    {
                        QuestData completedRequiredQuest = m_questsData.GetProgressiveQuest(questDef.RequiredCompletedQuestID);
                        if ((completedRequiredQuest != null) && (!completedRequiredQuest.IsRewardClaimed()))
                        {
                            m_progressiveQuestsToUnlock.Add(questDef);
                        }
                        else
                        {
                            // UnlockQuest must run before SetQuestActive, because each one moves
                            // only from the state the previous call leaves.
                            questData.UnlockQuest();
                            m_activeProgressiveQuests.Add(questDef);
                            questData.SetQuestActive();
                        }
                    }
                }
            }
        }

        // Check for People upgrading through the game from game data version < 4, then we need to update the quest state according to the player's progress in the game.
        if (GameDataMain.GameDataVersion < GameDataMain.CURRENT_GAME_DATA_VERSION)
        {
            // This will update all the quest state properly
            MigrateExistingUser();
            Debug.Log("QuestsManager Migrated user with GameDataVersion < 4");
        }

        	
        	
        // People updating from game data version 3 and a half don't have new spell and barricade quests, so lets check their progress and give them completed but not claimed quests
        if (GameDataMain.GameDataVersion < 3)
        {
            // When the saved version is below 3, both migrations run, with MigrateExistingUser
            // first.
            MigrateExistingUsersForSpells();
            Debug.Log("QuestsManager Migrated user with GameDataVersion < 3");
        }

        // Debug builds only: lists the active quest descriptions after any migration has changed
        // them.
        if (Debug.IsDebugBuild())
        {
            for (int i = 0; i < m_activeProgressiveQuests.Count; i++)
            {
                Debug.Log("QuestsManager active progressive quest = " + m_activeProgressiveQuests[i].Description);
            }

        }
    }

    public void IncrementProgress(string questID, int progressValue = 1)
    {
        QuestData questData = m_questsData.GetQuest(questID);

        if (questData != null)
        {
            // Progress counts only while the quest is Active. Once IncrementProgress sets
            // Completed, later calls do nothing, so the notification fires once per quest.
            if (questData.IsActive())
            {
                questData.IncrementProgress(progressValue);

                if (questData.IsCompleted())
                {
                    ShowNotification(questData);
                }
            }
        }     
    }

    public void IncrementProgress(QuestData.EType questType, int progressValue = 1)
    {
        // Every active quest of the given type gets the full progressValue, so with two active
        // Kill quests, one kill advances both.
        for (int i = 0; i < m_activeProgressiveQuests.Count; i++)
        {
            QuestData questData = m_questsData.GetQuest(m_activeProgressiveQuests[i].ID);

            if ((questData != null) && (questData.IsActive()) && (questData.GetQuestType() == questType))
            {
                questData.IncrementProgress(progressValue);

                if (questData.IsCompleted())
                {
                    ShowNotification(questData);
                }
            }
        }
    }

    public void ClaimQuestReward(string questID)
    {
        // The ID must resolve to saved quest data, because the result is used without a check.
        QuestData questData = m_questsData.GetQuest(questID);

        // Only a Completed quest pays out, so a second claim finds ClaimedReward and does nothing.
        if (questData.IsCompleted())
        {
            QuestDef questDef = questData.QuestDef;
            switch (questDef.RewardType)
            {
                case QuestDef.ERewardType.HardCurrency:
                    m_playerData.AddCurrency(GameDataPlayer.ECurrency.Hard, questDef.RewardAmount);
                    break;
                case QuestDef.ERewardType.SoftCurrency:
                    m_playerData.AddCurrency(GameDataPlayer.ECurrency.Soft, questDef.RewardAmount);
                    break;
                case QuestDef.ERewardType.XP:
                    // The level is read before and after the XP is added, so the dialog shows only
                    // when this reward crosses a level boundary.
                    int initialPlayerLevel = m_playerData.PlayerLevel;
                    m_playerData.AddExperience(questDef.RewardAmount);
                    if (initialPlayerLevel < m_playerData.PlayerLevel)
                    {
                        ShowLevelUpDialog();
                    }
                    break;
                case QuestDef.ERewardType.Item:
                    break;
            }
            Overlay_TopBar.Instance.UpdateAll(false);

            // Claiming clears the new-quest flag, and removing the definition frees a slot, which
            // RefreshActiveQuests then tries to fill from the waiting list.
            questData.SetRewardClaimed();
            m_activeProgressiveQuests.Remove(questDef);

            RefreshActiveQuests();
        }
    }

    public bool HasActiveQuests()
    {
        return m_activeProgressiveQuests.Count > 0;
    }

    public List<QuestDef> GetActiveQuests()
    {
        // Returns the live list, so callers see later claims and refreshes, and any change a
        // caller makes alters the manager's own list.
        return m_activeProgressiveQuests;
    }

    private void RefreshActiveQuests()
    {
        // Walks the waiting list in order and passes over entries that are already Active,
        // Completed or claimed, because only the Unlocked and Locked states are acted on.
        int playerLevel = m_playerData.PlayerLevel;
        for (int i = 0; i < m_progressiveQuestsToUnlock.Count; i++)
        {
            // The check comes before each entry, so nothing is added once the slots are full.
            if (m_activeProgressiveQuests.Count >= m_maxActiveQuests)
                break;

            QuestDef questDef = m_progressiveQuestsToUnlock[i];

            QuestData questData = m_questsData.GetProgressiveQuest(questDef.ID);

            if (questData == null)
                continue;

            if (questData.State == QuestData.EState.ClaimedReward)
                continue;

            if (questData.State == QuestData.EState.Unlocked)
            {
                // Unconpleted quests could be completed if user got to a level when previous quest should have been executed.(There are quest during a level up), they should be treated as completed and unlocked but not claimed.
                if (IsQuestCompleted(questDef.ID))
                {
                    // The quest is marked ClaimedReward without a payout and takes no slot, so the
                    // loop moves on to the next waiting entry.
                    SetQuestCompletedForExistingPlayer(questData);
                }
                else
                {
                    m_activeProgressiveQuests.Add(questDef);
                    questData.SetQuestActive();
                }
                    
            }else if (questData.State == QuestData.EState.Locked)
            {
                if (playerLevel < questDef.UnlocksAtPlayerLevel)
                    continue;

                // Unlike in Initialise, a required quest that cannot be found keeps this one
                // locked, and only a found and claimed required quest lets it through.
                QuestData completedRequiredQuest = m_questsData.GetProgressiveQuest(questDef.RequiredCompletedQuestID);	
                if ((completedRequiredQuest == null) || (!completedRequiredQuest.IsRewardClaimed()))
                    continue;

                // The same skip applies to newly unlocked quests whose condition the player
                // already meets.
                if (IsQuestCompleted(questDef.ID))
                {
                    SetQuestCompletedForExistingPlayer(questData);
                }
                else
                {
                    questData.UnlockQuest();
                    m_activeProgressiveQuests.Add(questDef);
                    questData.SetQuestActive();
                }
            }
        }

        if (Debug.IsDebugBuild())
        {
            for (int i = 0; i < m_activeProgressiveQuests.Count; i++)
            {
                Debug.Log("QuestsManager active progressive quest = " + m_activeProgressiveQuests[i].Description);
            }
        }
    }

    private void ShowNotification(QuestData questData)
    {
        // One notification shows at a time, and later completions are stacked until the open one
        // closes.
        if (m_showingNotification)
        {
            m_completedQuests.Push(questData);
            return;
        }

        Overlay_Notification.SetNotification("QUEST COMPLETED", questData.QuestDef.Description, questData.QuestDef.Image);
        // The flag is set after ShowScene, and OnNotificationClosed clears it and shows the next
        // stacked quest.
        RENNOTIA.SceneManager.Manager.ShowScene("s_notification_overlay", OnNotificationClosed);
        m_showingNotification = true;
    }

    private void OnNotificationClosed()
    {
        m_showingNotification = false;

        // If there are completed quests in the list, show another notification after a quest has been closed
        if (m_completedQuests.Count > 0)
        {
            // Pop gives the most recent completion: if A is showing and B then C complete, C
            // appears next, then B.
            QuestData questData = m_completedQuests.Pop();
            // ShowNotification finds the flag false and shows this one, and the chain continues
            // until the stack is empty.
            ShowNotification(questData);
        }
    }

    private void ShowLevelUpDialog()
    {
        // No level-up dialog appears while a game is running, though the level has still changed.
        if (GameManager.IsGameRunning)
            return;

        // The main menu is closed under the dialog and remembered, so that OnLevelUpDialogClosed
        // can bring it back.
        if (RENNOTIA.SceneManager.Manager.IsSceneShown("s_main_menu_screen"))
        {
            m_restoreMainMenu = true;
            RENNOTIA.SceneManager.Manager.CloseScene("s_main_menu_screen");
        }

        RENNOTIA.SceneManager.Manager.ShowScene("s_dialog_levelup", OnLevelUpDialogClosed);
    }

    private void OnLevelUpDialogClosed()
    {
        if (m_restoreMainMenu)
        {
            RENNOTIA.SceneManager.Manager.ShowScene("s_main_menu_screen", false);
        }
        // Reset on every close, so a later dialog does not reopen the menu unless that dialog
        // closed it.
        m_restoreMainMenu = false;
    }
    private bool IsQuestCompleted(string questID)
    {
        // Maps specific quest IDs to checks on current player data, and any other ID returns
        // false. For quest3, level 2 with one unspent attribute point returns false, while level 2
        // with none, or any level above 2, returns true.
        if (questID == "progressive_quest3")
        {
            if (m_playerData.PlayerLevel > 2 || (m_playerData.PlayerLevel == 2 && m_playerData.AttributePoints == 0))
              return true;
        }
        else if (questID == "progressive_quest7")
        {
            if (m_playerData.PlayerLevel >= 4)
                return true;

        }
        else if (questID == "progressive_quest10" || questID == "progressive_quest12")
        {
            if (m_playerData.PlayerLevel >= 5)
                return true;
        }
        else if (questID == "progressive_quest15" || questID == "progressive_quest17")
        {
            // Holding more than one weapon is enough, so a player with two weapons passes both
            // quest15 and quest17.
            if (m_playerData.Inventory.WeaponsCount > 1)
                return true;
        }
        else if (questID == "progressive_quest18" || questID == "progressive_quest20")
        {
            if (m_playerData.Spells.SpellsCount > 0)
                return true;
        }else if (questID == "progressive_quest22")
        {
            if (m_playerData.Inventory.IsBarricadeMaxLevel)
                return true;
        }
        
        
        return false;
    }
    
    private void MigrateExistingUsersForSpells()
    {
        // Read once before the loop, so XP granted for quest18 does not change the level test, and
        // both quest18 and quest20 grant XP when the starting level is 6.
        int playerLevel = m_playerData.PlayerLevel;
        // Update spell quests state
            for (int i = 0; i < m_progressiveQuests.Length; i++)
            {
                QuestDef questDef = m_progressiveQuests[i];
                QuestData questData = m_questsData.GetProgressiveQuest(questDef.ID);

                if (questData == null)
                {
                    continue;
                }

                if (questDef.ID == "progressive_quest18")
                {
                    if (m_playerData.Spells.SpellsCount > 0)
                    {
                        // If it is the first time that this user achieves this level give him the xp reward and complete quest
                        if (playerLevel == 6)
                            m_playerData.AddExperience(questDef.RewardAmount);
                        
                        // Marks the quest ClaimedReward directly, so ClaimQuestReward never pays
                        // its reward type on top of the XP above.
                        SetQuestCompletedForExistingPlayer(questData);
                    }
                }else if (questDef.ID == "progressive_quest19")
                {
                    // quest19 completes on spells alone and grants no XP.
                    if (m_playerData.Spells.SpellsCount > 0)
                    {
                        SetQuestCompletedForExistingPlayer(questData);
                    }
                }else if (questDef.ID == "progressive_quest20")
                {
                    if (m_playerData.Spells.SpellsCount > 0)
                    {
                        // If it is the first time that this user achieves this level give him the xp reward and complete quest
                        if (playerLevel == 6)
                            m_playerData.AddExperience(questDef.RewardAmount);
                        
                        SetQuestCompletedForExistingPlayer(questData);
                    }
                }
            }

            // Remove quests with claimed rewards from the active quests
            for (int i = m_activeProgressiveQuests.Count - 1; i >= 0 ; i--)
            {
                // Walks backwards so that each Remove leaves the unvisited lower indices
                // unchanged, and claimed quests free their slots here.
                QuestData questData = m_questsData.GetProgressiveQuest(m_activeProgressiveQuests[i].ID);
                if (questData.IsRewardClaimed())
                {
                    m_activeProgressiveQuests.Remove(m_activeProgressiveQuests[i]);
                }
            }
            // Update Active quests
            RefreshActiveQuests();
    }
    public void MigrateExistingUser()
    {
        // The level and day are captured before any XP is granted, so every later branch judges
        // the player by the pre-migration level, even after AddExperience raises it.
        int initialPlayerLevel = m_playerData.PlayerLevel;
        long currentDayToSurvive = m_playerData.CurrentDayToSurvive;
        
        

        QuestDef pq4 = null, pq8 = null;
        for (int i = 0; i < m_progressiveQuests.Length; i++)
        {
            QuestDef questDef = m_progressiveQuests[i];
            QuestData questData = m_questsData.GetProgressiveQuest(questDef.ID);

            // Kept before the skip below, as quest5 and quest9 read these rewards whatever the
            // state of quest4 and quest8.
            if (questDef.ID == "progressive_quest4")
                pq4 = questDef;
            else if (questDef.ID == "progressive_quest8")
                pq8 = questDef;

            // Quests that are already completed or claimed, or that have no saved data, are left
            // as they are.
            if (questData == null || questData.IsCompleted() || questData.IsRewardClaimed())
            {
                continue;
            }

            if (questDef.ID == "progressive_quest1")
            {
                // Surviving past day 1 completes quest1, and the XP is added only at level 1.
                if (currentDayToSurvive > 1)
                {
                    // If it is the first time that this user achieves this level give him the xp reward and complete quest
                    if (initialPlayerLevel == 1)
                        m_playerData.AddExperience(questDef.RewardAmount);
                    
                    SetQuestCompletedForExistingPlayer(questData);
                }
                
            }else if (questDef.ID == "progressive_quest2")
            {
                // Each break stops the whole loop and leaves every later quest untouched: here at
                // level 1, at quest6 for level 2, at quest9 for level 3 and at quest14 for level
                // 4.
                if (initialPlayerLevel > 1)
                    SetQuestCompletedForExistingPlayer(questData);
                else if (initialPlayerLevel == 1)
                    break;
            }else if (questDef.ID == "progressive_quest3")
            {
                if (initialPlayerLevel == 2)
                {
                    int attributePoints = m_playerData.AttributePoints;
                    // 1 of his attribute points will have to have been spent, so we know that he is in level 2 and the only way to get more attributes is to increase level
                    if (attributePoints == 0)
                    {
                        // To encourage people to spend their attribute point give him some soft currency
                        m_playerData.AddCurrency(GameDataPlayer.ECurrency.Soft, questDef.RewardAmount);
                        SetQuestCompletedForExistingPlayer(questData);
                    }
                }else if (initialPlayerLevel == 3)
                {
                    // Level 3 also gets the quest's soft-currency amount, paid directly whatever
                    // its RewardType, while levels above 3 complete with no payout.
                    m_playerData.AddCurrency(GameDataPlayer.ECurrency.Soft, questDef.RewardAmount);
                    SetQuestCompletedForExistingPlayer(questData);
                }
                else if (initialPlayerLevel > 3)
                {
                    SetQuestCompletedForExistingPlayer(questData);
                }
            }else if (questDef.ID == "progressive_quest4")
            {
                if (initialPlayerLevel > 2)
                    SetQuestCompletedForExistingPlayer(questData);
            }else if (questDef.ID == "progressive_quest5")
            {
                if (initialPlayerLevel > 2)
                {
                    SetQuestCompletedForExistingPlayer(questData);
                }else if (initialPlayerLevel == 2)
                {
                    
                    // Check how much xp the player still needs to reach next player level
                    int requiredXPToLevelUp3 = m_playerData.GetNextLevelExperienceRequired(2) - m_playerData.PlayerExperience;
                    
                    // If he still needs less than the xp he is going to give him with this quest and plus the one to kill minions
                    // Then we consider the user 
                    if (requiredXPToLevelUp3 < pq4.RewardAmount + 15)
                    {
                        // Worked example: with 50 XP still needed and a quest4 reward of 40, 50 is
                        // less than 55, so quest5 completes. pq4 must have been set by an earlier
                        // array entry.
                        SetQuestCompletedForExistingPlayer(questData);
                    }
                }
            }else if (questDef.ID == "progressive_quest6")
            {
                // Levels above 3 complete quest6, and level 3 passes on to quest7.
                if (initialPlayerLevel > 3)
                    SetQuestCompletedForExistingPlayer(questData);

                if (initialPlayerLevel == 2)
                    break;
            }else if (questDef.ID == "progressive_quest7")
            {
                // quest7 completes here from level 3 upward, whereas IsQuestCompleted uses level 4
                // for the same ID.
                if (initialPlayerLevel >= 3)
                    SetQuestCompletedForExistingPlayer(questData);
            }else if (questDef.ID == "progressive_quest8")
            {
                if (initialPlayerLevel > 3)
                {
                    SetQuestCompletedForExistingPlayer(questData);
                }
            }else if (questDef.ID == "progressive_quest9")
            {
                if (initialPlayerLevel > 3)
                {
                    SetQuestCompletedForExistingPlayer(questData);
                }else if (initialPlayerLevel == 3)
                {
                    // Check how much xp the player still needs to reach next player level
                    int requiredXPToLevelUp4 = m_playerData.GetNextLevelExperienceRequired(3) - m_playerData.PlayerExperience;
                    
                    // If he still needs less than the xp he is going to give him with this quest and plus the one to upgrade barricade
                    // Then we consider the user
                    if (requiredXPToLevelUp4 < pq8.RewardAmount + 30)
                    {
                        // Same test as quest5, using quest8's reward plus 30: with 100 XP needed
                        // and a reward of 80, 100 is less than 110, so quest9 completes.
                        SetQuestCompletedForExistingPlayer(questData);
                    }
                }

                if (initialPlayerLevel == 3)
                    break;
            }else if (questDef.ID == "progressive_quest10")
            {
                if (initialPlayerLevel >= 4)
                    SetQuestCompletedForExistingPlayer(questData);
            }else if (questDef.ID == "progressive_quest11")
            {
                if (initialPlayerLevel > 4)
                    SetQuestCompletedForExistingPlayer(questData);
            }else if (questDef.ID == "progressive_quest12")
            {
                if (initialPlayerLevel >= 4)
                    SetQuestCompletedForExistingPlayer(questData);
            }else if (questDef.ID == "progressive_quest13")
            {
                if (initialPlayerLevel > 4)
                {
                    SetQuestCompletedForExistingPlayer(questData);
                }
            }else if (questDef.ID == "progressive_quest14")
            {
                // Level 5 reaches neither branch, so quest14 stays as it is and the loop goes on
                // to quest15.
                if (initialPlayerLevel > 5)
                {
                    SetQuestCompletedForExistingPlayer(questData);
                }else if (initialPlayerLevel == 4)
                {
                    break;
                }
            }else if (questDef.ID == "progressive_quest15")
            {
                if (initialPlayerLevel == 5)
                {
                    // At level 5, completion also needs weapon_bow2 in the inventory, and the XP
                    // is added before the quest is marked claimed.
                    if (m_playerData.Inventory.HasWeapon("weapon_bow2"))
                    {
                        // If it is the first time that this user achieves this level give him the xp reward and complete quest
                        if (initialPlayerLevel == 5)
                            m_playerData.AddExperience(questDef.RewardAmount);
                        
                        SetQuestCompletedForExistingPlayer(questData);
                    }
                }
                else if (initialPlayerLevel > 5)
                {
                    SetQuestCompletedForExistingPlayer(questData);
                }
            }else if (questDef.ID == "progressive_quest16")
            {
                if (initialPlayerLevel == 5)
                {
                    if (m_playerData.Inventory.HasWeapon("weapon_bow2"))
                    {
                        // If it is the first time that this user achieves this level give him the xp reward and complete quest
                        if (initialPlayerLevel == 5)
                            m_playerData.AddExperience(questDef.RewardAmount);
                        
                        SetQuestCompletedForExistingPlayer(questData);
                    }
                }
                else if (initialPlayerLevel > 5)
                {
                    SetQuestCompletedForExistingPlayer(questData);
                }
            }else if (questDef.ID == "progressive_quest17")
            {
                if (initialPlayerLevel > 5)
                {
                    SetQuestCompletedForExistingPlayer(questData);
                }
            }else if (questDef.ID == "progressive_quest18")
            {
                // For the spell quests, quest18 needs any spell, quest19 needs level 10 or more,
                // and quest20 and quest21 need both.
                if (m_playerData.Spells.SpellsCount > 0)
                {
                    SetQuestCompletedForExistingPlayer(questData);
                }
            }else if (questDef.ID == "progressive_quest19")
            {
                if (initialPlayerLevel > 9)
                {
                    SetQuestCompletedForExistingPlayer(questData);
                }
            }else if (questDef.ID == "progressive_quest20")
            {
                if (m_playerData.Spells.SpellsCount > 0 &&  initialPlayerLevel > 9)
                {
                    SetQuestCompletedForExistingPlayer(questData);
                }
            }else if (questDef.ID == "progressive_quest21")
            {
                if (m_playerData.Spells.SpellsCount > 0 &&  initialPlayerLevel > 9)
                {
                    SetQuestCompletedForExistingPlayer(questData);
                }
            }else if (questDef.ID == "progressive_quest22")
            {
                // Any barricade above level 1 completes quest22 here, whereas IsQuestCompleted
                // asks for the maximum level.
                if (m_playerData.Inventory.BarricadeLevel > 1)
                {
                    SetQuestCompletedForExistingPlayer(questData);
                }
            }
        }
        
        // Update Active quests
        for (int i = m_activeProgressiveQuests.Count - 1; i >= 0 ; i--)
        {
            // Same backward removal as in the spell migration, followed by a refresh that fills
            // the freed slots.
            QuestData questData = m_questsData.GetProgressiveQuest(m_activeProgressiveQuests[i].ID);
            if (questData.IsRewardClaimed())
            {
                m_activeProgressiveQuests.Remove(m_activeProgressiveQuests[i]);   
            }
        }
        // Update Active quests
        RefreshActiveQuests();
    }

    
    /// <summary>
    /// Drives a quest through all four transitions in order. Each guard passes only if the previous
    /// step landed, so a Locked quest ends at ClaimedReward and an Active one skips the first two.
    /// No reward is paid, no notification is shown, and the claim step clears the new-quest flag.
    /// Reordering the calls would leave most states unchanged.
    /// </summary>
    private void SetQuestCompletedForExistingPlayer(QuestData questData)
    {
        questData.UnlockQuest();
        questData.SetQuestActive();
        questData.SetQuestCompleted();
        questData.SetRewardClaimed();
    }

    #endregion
}
