/*
 * A loadout slot that mirrors its contents into the inventory at m_uniqueSlotIndex: SetPotion
 * equips there and SetEmpty clears that index. Whether the slot is filled is read from m_content
 * being active, which OnEnable turns off.
 */
using RENNOTIA.SceneManager;
using UnityEngine;
using UnityEngine.UI;

public class UIEquipPotionSlot : MonoBehaviour
{
    [SerializeField] private int m_uniqueSlotIndex = 0;

    [Header("Scene Objects")]
    [SerializeField] private Dialog_EquipPotions m_dialog = null;
    [SerializeField] private Image m_image = null;
    [SerializeField] private Text m_quantity = null;
    [SerializeField] private GameObject m_content = null;

    private UIEquipPotionItem m_potionItem = null;
    private GameDataInventory m_inventory = null;

    private void OnEnable()
    {
        m_inventory = GameDataMain.PlayerData.Inventory;
        // Each enable starts the slot empty on screen until SetPotion is called again.
        m_content.SetActive(false);
    }

    public void SetPotion(UIEquipPotionItem potionItem)
    {
        m_potionItem = potionItem;
        
        InventoryItem inventoryItem = potionItem.GetInventoryItem();
        m_image.sprite = ((ItemPotionDef)inventoryItem.ItemDef).Image;
        m_quantity .text = inventoryItem.Quantity.ToString();
        m_content.SetActive(true);

        m_inventory.EquipPotion(inventoryItem, m_uniqueSlotIndex);
    }
    
    public void DisplayPotionDescription()
    {
        if(m_potionItem != null)
        {
            m_dialog.DisplayPotionDescription(m_potionItem.GetInventoryItem().ItemDef);
        }
    }

    /// <summary>
    /// Requires a stored item, since it calls Unequip on that item.
    /// </summary>
    public void SetEmpty()
    {
        m_content.SetActive(false);
        m_potionItem.Unequip();
        m_inventory.SetPotionSlotEmpty(m_uniqueSlotIndex);
        m_potionItem = null;
    }

    public bool IsPopulated()
    {
        // activeInHierarchy is also false when a parent object is inactive, so the slot then
        // counts as free.
        return m_content.activeInHierarchy;
    }
}
