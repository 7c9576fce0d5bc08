/// <summary>
/// Ranger player data that saves under its own tag, defaults to the weapon_bow1 ID and starts with
/// its own attribute spread, highest in Agility at 8.
/// </summary>
public class GameDataPlayerRanger : GameDataPlayer
{
    // CLASS METHODS
    public GameDataPlayerRanger()
    {
        // Set after the base constructor has run ResetData, which does not use the tag.
        m_saveDataTag = "GameDataPlayerRanger";

        m_defaultWeaponID = "weapon_bow1";
    }

    // PROTECTED METHODS
    protected override void SetDefaultAttributes()
    {
        m_attributeStrength = 2;
        m_attributeEndurance = 4;
        m_attributeAgility = 8;
        m_attributeWisdom = 2;
        m_attributeIntelligence = 1;
        m_attributeWillpower = 4;
        m_attributeCharisma = 1;
    }
}
