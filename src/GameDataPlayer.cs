/*
 * Holds one character's saved progress: survival day, level and experience, two currencies,
 * unspent attribute points, seven attribute scores, and the inventory, spell and quest
 * sub-objects. It turns the scores into combat values through fixed per-point multipliers. The
 * constructor builds the experience table once, then ResetData creates fresh sub-objects and
 * default scores. Load and Save read and write every field under keys prefixed by SaveDataTag,
 * then pass the same SaveFile to the inventory, spells, quests and the zones manager.
 * AddExperience raises the level and announces it with a PlayerLevelUP message.
 */
using UnityEngine;
using System;
using RENNOTIA.Debugging;
using RENNOTIA.Save;
using com.ootii.Messages;
using DarkTonic.MasterAudio;

public class GameDataPlayer
{
    /// <summary>
    /// Also the length of the experience table, which has one entry for each level from 1 to 99.
    /// </summary>
    public const int MAX_PLAYER_LEVEL = 99;
    public enum EAttribute
    {
        Strength = 0,
        Endurance = 1,
        Agility = 2,
        Wisdom = 3,
        Intelligence = 4,
        Willpower = 5,
        Charisma = 6
    }

    public enum ECurrency
    {
        Soft = 0,
        Hard = 1
    }

    // Player survival.
    private DateTime m_timestamp;
    /// <summary>
    /// Starts at 1 and is advanced one day at a time by SetNextDayToSurvive.
    /// </summary>
    private long m_currentDayToSurvive = 1;

    // Player progression.
    private int m_playerLevel = 1;
    private int m_playerExperience = 0; // how much experience has been achieved under the current level
    /// <summary>
    /// Index level - 1 holds the requirement for that level; filled once by
    /// GenerateLevelExperiences and never rebuilt.
    /// </summary>
    private int[] m_levelExperiences = new int[MAX_PLAYER_LEVEL]; // how much experience is needed to level up
    private int m_softCurrency = 0;
    private int m_hardCurrency = 0;
    private int m_attributePoints = 0;

    // Player data.
    private GameDataInventory m_inventory;
    private GameDataSpells m_spells;
    private GameDataQuests m_questsData;

    // Attribute modifiers.
    public const float MANA_REGEN_BASE_AMOUNT = 0.1f;
    public const float MANA_REGEN_INTERVAL = 0.2f;
    public const float DAMAGE_PER_STRENGTH = 5f;
    public const float DAMAGE_REDUCTION_PER_ENDURANCE = 1.5f;
    public const float ATTACK_SPEED_PER_AGILITY = 1.5f;
    public const int MANA_REGEN_PER_WISDOM = 2;
    public const int SPELL_DAMAGE_PER_INTELIGENCE = 2;
    public const int MANA_PER_WILLPOWER = 5;
    public const int COST_REDUCTION_PER_CHARISMA = 1;
    public const int MAX_STRENGTH = 50;
    public const int MAX_ENDURANCE = 50;
    public const int MAX_AGILITY = 50;
    public const int MAX_WISDOM = 50;
    public const int MAX_INTELIGENCE = 50;
    public const int MAX_WILLPOWER = 50;
    public const int MAX_CHARISMA = 50;

    /// <summary>
    /// Protected so a subclass can set its own starting scores in SetDefaultAttributes; these
    /// initial 1s are overwritten by ResetData during construction.
    /// </summary>
    protected int m_attributeStrength = 1;
    protected int m_attributeEndurance = 1;
    protected int m_attributeAgility = 1;
    protected int m_attributeWisdom = 1;
    protected int m_attributeIntelligence = 1;
    protected int m_attributeWillpower = 1;
    protected int m_attributeCharisma = 1;

    /// <summary>
    /// Prefix of every save key written by this object and by the spell and quest data. A subclass
    /// changes it so its data sits under different keys in the same save file.
    /// </summary>
    protected string m_saveDataTag = "GameDataPlayer";

    /// <summary>
    /// Empty in the base class; GameDataPlayerRanger assigns its own ID.
    /// </summary>
    protected string m_defaultWeaponID = string.Empty;

