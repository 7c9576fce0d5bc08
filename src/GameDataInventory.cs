using UnityEngine;
using System.Collections.Generic;
using RENNOTIA.Save;

/// <summary>
/// This holds the player's barricade level, owned weapons and potions with their equip slots.
/// Definitions come from Resources; the save keeps only IDs, the level, ownership and quantities.
/// </summary>
public class GameDataInventory
{
    public const int POTION_SLOTS = 2;

    // Player.
    private GameDataPlayer m_playerData;

    // Definitions.
    private ItemBarricadeDef m_barricadeDef;
    private Dictionary<string, ItemDef> m_weaponDefs;

    // Barricade.
    private int m_barricadeLevel;

    // Weapons.
    private HashSet<string> m_ownedWeapons;
    /// <summary>
    /// Null means the player's default weapon.
    /// </summary>
    private string m_equippedWeaponID;

    // Potions.
    private Dictionary<string, InventoryItem> m_potions;
    private InventoryItem[] m_potionSlots;

    // CLASS METHODS
    /// <summary>
    /// This runs inside the player's constructor, before a subclass has set its tag and default
    /// weapon, so both are read from the player only when needed.
    /// </summary>
    public GameDataInventory(GameDataPlayer playerData)
    {
        m_playerData = playerData;

        m_barricadeDef = Resources.LoadAll("Definitions/Barricades", typeof(ItemBarricadeDef))[0] as ItemBarricadeDef;

        m_weaponDefs = new Dictionary<string, ItemDef>();
        UnityEngine.Object[] weaponDefs = Resources.LoadAll("Definitions/Weapons", typeof(ItemDef));
        for (int i = 0; i < weaponDefs.Length; i++)
        {
            ItemDef weaponDef = weaponDefs[i] as ItemDef;
            m_weaponDefs[weaponDef.ID] = weaponDef;
        }

        ResetData();
    }

    // PUBLIC METHODS
    public void ResetData()
    {
        m_barricadeLevel = 1;
        m_ownedWeapons = new HashSet<string>();
        m_equippedWeaponID = null;

        m_potions = new Dictionary<string, InventoryItem>();
        UnityEngine.Object[] potionDefs = Resources.LoadAll("Definitions/Potions", typeof(ItemPotionDef));
        for (int i = 0; i < potionDefs.Length; i++)
        {
            ItemPotionDef potionDef = potionDefs[i] as ItemPotionDef;
            m_potions[potionDef.ID] = new InventoryItem(potionDef, true);
        }

        m_potionSlots = new InventoryItem[POTION_SLOTS];
    }

    public void Load(SaveFile saveFile)
    {
        string tag = m_playerData.SaveDataTag;

        m_barricadeLevel = saveFile.Read<int>(string.Format("{0}.GameDataInventory.BarricadeLevel", tag), m_barricadeLevel);

        foreach (string weaponID in m_weaponDefs.Keys)
        {
            if (saveFile.Read<bool>(string.Format("{0}.GameDataInventory.Weapon.{1}.Owned", tag, weaponID), false))
            {
                m_ownedWeapons.Add(weaponID);
            }
        }
        m_equippedWeaponID = saveFile.Read<string>(string.Format("{0}.GameDataInventory.EquippedWeapon", tag), m_equippedWeaponID);

        foreach (KeyValuePair<string, InventoryItem> potion in m_potions)
        {
            potion.Value.Quantity = saveFile.Read<int>(string.Format("{0}.GameDataInventory.Potion.{1}.Quantity", tag, potion.Key), potion.Value.Quantity);
        }

        // A slot keeps the potion's ID, or an empty string when nothing is equipped.
        for (int i = 0; i < m_potionSlots.Length; i++)
        {
            string potionID = saveFile.Read<string>(string.Format("{0}.GameDataInventory.PotionSlot{1}", tag, i), string.Empty);
            InventoryItem potion;
            m_potionSlots[i] = m_potions.TryGetValue(potionID, out potion) ? potion : null;
        }
    }

    public void Save(SaveFile saveFile)
    {
        string tag = m_playerData.SaveDataTag;

        saveFile.Write<int>(string.Format("{0}.GameDataInventory.BarricadeLevel", tag), m_barricadeLevel);

        foreach (string weaponID in m_weaponDefs.Keys)
        {
            saveFile.Write<bool>(string.Format("{0}.GameDataInventory.Weapon.{1}.Owned", tag, weaponID), HasWeapon(weaponID));
        }
        saveFile.Write<string>(string.Format("{0}.GameDataInventory.EquippedWeapon", tag), EquippedWeaponID);

        foreach (KeyValuePair<string, InventoryItem> potion in m_potions)
        {
            saveFile.Write<int>(string.Format("{0}.GameDataInventory.Potion.{1}.Quantity", tag, potion.Key), potion.Value.Quantity);
        }

        for (int i = 0; i < m_potionSlots.Length; i++)
        {
            string potionID = m_potionSlots[i] != null ? m_potionSlots[i].ItemDef.ID : string.Empty;
            saveFile.Write<string>(string.Format("{0}.GameDataInventory.PotionSlot{1}", tag, i), potionID);
        }
    }

    /// <summary>
    /// The player's default weapon is always owned.
    /// </summary>
    public bool HasWeapon(string weaponID)
    {
        return weaponID == m_playerData.DefaultWeaponID || m_ownedWeapons.Contains(weaponID);
    }

    /// <summary>
    /// One ID to InventoryItem entry per potion definition, including potions with no quantity
    /// left.
    /// </summary>
    public Dictionary<string, InventoryItem> GetAllPotionItems()
    {
        return m_potions;
    }

    /// <summary>
    /// Null for an empty slot.
    /// </summary>
    public InventoryItem GetEquippedPotion(int slotIndex)
    {
        return m_potionSlots[slotIndex];
    }

    public void EquipPotion(InventoryItem potionItem, int slotIndex)
    {
        m_potionSlots[slotIndex] = potionItem;
    }

    public void SetPotionSlotEmpty(int slotIndex)
    {
        m_potionSlots[slotIndex] = null;
    }

    // PROPERTIES
    public float BarricadeHealth { get { return m_barricadeDef.GetHealth(m_barricadeLevel); } }
    public int BarricadeLevel { get { return m_barricadeLevel; } }
    public bool IsBarricadeMaxLevel { get { return m_barricadeLevel >= m_barricadeDef.MaxLevel; } }

    public int WeaponsCount
    {
        get
        {
            int count = m_ownedWeapons.Count;
            string defaultWeaponID = m_playerData.DefaultWeaponID;
            if (!string.IsNullOrEmpty(defaultWeaponID) && !m_ownedWeapons.Contains(defaultWeaponID))
            {
                count++;
            }
            return count;
        }
    }

    /// <summary>
    /// The default weapon until the save names another owned one.
    /// </summary>
    private string EquippedWeaponID
    {
        get
        {
            if (string.IsNullOrEmpty(m_equippedWeaponID) || !HasWeapon(m_equippedWeaponID))
            {
                return m_playerData.DefaultWeaponID;
            }
            return m_equippedWeaponID;
        }
    }

    /// <summary>
    /// Null when no weapon definition has the equipped ID.
    /// </summary>
    public ItemDef EquippedWeaponDef
    {
        get
        {
            ItemDef weaponDef;
            m_weaponDefs.TryGetValue(EquippedWeaponID, out weaponDef);
            return weaponDef;
        }
    }
}
