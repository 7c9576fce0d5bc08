using UnityEngine;

/// <summary>
/// Defines a Quest as a Scriptable Object so we can configure quests in the editor.
/// </summary>
[CreateAssetMenu(fileName = "Data", menuName = "Survival Defender/Quests/Kill")]
public class QuestKillDef : QuestDef
{
	//----------------------------------------
	#region Inspector Fields
	//----------------------------------------
	
	[SerializeField]
	private int m_kills = 0;
	#endregion


    //----------------------------------------
    #region Accessors
    //----------------------------------------
	public int Kills 	{ get { return m_kills; } }
	public override string Description
	{
		// The description is a composite format string and {0} becomes the kill target. For
		// example, "Kill {0} enemies" with 10 kills reads "Kill 10 enemies". Unmatched braces in
		// the text throw FormatException.
		get { return string.Format(m_description, m_kills); }
	}
    #endregion
}
