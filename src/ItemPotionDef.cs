using UnityEngine;

/// <summary>
/// A potion the player equips into a slot and drinks during a battle. While it is applied it
/// raises the player's damage or attack speed by Amount percent for Duration seconds.
/// </summary>
[CreateAssetMenu(fileName = "Data", menuName = "Survival Defender/Items/Potion")]
public class ItemPotionDef : ItemDef
{
	public enum EPotionType { Damage, Speed }

	//----------------------------------------
	#region Inspector Fields
	//----------------------------------------

	[SerializeField]
	private Sprite m_image = null;

	[SerializeField]
	private EPotionType m_potionType = EPotionType.Damage;

	[Tooltip("Seconds the potion stays applied")]
	[SerializeField]
	private float m_duration = 10f;

	[Tooltip("Percentage added to the player's damage or attack speed while applied")]
	[SerializeField]
	private float m_amount = 50f;

	#endregion


	//----------------------------------------
	#region Accessors
	//----------------------------------------

	public Sprite Image 				{ get { return m_image; } }
	public EPotionType PotionType 		{ get { return m_potionType; } }
	public float Duration 				{ get { return m_duration; } }
	public float Amount 				{ get { return m_amount; } }

	#endregion
}
