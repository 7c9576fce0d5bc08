using UnityEngine;

/// <summary>
/// The ranger behind the barricade: the barricade's health is the player's, the shooting fires the
/// arrows, and the equipped potions raise damage or attack speed for a while. Driven by the game
/// manager's update like the enemies.
/// </summary>
public class Player : MonoBehaviour
{
    #region Inspector Properties

    [SerializeField] private Barricade      m_barricade     = null;
    [SerializeField] private PlayerShooting m_shooting      = null;

    #endregion

    #region Private Variables

    private float           m_health                = 0f;

    private ItemPotionDef   m_damagePotion          = null;
    private float           m_damagePotionTime      = 0f;
    private ItemPotionDef   m_speedPotion           = null;
    private float           m_speedPotionTime       = 0f;

    #endregion

    #region Game Callable

    /// <summary>
    /// Full health (the barricade's) and no potion applied.
    /// </summary>
    public void OnBeginProcess()
    {
        m_health = GameDataMain.PlayerData.PlayerHealth;

        ClearPotions();
    }

    public void ProcessUpdate(float deltaTime)
    {
        if (m_damagePotion != null)
        {
            m_damagePotionTime -= deltaTime;
            if (m_damagePotionTime <= 0f)
            {
                m_damagePotion = null;
            }
        }

        if (m_speedPotion != null)
        {
            m_speedPotionTime -= deltaTime;
            if (m_speedPotionTime <= 0f)
            {
                m_speedPotion = null;
            }
        }

        m_shooting.ProcessUpdate(deltaTime);
    }

    public void OnEndProcess()
    {
        m_shooting.SetEnabled(false);

        ClearPotions();
    }

    #endregion

    #region Public Methods

    public bool IsDead()
    {
        return m_health <= 0f;
    }

    /// <summary>
    /// The damage is lowered by the DamageReduction percentage; the barricade shows the impact at
    /// hitLocation.
    /// </summary>
    public void ApplyDamage(float damage, Transform hitLocation)
    {
        if (IsDead())
        {
            return;
        }

        m_health -= damage - damage * GameDataMain.PlayerData.DamageReduction / 100f;

        if (m_health < 0f)
        {
            m_health = 0f;
        }

        m_barricade.ApplyDamage(hitLocation);
    }

    /// <summary>
    /// Called by the battle screen's potion button of a slot: drinks the potion equipped there,
    /// spending one of its quantity, unless none is left or a potion of its kind is still applied.
    /// The slot is emptied when the last one is drunk.
    /// </summary>
    public void UsePotion(int slotIndex)
    {
        GameDataInventory inventory = GameDataMain.PlayerData.Inventory;
        InventoryItem potionItem = inventory.GetEquippedPotion(slotIndex);

        if (potionItem == null || potionItem.Quantity <= 0 || IsDead())
        {
            return;
        }

        ItemPotionDef potionDef = (ItemPotionDef)potionItem.ItemDef;

        if (potionDef.PotionType == ItemPotionDef.EPotionType.Damage)
        {
            if (IsDamagePotionApplied())
            {
                return;
            }

            m_damagePotion = potionDef;
            m_damagePotionTime = potionDef.Duration;
        }
        else
        {
            if (IsSpeedPotionApplied())
            {
                return;
            }

            m_speedPotion = potionDef;
            m_speedPotionTime = potionDef.Duration;
        }

        potionItem.Quantity--;

        if (potionItem.Quantity <= 0)
        {
            inventory.SetPotionSlotEmpty(slotIndex);
        }
    }

    public bool IsDamagePotionApplied()
    {
        return m_damagePotion != null;
    }

    public bool IsSpeedPotionApplied()
    {
        return m_speedPotion != null;
    }

    #endregion

    #region Private Methods

    private void ClearPotions()
    {
        m_damagePotion = null;
        m_damagePotionTime = 0f;
        m_speedPotion = null;
        m_speedPotionTime = 0f;
    }

    #endregion

    #region Properties

    public Barricade        Barricade           { get { return m_barricade; } }
    public PlayerShooting   Shooting            { get { return m_shooting; } }
    public ItemDef          EquippedWeaponDef   { get { return GameDataMain.PlayerData.Inventory.EquippedWeaponDef; } }

    /// <summary>
    /// The player's damage, raised by Amount percent while a damage potion is applied.
    /// </summary>
    public float Damage
    {
        get
        {
            float damage = GameDataMain.PlayerData.PlayerDamage;
            return IsDamagePotionApplied() ? damage + damage * m_damagePotion.Amount / 100f : damage;
        }
    }

    /// <summary>
    /// The player's attack speed, raised by Amount percent while a speed potion is applied.
    /// </summary>
    public float AttackSpeed
    {
        get
        {
            float attackSpeed = GameDataMain.PlayerData.PlayerAttackSpeed;
            return IsSpeedPotionApplied() ? attackSpeed + attackSpeed * m_speedPotion.Amount / 100f : attackSpeed;
        }
    }

    #endregion
}
