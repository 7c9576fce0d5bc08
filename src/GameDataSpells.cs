/*
 * Tracks which spells the player knows, with their levels, and four spell slots, each holding an
 * owned flag and an equipped spell definition. Slot 0 is owned after every reset; the other slots'
 * ownership, and each known spell's level and slot, come from the save file under the player's
 * save tag. Save writes a level and a slot index, -1 when unequipped, for each known spell and
 * then each slot's owned flag. Load reads them back and treats level 0 as not known.
 */
using UnityEngine;
using System.Collections.Generic;
using RENNOTIA.Save;

public class GameDataSpells
{
    // Player.
    private GameDataPlayer m_playerData;

    // Spells.
    private Dictionary<string, InventoryItem> m_spells;
    /// <summary>
    /// Slot entries are always non-null; an empty slot has a null ItemDef rather than a null entry.
    /// </summary>
    private InventoryItem[] m_spellSlots;

    // CLASS METHODS
    public GameDataSpells(GameDataPlayer playerData)
    {
        m_playerData = playerData;

        ResetData();
    }

    // PUBLIC METHODS
    public void ResetData()
    {
        m_spells = new Dictionary<string, InventoryItem>();
        // Fixed at four slots; every range check below uses this length.
        m_spellSlots = new InventoryItem[4];
        for (int i = 0; i < m_spellSlots.Length; i++)
		{
            InventoryItem spellItem = new InventoryItem(null, false);
            m_spellSlots[i] = spellItem;
		}
        m_spellSlots[0].Owned = true; // Unlocks first spell slot by default.
    }

    public void Load(SaveFile saveFile)
    {
        // Spell slots.
        for (int i = 1; i < m_spellSlots.Length; i++) // Ignore the first spell slot by default.
        {
            // Ownership missing from the file counts as not owned.
            bool owned = saveFile.Read<bool>(string.Format("{0}.GameDataSpells.SpellSlot{1}.Owned", m_playerData.SaveDataTag, i), false);
            m_spellSlots[i].Owned = owned;
        }

        // Spells.
        UnityEngine.Object[] spellItems = Resources.LoadAll("Definitions/Spells", typeof(ItemDef)); // Get all spell resources in folder.
        for (int i = 0; i < spellItems.Length; i++)
        {
            ItemSpellDef spellDef = spellItems[i] as ItemSpellDef;
            // Level 0, which is also the default for a missing key, means the spell is not known
            // and nothing is added.
            int level = saveFile.Read<int>(string.Format("{0}.GameDataSpells.Spell.{1}", m_playerData.SaveDataTag, spellDef.ID), 0);

            if (level > 0)
            {
                InventoryItem spell = new InventoryItem(spellDef, level, true);

                // Add throws on a duplicate ID, so Load expects the empty dictionary that
                // ResetData leaves.
                m_spells.Add(spellDef.ID, spell);

                // A slot index of -1 means the spell is not equipped. Equipping sets the slot's
                // definition, as EquipSpell does.
                int slotIndex = saveFile.Read<int>(string.Format("{0}.GameDataSpells.{1}.SpellSlot", m_playerData.SaveDataTag, spellDef.ID), -1);
                if (slotIndex > -1)
                {
                    m_spellSlots[slotIndex].ItemDef = spellDef;
                }
            }
        }
    }

    public void Save(SaveFile saveFile)
    {
        foreach (KeyValuePair<string, InventoryItem> spell in m_spells)
        {
            saveFile.Write<int>(string.Format("{0}.GameDataSpells.Spell.{1}", m_playerData.SaveDataTag, spell.Key), spell.Value.Level);

            int slotIndex = -1;
            // Takes the first slot holding this spell, so if the same definition sits in two
            // slots, only the lower index is saved.
            for (int i = 0; i < m_spellSlots.Length; i++)
            {
                if (m_spellSlots[i].ItemDef != null && m_spellSlots[i].ItemDef.ID == spell.Key)
                {
                    slotIndex = i;
                    break;
                }
            }

            saveFile.Write<int>(string.Format("{0}.GameDataSpells.{1}.SpellSlot", m_playerData.SaveDataTag, spell.Key), slotIndex);
        }

        // Slot 0's flag is written too, although Load never reads it back.
        for (int i = 0; i < m_spellSlots.Length; i++)
        {
            saveFile.Write<bool>(string.Format("{0}.GameDataSpells.SpellSlot{1}.Owned", m_playerData.SaveDataTag, i), m_spellSlots[i].Owned);
        }
    }

