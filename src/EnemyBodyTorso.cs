/*
 * Torso body part type that EnemyBodyStructure references; adds nothing to EnemyBody.
 */
using UnityEngine;

public class EnemyBodyTorso : EnemyBody
{
}
