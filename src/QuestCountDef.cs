using UnityEngine;

/// <summary>
/// A quest completed once its counter, raised by the game for this quest's ID, reaches Count.
/// </summary>
[CreateAssetMenu(fileName = "Data", menuName = "Survival Defender/Quests/Count")]
public class QuestCountDef : QuestDef
{
	//----------------------------------------
	#region Inspector Fields
	//----------------------------------------

	[SerializeField]
	private int m_count = 0;

	#endregion


	//----------------------------------------
	#region Accessors
	//----------------------------------------

	public int Count 	{ get { return m_count; } }

	#endregion
}
