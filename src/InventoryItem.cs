/// <summary>
/// One owned (or ownable) item: its definition, upgrade level and, for consumables, how many the
/// player holds. An empty slot is an item with a null definition.
/// </summary>
public class InventoryItem
{
    //-------------------------------------------------
    #region Private Variables
    //-------------------------------------------------

    private ItemDef m_itemDef;
    private bool m_owned;
    private int m_level;
    private int m_quantity;

    #endregion


    //-------------------------------------------------
    #region Public Methods
    //-------------------------------------------------

    /// <summary>
    /// A new item starts at level 1.
    /// </summary>
    public InventoryItem(ItemDef itemDef, bool owned) : this(itemDef, 1, owned)
    {
    }

    public InventoryItem(ItemDef itemDef, int level, bool owned)
    {
        m_itemDef = itemDef;
        m_level = level;
        m_owned = owned;
    }

    public void IncreaseLevel()
    {
        m_level++;
    }

    #endregion


    //-------------------------------------------------
    #region Accessors
    //-------------------------------------------------

    public ItemDef ItemDef      { get { return m_itemDef; } set { m_itemDef = value; } }
    public bool Owned           { get { return m_owned; } set { m_owned = value; } }
    public int Level            { get { return m_level; } }
    public int Quantity         { get { return m_quantity; } set { m_quantity = value; } }

    #endregion
}
