/*
 * One owned potion in the loadout grid, linked to at most one slot. ToggleEquip shows its
 * description, then empties its slot if it has one and otherwise takes the dialog's first free
 * slot. When no slot is free, Equip gets null and the potion stays unequipped.
 */
using RENNOTIA.SceneManager;
using UnityEngine;
using UnityEngine.UI;

public class UIEquipPotionItem : MonoBehaviour
{
    [SerializeField] private Image m_image = null;
    [SerializeField] private Text m_quantity = null;
    [SerializeField] private GameObject m_selection = null;

    private InventoryItem m_inventoryItem = null;
    private Dialog_EquipPotions m_dialog;
    private UIEquipPotionSlot m_slot = null;
        
    public void SetPotion(InventoryItem inventoryItem, Dialog_EquipPotions dialog)
    {
        m_dialog = dialog;
        m_inventoryItem = inventoryItem;
        // ItemDef must be an ItemPotionDef, since the cast supplies the icon.
        m_image.sprite = ((ItemPotionDef)inventoryItem.ItemDef).Image;
        m_quantity.text = inventoryItem.Quantity.ToString();
        m_selection.SetActive(false);
    }
    
    public void ToggleEquip()
    {
        m_dialog.DisplayPotionDescription(m_inventoryItem.ItemDef);

        if (m_slot != null)
        {
            m_selection.SetActive(false);
            m_slot.SetEmpty();
            m_slot = null;
        }
        else
        {
            Equip(m_dialog.GetFreeSlot());
        }
    }

    public void Equip(UIEquipPotionSlot slot)
    {
        m_slot = slot;
        if(m_slot != null)
        {            
            m_selection.SetActive(true);
            m_slot.SetPotion(this);
        }
    }

    /// <summary>
    /// Clears only this item's own state; UIEquipPotionSlot.SetEmpty calls it and handles the slot
    /// and the inventory itself.
    /// </summary>
    public void Unequip()
    {
        m_selection.SetActive(false);
        m_slot = null;
    }

    public InventoryItem GetInventoryItem()
    {
        return m_inventoryItem;
    }
}
