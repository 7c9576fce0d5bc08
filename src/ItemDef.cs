using UnityEngine;

/// <summary>
/// Base definition of an item the player can own (weapon, spell, potion, barricade). Kept as a
/// Scriptable Object under Resources so the inventory can find every definition of a kind.
/// </summary>
public class ItemDef : ScriptableObject
{
	//----------------------------------------
	#region Inspector Fields
	//----------------------------------------

	[Header("Main")]
	[Tooltip("Unique ID to identify the item")]
	[SerializeField]
	private string m_ID = null;

	[SerializeField]
	private string m_itemName = null;

	[SerializeField]
	private string m_description = null;

	#endregion


	//----------------------------------------
	#region Accessors
	//----------------------------------------

	public string ID 				{ get { return m_ID; } }
	public string ItemName 			{ get { return m_itemName; } }
	public string Description 		{ get { return m_description; } }

	#endregion
}