    public void AddSpell(ItemSpellDef spellDef)
    {
        if (m_spells.ContainsKey(spellDef.ID) == false)
        {
            // Added only if not already known, so adding a known spell leaves its level untouched.
            InventoryItem spell = new InventoryItem(spellDef, true);
            m_spells.Add(spellDef.ID, spell);
        }
    }

    public void RemoveSpell(ItemSpellDef spellDef)
    {
        if (m_spells.ContainsKey(spellDef.ID) == true)
        {
            // The definition stays in any slot that holds it.
            m_spells.Remove(spellDef.ID);
        }
    }

    public void UpgradeSpell(ItemSpellDef spellDef)
    {
        if (m_spells.ContainsKey(spellDef.ID) == true)
        {
            // No cap is applied here; IsSpellMaxLevel compares the level against the definition's
            // MaxLevel.
            m_spells[spellDef.ID].IncreaseLevel();
        }
    }

    public bool HasSpell(ItemSpellDef spellDef)
    {
        return m_spells.ContainsKey(spellDef.ID);
    }

    public bool HasSpell(string ID)
    {
        return m_spells.ContainsKey(ID);
    }

    public void UnlockSpellSlot(int slotIndex)
    {
        if (slotIndex >= 0 && slotIndex < m_spellSlots.Length) // Check if within range.
        {
            m_spellSlots[slotIndex].Owned = true;
        }
    }

    public bool HasSpellSlot(int slotIndex)
    {
        if (slotIndex >= 0 && slotIndex < m_spellSlots.Length) // Check if within range.
        {
            return m_spellSlots[slotIndex].Owned;
        }

        return false;
    }

    /// <summary>
    /// Returns the slot entry itself whether or not it is owned; an empty slot returns an entry
    /// whose ItemDef is null.
    /// </summary>
    public InventoryItem GetEquippedSpell(int slotIndex)
    {
        if (slotIndex < m_spellSlots.Length) // Check if within range.
        {
            return m_spellSlots[slotIndex];
        }

        return null;
    }

    /// <summary>
    /// Neither the slot's ownership nor whether the spell is known is checked here.
    /// </summary>
    public void EquipSpell(ItemSpellDef spellDef, int slotIndex)
    {
        if (slotIndex < m_spellSlots.Length) // Check if within range.
        {
            m_spellSlots[slotIndex].ItemDef = spellDef;
        }
    }

    public void SetSpellSlotEmpty(int slotIndex)
    {
        if (slotIndex < m_spellSlots.Length) // Check if within range.
        {
            m_spellSlots[slotIndex].ItemDef = null;
        }
    }

    /// <summary>
    /// Unknown spells report 0, the same value the save format uses for a spell that is not known.
    /// </summary>
    public int GetSpellLevel(ItemSpellDef spellDef)
    {
        if (m_spells.ContainsKey(spellDef.ID) == true)
        {
            return m_spells[spellDef.ID].Level;
        }
        return 0;
    }

    public bool IsSpellMaxLevel(ItemSpellDef spellDef)
    {
        if (m_spells.ContainsKey(spellDef.ID) == true)
        {
            return m_spells[spellDef.ID].Level >= spellDef.MaxLevel;
        }
        // A spell that is not known is never at max level.
        return false;
    }

    public int SpellsCount { get { return m_spells.Count; } }
}
