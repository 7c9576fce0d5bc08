/*
 * Plays the configured impact sound at a struck point and spawns a pooled impact effect there. The
 * sound group creator is only stored here and handed out through SoundGroup.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class Barricade : MonoBehaviour
{
    [Header("Scene Objects")]
    [SerializeField]
    private string m_impactSfx;
    [SerializeField]
    private GameObject m_impactPFX;

    // Audio.
    [Header("Audio")]
    [SerializeField]
    private DynamicSoundGroupCreator m_soundGroup;

    // PUBLIC METHODS
    public void ApplyDamage(Transform hitLocation)
    {
        MasterAudio.PlaySound3DAtTransformAndForget(m_impactSfx, hitLocation);

        // The effect is spawned at the origin and moved on the next line, so it always ends up at
        // the hit transform's world position.
        Transform spawnImpactPFX = PoolBoss.SpawnInPool(m_impactPFX.transform, Vector3.zero, new Quaternion());
        spawnImpactPFX.position = hitLocation.position;
    }

    // PROPERTIES
    public DynamicSoundGroupCreator SoundGroup { get { return m_soundGroup; } }
}
