/*
 * Builds the potion loadout screen. Each show creates one UIEquipPotionItem for every owned potion
 * with a quantity above zero. Potions the inventory already has equipped are placed in their
 * matching UIEquipPotionSlot, and each hide destroys the created items again. Items and slots call
 * back into this dialog to show a tapped potion's name and description and to get the first empty
 * slot.
 */
using System.Collections.Generic;
using RENNOTIA.SceneManager;
using UnityEngine;
using UnityEngine.UI;

public class Dialog_EquipPotions : UIScreen
{
    [SerializeField] private Text m_potionTitleText = null;
    [SerializeField] private Text m_potionDescriptionText = null;

    [SerializeField] private GameObject m_ownedPotionsGrid = null;
    [SerializeField] private GameObject m_potionItemPrefab = null;

    [SerializeField] private UIEquipPotionSlot[] m_potionSlots = null;

    /// <summary>
    /// Holds only the items this dialog instantiated, so OnHideComplete destroys exactly those and
    /// the next show starts from an empty grid.
    /// </summary>
    private List<UIEquipPotionItem> m_ownedPotionsList = new List<UIEquipPotionItem>();

    [HideInInspector]
    public override void OnShowStart() {
        
        base.OnShowStart();

        GameDataInventory inventory = GameDataMain.PlayerData.Inventory;

        Transform parent = m_ownedPotionsGrid.transform;

        foreach (KeyValuePair<string, InventoryItem> item in inventory.GetAllPotionItems())
        {
            // A potion with zero quantity gets no item, so it is not matched to any slot here even
            // if the inventory still lists it as equipped.
            if (item.Value.Quantity > 0) {

                GameObject gameObject = Instantiate(m_potionItemPrefab);
                UIEquipPotionItem uiEquipPotionItem = gameObject.GetComponent<UIEquipPotionItem>();                
                uiEquipPotionItem.SetPotion(item.Value, this);
                m_ownedPotionsList.Add(uiEquipPotionItem);

                gameObject.transform.parent = parent;

                RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
                // Setting transform.parent keeps the world transform, so scale and z are reset
                // afterwards to put the item at unit size in the grid's plane.
                rectTransform.localScale = Vector3.one;
                rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, rectTransform.localPosition.y, 0.0f);

                // The inventory is read by array position i, but each slot writes back with its
                // own m_uniqueSlotIndex, so the two must agree for equipped potions to reappear in
                // the right slot.
                for(int i = 0; i < m_potionSlots.Length; i++)
                {
                    InventoryItem inventoryItem = inventory.GetEquippedPotion(i);

                    if (inventoryItem == null)
                        continue;

                    if (uiEquipPotionItem.GetInventoryItem().ItemDef.ID == inventoryItem.ItemDef.ID)
                    {
                        uiEquipPotionItem.Equip(m_potionSlots[i]);
                        m_potionSlots[i].SetPotion(uiEquipPotionItem);
                    }
                }
            }
        }

        m_potionTitleText.text = string.Empty;
        m_potionDescriptionText.text = string.Empty;
    }

    [HideInInspector]
    public override void OnHideComplete()
    {
        base.OnHideComplete();

        for (int i = m_ownedPotionsList.Count - 1; i >= 0; i--)
        {
            Destroy(m_ownedPotionsList[i].gameObject);
        }

        m_ownedPotionsList.Clear();
    }

    public void DisplayPotionDescription(ItemDef potionDef)
    {
        m_potionTitleText.text = potionDef.ItemName;
        m_potionDescriptionText.text = potionDef.Description;
    }

    public UIEquipPotionSlot GetFreeSlot()
    {
        for(int i = 0; i < m_potionSlots.Length; i++)
        {
            if (!m_potionSlots[i].IsPopulated())
            {
                return m_potionSlots[i];
            }
        }
        return null;
    }
}