    // PROPERTIES
    public System.DateTime Timestamp { get { return m_timestamp; } }
    public long CurrentDayToSurvive { get { return m_currentDayToSurvive; } }
    public int PlayerLevel { get { return m_playerLevel; } }
    public int PlayerExperience { get { return m_playerExperience; } }
    public int AttributePoints { get { return m_attributePoints; } }
    /// <summary>
    /// Health is not stored here; it is read from the inventory's barricade health.
    /// </summary>
    public float PlayerHealth { get { return m_inventory.BarricadeHealth; } }
    /// <summary>
    /// Example: Endurance 4 gives 4 * 1.5 = 6.
    /// </summary>
    public float DamageReduction { get { return GetAttribute(EAttribute.Endurance) * DAMAGE_REDUCTION_PER_ENDURANCE; } }
    public float PlayerMana { get { return GetAttribute(EAttribute.Willpower) * MANA_PER_WILLPOWER; } }
    /// <summary>
    /// Same Wisdom bonus that PlayerManaRegenAmount applies as a percentage.
    /// </summary>
    public float PlayerManaRegen { get { return GetAttribute(EAttribute.Wisdom) * MANA_REGEN_PER_WISDOM; } }
    public float PlayerManaRegenAmount
    {
        get
        {
            float manaRegenBonus = GetAttribute(EAttribute.Wisdom) * MANA_REGEN_PER_WISDOM;
            // The Wisdom bonus is a percentage increase on the base amount. Wisdom 2 gives a bonus
            // of 4, so 0.1 + 4 * 0.1 / 100 = 0.104.
            return MANA_REGEN_BASE_AMOUNT + manaRegenBonus * MANA_REGEN_BASE_AMOUNT / 100f;
        }
    }
    public float PlayerDamage { get { return GetAttribute(EAttribute.Strength) * DAMAGE_PER_STRENGTH; } }
    /// <summary>
    /// Spell power starts at 100 and adds 2 per Intelligence point, so Intelligence 1 gives 102.
    /// </summary>
    public float PlayerSpellPower { get { return 100 + GetAttribute(EAttribute.Intelligence) * SPELL_DAMAGE_PER_INTELIGENCE; } }
    public float PlayerAttackSpeed { get { return GetAttribute(EAttribute.Agility) * ATTACK_SPEED_PER_AGILITY; } }
    public float CostReduction { get { return GetAttribute(EAttribute.Charisma) * COST_REDUCTION_PER_CHARISMA; } }
    public string SaveDataTag { get { return m_saveDataTag; } }
    public string DefaultWeaponID { get { return m_defaultWeaponID; } }
    public GameDataInventory Inventory { get { return m_inventory; } }
    public GameDataSpells Spells { get { return m_spells; } }
    public GameDataQuests QuestsData { get { return m_questsData; } }

    // CLASS METHODS
    public GameDataPlayer()
    {
        // The table must exist before any experience requirement is read, and ResetData does not
        // rebuild it.
        GenerateLevelExperiences();

        // ResetData calls the virtual SetDefaultAttributes, so a subclass override already runs
        // here, before the subclass constructor body.
        ResetData();
    }

    /// <summary>
    /// Replaces the sub-objects with new instances rather than clearing them, so references handed
    /// out earlier keep pointing at the old data. It also resets the zones manager, so
    /// ZonesManager.Instance must be available whenever a GameDataPlayer is constructed.
    /// </summary>
    public virtual void ResetData()
    {
        // Player data.
        m_inventory = new GameDataInventory(this);
        m_spells = new GameDataSpells(this);
        m_questsData = new GameDataQuests(this);

        // Player survival.
        m_currentDayToSurvive = 1;

        // Player progression.
        m_playerLevel = 1;
        m_playerExperience = 0;
        m_attributePoints = 0;
        m_softCurrency = 0;
        m_hardCurrency = 0;
        m_timestamp = System.DateTime.UtcNow;

        SetDefaultAttributes();

        ZonesManager.Instance.ResetData();
    }

