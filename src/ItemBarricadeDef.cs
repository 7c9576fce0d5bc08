using UnityEngine;

/// <summary>
/// The barricade the player defends. Each upgrade level has its own health; the number of levels
/// is the length of the health list.
/// </summary>
[CreateAssetMenu(fileName = "Data", menuName = "Survival Defender/Items/Barricade")]
public class ItemBarricadeDef : ItemDef
{
	//----------------------------------------
	#region Inspector Fields
	//----------------------------------------

	[Tooltip("Barricade health at each level, level 1 first")]
	[SerializeField]
	private float[] m_healthPerLevel = null;

	#endregion


	//----------------------------------------
	#region Accessors
	//----------------------------------------

	public int MaxLevel 	{ get { return m_healthPerLevel.Length; } }

	#endregion


	//----------------------------------------
	#region Methods
	//----------------------------------------

	/// <summary>
	/// Levels start at 1.
	/// </summary>
	public float GetHealth(int level)
	{
		return m_healthPerLevel[level - 1];
	}

	#endregion
}
