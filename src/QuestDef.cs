/*
 * Editor-configured data asset for one quest: its ID, description text and image, the player level
 * and prior quest needed to unlock it, and the reward paid on claim. It exposes only read-only
 * accessors, so runtime code cannot change a definition.
 */
using UnityEngine;

/// <summary>
/// Defines a Quest as a Scriptable Object so we can configure quests in the editor.
/// </summary>
public class QuestDef : ScriptableObject
{
	public enum ERewardType { None, SoftCurrency, HardCurrency, XP, Item }

	//----------------------------------------
	#region Inspector Fields
	//----------------------------------------
	
	[Header("Main")]
	[Tooltip("Unique ID to identify the quest")]
	[SerializeField]
	private string m_ID = null;

	/// <summary>
	/// Protected so that subclasses can build their Description override from it.
	/// </summary>
	[SerializeField]
	protected string m_description = null;

	[SerializeField]
	private Sprite m_image = null;

	[Header("Requirements")]
	[Tooltip("Player needs to reach this level to unlock this quest")]
	[SerializeField]
	private int m_unlocksAtPlayerLevel = 0;

	/// <summary>
	/// Holds another quest's ID, and the manager looks that quest up to decide whether this one may
	/// unlock.
	/// </summary>
	[Tooltip("Player needs to complete this quest to unlock this quest")]
	[SerializeField]
	private string m_completedQuestId = null;

	[Header("Reward")]
	[SerializeField]
	private int m_rewardAmount = 0;

	[SerializeField]
	private ERewardType m_rewardType = ERewardType.None;

	[Tooltip("Leave it blank if a reward is not an item")]
	[SerializeField]
	private string m_rewardItemID = null;

	#endregion


	//----------------------------------------
	#region Accessors
	//----------------------------------------

	public string ID 								{ get { return m_ID; } }
	/// <summary>
	/// Virtual so that a subclass can return formatted text instead of the raw field.
	/// </summary>
	public virtual string Description	 								{ get { return m_description; } }
	public int UnlocksAtPlayerLevel					{ get { return m_unlocksAtPlayerLevel; } }
	public string RequiredCompletedQuestID 			{ get { return m_completedQuestId; } }
	public int RewardAmount 						{ get { return m_rewardAmount; } }
	public ERewardType RewardType 					{ get { return m_rewardType; } }
	public string RewardItemID 						{ get { return m_rewardItemID; } }
	public Sprite Image					            { get { return m_image; } }

	#endregion
}