    /// <summary>
    /// Each read uses the current in-memory value as its fallback, so a key missing from the file
    /// leaves that field as it was, for example at its reset default. Sub-objects load after the
    /// scalar fields, and the quests manager is initialised last.
    /// </summary>
    public virtual void Load(SaveFile saveFile)
    {
        // Player survival.
        m_timestamp = saveFile.ReadDateTime(m_saveDataTag + ".Timestamp", System.DateTime.UtcNow);
        m_currentDayToSurvive = saveFile.Read<long>(m_saveDataTag + ".CurrentDayToSurvive", m_currentDayToSurvive);

        // Player progression.
        m_playerLevel = saveFile.Read<int>(m_saveDataTag + ".PlayerLevel", m_playerLevel);
        m_playerExperience = saveFile.Read<int>(m_saveDataTag + ".PlayerExperience", m_playerExperience);
        m_attributePoints = saveFile.Read<int>(m_saveDataTag + ".AttributePoints", m_attributePoints);
        m_softCurrency = saveFile.Read<int>(m_saveDataTag + ".SoftCurrency", m_softCurrency);
        m_hardCurrency = saveFile.Read<int>(m_saveDataTag + ".HardCurrency", m_hardCurrency);
        m_attributeStrength = saveFile.Read<int>(m_saveDataTag + ".AttributeStrength", m_attributeStrength);
        m_attributeEndurance = saveFile.Read<int>(m_saveDataTag + ".AttributeEndurance", m_attributeEndurance);
        m_attributeAgility = saveFile.Read<int>(m_saveDataTag + ".AttributeAgility", m_attributeAgility);
        m_attributeWisdom = saveFile.Read<int>(m_saveDataTag + ".AttributeWisdom", m_attributeWisdom);
        m_attributeIntelligence = saveFile.Read<int>(m_saveDataTag + ".AttributeIntelligence", m_attributeIntelligence);
        m_attributeWillpower = saveFile.Read<int>(m_saveDataTag + ".AttributeWillpower", m_attributeWillpower);
        m_attributeCharisma = saveFile.Read<int>(m_saveDataTag + ".AttributeCharisma", m_attributeCharisma);

        m_inventory.Load(saveFile);
        m_spells.Load(saveFile);
        m_questsData.Load(saveFile);
        ZonesManager.Instance.Load(saveFile, m_saveDataTag);

        QuestsManager.Instance.Initialise();
    }

    public virtual void Save(SaveFile saveFile)
    {
        // The timestamp is refreshed on every save, so the stored value records when the save
        // happened.
        m_timestamp = System.DateTime.UtcNow;
        saveFile.WriteDateTime(m_saveDataTag + ".Timestamp", m_timestamp);
        // Keys mirror those read in Load. A key renamed here must also be renamed there, or that
        // value falls back to its default on load.
        saveFile.Write<long>(m_saveDataTag + ".CurrentDayToSurvive", m_currentDayToSurvive);
        saveFile.Write<int>(m_saveDataTag + ".PlayerLevel", m_playerLevel);
        saveFile.Write<int>(m_saveDataTag + ".PlayerExperience", m_playerExperience);
        saveFile.Write<int>(m_saveDataTag + ".AttributePoints", m_attributePoints);
        saveFile.Write<int>(m_saveDataTag + ".SoftCurrency", m_softCurrency);
        saveFile.Write<int>(m_saveDataTag + ".HardCurrency", m_hardCurrency);
        saveFile.Write<int>(m_saveDataTag + ".AttributeStrength", m_attributeStrength);
        saveFile.Write<int>(m_saveDataTag + ".AttributeEndurance", m_attributeEndurance);
        saveFile.Write<int>(m_saveDataTag + ".AttributeAgility", m_attributeAgility);
        saveFile.Write<int>(m_saveDataTag + ".AttributeWisdom", m_attributeWisdom);
        saveFile.Write<int>(m_saveDataTag + ".AttributeIntelligence", m_attributeIntelligence);
        saveFile.Write<int>(m_saveDataTag + ".AttributeWillpower", m_attributeWillpower);
        saveFile.Write<int>(m_saveDataTag + ".AttributeCharisma", m_attributeCharisma);

        // Sub-objects write in the same order Load reads them.
        m_inventory.Save(saveFile);
        m_spells.Save(saveFile);
        m_questsData.Save(saveFile);
        ZonesManager.Instance.Save(saveFile, m_saveDataTag);
    }

