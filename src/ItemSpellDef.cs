using UnityEngine;

/// <summary>
/// A spell the player can learn and upgrade up to MaxLevel.
/// </summary>
[CreateAssetMenu(fileName = "Data", menuName = "Survival Defender/Items/Spell")]
public class ItemSpellDef : ItemDef
{
	//----------------------------------------
	#region Inspector Fields
	//----------------------------------------

	[SerializeField]
	private int m_maxLevel = 1;

	#endregion


	//----------------------------------------
	#region Accessors
	//----------------------------------------

	public int MaxLevel 	{ get { return m_maxLevel; } }

	#endregion
}
