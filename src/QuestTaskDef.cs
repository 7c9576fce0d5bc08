using UnityEngine;

/// <summary>
/// Defines a Quest as a Scriptable Object so we can configure quests in the editor.
/// </summary>
[CreateAssetMenu(fileName = "Data", menuName = "Survival Defender/Quests/Task")]
public class QuestTaskDef : QuestDef
{
}