    public void SetNextDayToSurvive()
    {
        m_currentDayToSurvive++;
    }

    /// <summary>
    /// At most one level is gained per call, and none past MAX_PLAYER_LEVEL. Any leftover experience
    /// stays in the new level even if it already exceeds that level's requirement.
    /// </summary>
    public void AddExperience(int experience)
    {
        // Example using the table's first entry of 44: at level 1 with 30 experience, adding 20
        // makes 50. That reaches 44, so the level becomes 2, one attribute point is granted and 6
        // experience carries over.
        m_playerExperience += experience;

        // Read before the level check. At level 99 the index is 98, the last entry, so the lookup
        // stays in range even though no level can be gained.
        int requiredXP = m_levelExperiences[m_playerLevel - 1];

        if (m_playerLevel < MAX_PLAYER_LEVEL && m_playerExperience >= requiredXP)
        {
            m_playerLevel++;
            m_attributePoints++;
            m_playerExperience -= requiredXP;

            // Sent after the level has already been raised, so GameFeatureEnabler's refresh on
            // this message sees the new level.
            MessageDispatcher.SendMessage("PlayerLevelUP");
        }
    }

    public int GetNextLevelExperienceRequired(int level)
    {
        // Levels above the maximum report 0 required experience.
        if (level > MAX_PLAYER_LEVEL)
        {
            return 0;
        }
        // The level must be at least 1, since it is used as level - 1.
        return m_levelExperiences[level - 1];
    }

    public int GetNextLevelExperienceRequired()
    {
        // Requirement for the current level, the same value AddExperience compares against.
        return GetNextLevelExperienceRequired(m_playerLevel);
    }

    /// <summary>
    /// Negative amounts spend currency. A balance that would drop below zero is clamped at zero, so
    /// 30 soft plus -50 leaves 0.
    /// </summary>
    public void AddCurrency(ECurrency currencyType, int currency)
    {
        switch (currencyType)
        {
            case ECurrency.Soft:
                m_softCurrency += currency;
                if (m_softCurrency < 0)
                {
                    m_softCurrency = 0;
                }
                break;
            case ECurrency.Hard:
                m_hardCurrency += currency;
                if (m_hardCurrency < 0)
                {
                    m_hardCurrency = 0;
                }
                break;
        }
    }

    public int GetCurrency(ECurrency currencyType)
    {
        switch (currencyType)
        {
            case ECurrency.Soft: return m_softCurrency;
            case ECurrency.Hard: return m_hardCurrency;
        }

        // Reached only for values outside the two enum members.
        return 0;
    }

    /// <summary>
    /// Adds the value as given, without comparing against GetMaxAttributeValue and without spending
    /// attribute points; SpendAttributePoint is a separate call.
    /// </summary>
    public void IncrementAttribute(EAttribute attribute, int value = 1)
    {
        switch (attribute)
        {
            case EAttribute.Agility: m_attributeAgility += value; break;
            case EAttribute.Charisma: m_attributeCharisma += value; break;
            case EAttribute.Endurance: m_attributeEndurance += value; break;
            case EAttribute.Intelligence: m_attributeIntelligence += value; break;
            case EAttribute.Strength: m_attributeStrength += value; break;
            case EAttribute.Willpower: m_attributeWillpower += value; break;
            case EAttribute.Wisdom: m_attributeWisdom += value; break;
        }
    }

