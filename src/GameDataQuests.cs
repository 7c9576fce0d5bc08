/*
 * Builds progressive-quest records from every QuestDef asset under
 * Resources/Definitions/Quests/Progressive, pairing each with its saved state and progress, and
 * saves them back under the player's save tag. Lookups go by quest ID and return null for unknown
 * IDs.
 */
using UnityEngine;
using System.Collections.Generic;
using RENNOTIA.Save;

public class GameDataQuests
{
    // Player.
    private GameDataPlayer m_playerData;

    // Quests.
    private Dictionary<string, QuestData> m_progressiveQuests; // List of progressive quests.

    // CLASS METHODS
    public GameDataQuests(GameDataPlayer playerData)
    {
        m_playerData = playerData;

        ResetData();
    }

    // PUBLIC METHODS
    public void ResetData()
    {
        m_progressiveQuests = new Dictionary<string, QuestData>();
    }

    public void Load(SaveFile saveFile)
    {
        // Definitions come from the project's resources, not from the save file, so a new quest
        // asset appears on the next load with state Locked.
        UnityEngine.Object[] questDefs = Resources.LoadAll("Definitions/Quests/Progressive", typeof(QuestDef));

        for (int i = 0; i < questDefs.Length; i++)
        {
            QuestDef questDef = questDefs[i] as QuestDef;
            QuestData.EState state = saveFile.Read<QuestData.EState>(string.Format("{0}.Quest.{1}.State", m_playerData.SaveDataTag, questDef.ID), QuestData.EState.Locked);
            QuestData questData = null;

            // Only count, kill and task definitions get a record; any other QuestDef subtype is
            // skipped and cannot be looked up.
            if (questDef is QuestCountDef)
            {
                questData = new QuestCountData(questDef, state);
            }
            else if (questDef is QuestKillDef)
            {
                questData = new QuestKillData(questDef, state);
            }
            else if (questDef is QuestTaskDef)
            {
                questData = new QuestTaskData(questDef, state);
            }

            if (questData != null)
            {
                questData.Load(saveFile, m_playerData.SaveDataTag);
                
                // Dictionary.Add throws on a repeated ID, so loading relies on unique quest IDs
                // and on a dictionary left empty by ResetData.
                m_progressiveQuests.Add(questDef.ID, questData);
            }
        }
    }

    public void Save(SaveFile saveFile)
    {
        // Only records created by Load exist, so only those are written.
        foreach (KeyValuePair<string, QuestData> item in m_progressiveQuests)
        {
            item.Value.Save(saveFile, m_playerData.SaveDataTag);
        }
    }

    /// <summary>
    /// Returns the progressive quest with this ID, or null.
    /// </summary>
    public QuestData GetQuest(string questID)
    {
        QuestData questData = GetProgressiveQuest(questID);

        if (questData != null)
        {
            return questData;
        }

        return null;
    }

    public QuestData GetProgressiveQuest(string questID)
    {
        if (m_progressiveQuests.ContainsKey(questID))
        {
            return m_progressiveQuests[questID];
        }

        return null;
    }
}