    public void DecrementAttribute(EAttribute attribute, int value = 1)
    {
        // Each case subtracts only when the current score is above zero, so a score of zero is
        // left unchanged.
        switch (attribute)
        {
            case EAttribute.Agility:
                if (m_attributeAgility > 0)
                {
                    m_attributeAgility -= value;
                }
                break;
            case EAttribute.Charisma:
                if (m_attributeCharisma > 0)
                {
                    m_attributeCharisma -= value;
                }
                break;
            case EAttribute.Endurance:
                if (m_attributeEndurance > 0)
                {
                    m_attributeEndurance -= value;
                }
                break;
            case EAttribute.Intelligence:
                if (m_attributeIntelligence > 0)
                {
                    m_attributeIntelligence -= value;
                }
                break;
            case EAttribute.Strength:
                if (m_attributeStrength > 0)
                {
                    m_attributeStrength -= value;
                }
                break;
            case EAttribute.Willpower:
                if (m_attributeWillpower > 0)
                {
                    m_attributeWillpower -= value;
                }
                break;
            case EAttribute.Wisdom:
                if (m_attributeWisdom > 0)
                {
                    m_attributeWisdom -= value;
                }
                break;
        }
    }

    public int GetAttribute(EAttribute attribute)
    {
        switch (attribute)
        {
            case EAttribute.Agility: return m_attributeAgility;
            case EAttribute.Charisma: return m_attributeCharisma;
            case EAttribute.Endurance: return m_attributeEndurance;
            case EAttribute.Intelligence: return m_attributeIntelligence;
            case EAttribute.Strength: return m_attributeStrength;
            case EAttribute.Willpower: return m_attributeWillpower;
            case EAttribute.Wisdom: return m_attributeWisdom;

            default:
                break;
        }

        // Undefined enum values read as 0.
        return 0;
    }

    /// <summary>
    /// Every attribute's maximum is currently 50.
    /// </summary>
    public int GetMaxAttributeValue(EAttribute attribute)
    {
        switch (attribute)
        {
            case EAttribute.Agility: return MAX_AGILITY;
            case EAttribute.Charisma: return MAX_CHARISMA;
            case EAttribute.Endurance: return MAX_ENDURANCE;
            case EAttribute.Intelligence: return MAX_INTELIGENCE;
            case EAttribute.Strength: return MAX_STRENGTH;
            case EAttribute.Willpower: return MAX_WILLPOWER;
            case EAttribute.Wisdom: return MAX_WISDOM;
        }

        return 0;
    }

    /// <summary>
    /// Does nothing when no points are left, so this call never takes the count below zero.
    /// </summary>
    public void SpendAttributePoint()
    {
        if (m_attributePoints > 0)
        {
            m_attributePoints--;
        }
    }

    /// <summary>
    /// Adds points with no upper limit.
    /// </summary>
    public void GiveAttributePoints(int points = 1)
    {
        m_attributePoints += points;
    }

    // PROTECTED METHODS
    private void GenerateLevelExperiences()
    {
        // xpTotal is a running sum over all levels so far, so each requirement grows with every
        // level before it.
        int xpTotal = 0;
        int xpLevel = 0;

        for (int i = 1; i <= m_levelExperiences.Length; i++)
        {
            // i / 7.0f is float division, so the exponent grows in steps of one seventh. For i =
            // 1: 1 + 160 * 2^(1/7) ≈ 177.65, which floors to 177.
            xpTotal += (int)Mathf.Floor(i + 160 * Mathf.Pow(2, i / 7.0f));
            // A quarter of the running total, using integer division. Level 1 needs 177 / 4 = 44.
            // Level 2 adds floor(2 + 160 * 2^(2/7)) = 197, making 374 and a requirement of 93.
            // Level 3 adds 218, for 148.
            xpLevel = xpTotal / 4;

            // Logs all 99 requirements on every construction.
            RENNOTIA.Debugging.Debug.Log("Level " + i + " - " + xpLevel + " xp");
            m_levelExperiences[i - 1] = xpLevel;
        }
    }

    /// <summary>
    /// Every score starts at 1; a subclass overrides this to give its own spread.
    /// </summary>
    protected virtual void SetDefaultAttributes()
    {
        m_attributeStrength = 1;
        m_attributeEndurance = 1;
        m_attributeAgility = 1;
        m_attributeWisdom = 1;
        m_attributeIntelligence = 1;
        m_attributeWillpower = 1;
        m_attributeCharisma = 1;
    }
}
