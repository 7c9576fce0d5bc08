// Small working replacement of the Master Audio library (DarkTonic): only the members the game calls.
// A sound group is a name holding AudioClips; playing the name plays one of its clips on a pooled,
// hidden AudioSource under the MasterAudio object. PoolBoss (pooled spawning) sits in the global
// namespace because the game calls it without a using.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    /// <summary>
    /// A named sound group: playing its name plays one of its clips at its volume.
    /// </summary>
    [Serializable]
    public class SoundGroupDefinition
    {
        public string name;
        public AudioClip[] clips;
        [Range(0f, 1f)] public float volume = 1f;
    }

    /// <summary>
    /// What PlaySound did.
    /// </summary>
    public class PlaySoundResult
    {
    }

    /// <summary>
    /// The audio manager. A scene may hold one with its sound groups; when none is there the static
    /// calls create a hidden one. All state is static and shared, and it is cleared when the
    /// manager that holds the voices is destroyed.
    /// </summary>
    public class MasterAudio : MonoBehaviour
    {
        public enum SoundSpawnLocationMode
        {
            MasterAudioLocation,
            CallerLocation,
            AttachToCaller
        }

        #region Types

        private class Group
        {
            public SoundGroupDefinition m_definition;
            public object m_owner;
            public bool m_paused;
        }

        /// <summary>
        /// One pooled AudioSource. m_playId changes on every play so a waiter can tell when its
        /// play is over even if the voice was reused.
        /// </summary>
        private class Voice
        {
            public AudioSource m_source;
            public Group m_group;
            public Transform m_follow;
            public float m_volumePercentage;
            public float m_delayLeft;
            public bool m_started;
            public bool m_paused;
            public int m_playId;

            public bool IsBusy
            {
                get
                {
                    if (m_group == null || m_source == null)
                    {
                        return false;
                    }
                    return !m_started || m_paused || m_source.isPlaying;
                }
            }
        }

        #endregion

        [SerializeField] private List<SoundGroupDefinition> m_soundGroups = new List<SoundGroupDefinition>();

        private static MasterAudio s_instance;
        private static readonly Dictionary<string, Group> s_groups = new Dictionary<string, Group>();
        private static readonly List<Voice> s_voices = new List<Voice>();
        private static int s_nextPlayId;
        private static float s_masterVolume = 1f;
        private static float s_playlistVolume = 1f;
        private static bool s_playlistsMuted;

        #region Unity Messages

        private void Awake()
        {
            if (s_instance == null)
            {
                ResetState();
                s_instance = this;
            }
            RegisterGroups(m_soundGroups, this, false);
        }

        private void Update()
        {
            if (s_instance != this)
            {
                return;
            }

            float dt = Time.unscaledDeltaTime;
            for (int i = 0; i < s_voices.Count; i++)
            {
                Voice voice = s_voices[i];
                if (voice.m_group == null || voice.m_source == null)
                {
                    continue;
                }

                if (voice.m_follow != null)
                {
                    voice.m_source.transform.position = voice.m_follow.position;
                }

                if (!voice.m_started && !voice.m_paused)
                {
                    voice.m_delayLeft -= dt;
                    if (voice.m_delayLeft <= 0f)
                    {
                        voice.m_started = true;
                        voice.m_source.Play();
                    }
                }
            }
        }

        private void OnDestroy()
        {
            if (s_instance == this)
            {
                ResetState();
                s_instance = null;
            }
            else
            {
                RemoveGroupsOf(this);
            }
        }

        #endregion

        #region Playing

        public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
        {
            StartVoice(sType, null, false, volumePercentage, pitch, delaySoundTime);
            return new PlaySoundResult();
        }

        public static bool PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
        {
            return StartVoice(sType, sourceTrans, false, volumePercentage, pitch, delaySoundTime) != null;
        }

        /// <summary>
        /// Plays at the transform's position now; the returned IEnumerator ends when the sound ends.
        /// </summary>
        public static IEnumerator PlaySound3DAtTransformAndWaitUntilFinished(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
        {
            return WaitUntilFinished(StartVoice(sType, sourceTrans, false, volumePercentage, pitch, delaySoundTime));
        }

        /// <summary>
        /// Plays at the transform and follows it each frame; the returned IEnumerator ends when the
        /// sound ends.
        /// </summary>
        public static IEnumerator PlaySound3DFollowTransformAndWaitUntilFinished(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
        {
            return WaitUntilFinished(StartVoice(sType, sourceTrans, true, volumePercentage, pitch, delaySoundTime));
        }

        public static IEnumerator PlaySoundAndWaitUntilFinished(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
        {
            return WaitUntilFinished(StartVoice(sType, null, false, volumePercentage, pitch, delaySoundTime));
        }

        /// <summary>
        /// Stops every playing (or waiting) voice of the group.
        /// </summary>
        public static void StopAllOfSound(string sType)
        {
            EnsureInstance();
            Group group = FindGroup(sType);
            if (group == null)
            {
                return;
            }
            for (int i = 0; i < s_voices.Count; i++)
            {
                if (s_voices[i].m_group == group)
                {
                    StopVoice(s_voices[i]);
                }
            }
        }

        public static void PauseSoundGroup(string sType)
        {
            SetGroupPaused(sType, true);
        }

        public static void UnpauseSoundGroup(string sType)
        {
            SetGroupPaused(sType, false);
        }

        /// <summary>
        /// True while a voice of the group is started and not paused (for checks from outside).
        /// </summary>
        public static bool IsSoundGroupPlaying(string sType)
        {
            EnsureInstance();
            for (int i = 0; i < s_voices.Count; i++)
            {
                Voice voice = s_voices[i];
                if (voice.m_group != null && voice.m_group.m_definition.name == sType && voice.IsBusy && voice.m_started && !voice.m_paused)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Volumes

        /// <summary>
        /// The level every sound effect's volume is multiplied by.
        /// </summary>
        public static float MasterVolumeLevel
        {
            get
            {
                EnsureInstance();
                return s_masterVolume;
            }
            set
            {
                EnsureInstance();
                s_masterVolume = value;
                for (int i = 0; i < s_voices.Count; i++)
                {
                    if (s_voices[i].IsBusy)
                    {
                        ApplyVolume(s_voices[i]);
                    }
                }
            }
        }

        /// <summary>
        /// The playlists' (music) volume. The game plays its music outside Master Audio, so this is
        /// held for any playlist.
        /// </summary>
        public static float PlaylistMasterVolume
        {
            get
            {
                EnsureInstance();
                return s_playlistVolume;
            }
            set
            {
                EnsureInstance();
                s_playlistVolume = value;
            }
        }

        public static bool PlaylistsMuted
        {
            get
            {
                EnsureInstance();
                return s_playlistsMuted;
            }
        }

        public static void MutePlaylist()
        {
            EnsureInstance();
            s_playlistsMuted = true;
        }

        public static void UnmutePlaylist()
        {
            EnsureInstance();
            s_playlistsMuted = false;
        }

        #endregion

        #region Groups (used by DynamicSoundGroupCreator)

        internal static void RegisterGroups(IList<SoundGroupDefinition> definitions, object owner, bool quiet)
        {
            if (definitions == null)
            {
                return;
            }
            EnsureInstance();
            for (int i = 0; i < definitions.Count; i++)
            {
                SoundGroupDefinition definition = definitions[i];
                if (definition == null || string.IsNullOrEmpty(definition.name))
                {
                    continue;
                }

                Group existing;
                if (s_groups.TryGetValue(definition.name, out existing))
                {
                    if (existing.m_owner != owner && !quiet)
                    {
                        Debug.LogWarning("MasterAudio: sound group '" + definition.name + "' already exists, skipped.");
                    }
                    continue;
                }

                Group group = new Group();
                group.m_definition = definition;
                group.m_owner = owner;
                s_groups.Add(definition.name, group);
            }
        }

        internal static void RemoveGroupsOf(object owner)
        {
            List<string> names = new List<string>();
            foreach (KeyValuePair<string, Group> pair in s_groups)
            {
                if (pair.Value.m_owner == owner)
                {
                    names.Add(pair.Key);
                }
            }

            for (int i = 0; i < names.Count; i++)
            {
                Group group = s_groups[names[i]];
                s_groups.Remove(names[i]);
                for (int v = 0; v < s_voices.Count; v++)
                {
                    if (s_voices[v].m_group == group)
                    {
                        StopVoice(s_voices[v]);
                    }
                }
            }
        }

        #endregion

        #region Internals

        /// <summary>
        /// Makes sure a live manager holds the voices. If the previous one was destroyed (as when the
        /// host resets the world) the shared state starts over.
        /// </summary>
        private static void EnsureInstance()
        {
            if (s_instance != null)
            {
                return;
            }

            s_instance = null;
            ResetState();

            GameObject go = new GameObject("MasterAudio");
            DontDestroyOnLoad(go);
            s_instance = go.AddComponent<MasterAudio>();
        }

        private static void ResetState()
        {
            s_groups.Clear();
            s_voices.Clear();
            s_masterVolume = 1f;
            s_playlistVolume = 1f;
            s_playlistsMuted = false;
        }

        private static Group FindGroup(string sType)
        {
            Group group;
            if (sType == null || !s_groups.TryGetValue(sType, out group))
            {
                return null;
            }
            return group;
        }

        private static Voice StartVoice(string sType, Transform sourceTrans, bool follow, float volumePercentage, float? pitch, float delaySoundTime)
        {
            EnsureInstance();

            Group group = FindGroup(sType);
            if (group == null)
            {
                Debug.LogWarning("MasterAudio: no sound group named '" + sType + "'.");
                return null;
            }

            AudioClip[] clips = group.m_definition.clips;
            if (clips == null || clips.Length == 0)
            {
                Debug.LogWarning("MasterAudio: sound group '" + sType + "' has no clips.");
                return null;
            }

            // The random pick only happens when there is a choice, so single-clip groups leave the
            // game's random sequence alone.
            AudioClip clip = clips.Length == 1 ? clips[0] : clips[UnityEngine.Random.Range(0, clips.Length)];
            if (clip == null)
            {
                Debug.LogWarning("MasterAudio: sound group '" + sType + "' has an empty clip.");
                return null;
            }

            Voice voice = GetFreeVoice();
            voice.m_group = group;
            voice.m_follow = follow ? sourceTrans : null;
            voice.m_volumePercentage = volumePercentage;
            voice.m_delayLeft = delaySoundTime;
            voice.m_started = false;
            voice.m_paused = group.m_paused;
            voice.m_playId = ++s_nextPlayId;

            AudioSource source = voice.m_source;
            source.gameObject.name = "Voice: " + sType;
            source.transform.position = sourceTrans != null ? sourceTrans.position : s_instance.transform.position;
            source.clip = clip;
            source.pitch = pitch.HasValue ? pitch.Value : 1f;
            ApplyVolume(voice);

            if (delaySoundTime <= 0f && !voice.m_paused)
            {
                voice.m_started = true;
                source.Play();
            }
            return voice;
        }

        private static Voice GetFreeVoice()
        {
            for (int i = s_voices.Count - 1; i >= 0; i--)
            {
                // A voice whose object went away is dropped.
                if (s_voices[i].m_source == null)
                {
                    s_voices.RemoveAt(i);
                }
            }

            for (int i = 0; i < s_voices.Count; i++)
            {
                if (!s_voices[i].IsBusy)
                {
                    return s_voices[i];
                }
            }

            GameObject go = new GameObject("Voice");
            go.transform.parent = s_instance.transform;
            Voice voice = new Voice();
            voice.m_source = go.AddComponent<AudioSource>();
            s_voices.Add(voice);
            return voice;
        }

        private static void ApplyVolume(Voice voice)
        {
            voice.m_source.volume = voice.m_group.m_definition.volume * voice.m_volumePercentage * s_masterVolume;
        }

        private static void StopVoice(Voice voice)
        {
            if (voice.m_source != null)
            {
                voice.m_source.Stop();
                voice.m_source.gameObject.name = "Voice";
            }
            voice.m_group = null;
            voice.m_follow = null;
            voice.m_paused = false;
            voice.m_started = true;
        }

        private static void SetGroupPaused(string sType, bool paused)
        {
            EnsureInstance();
            Group group = FindGroup(sType);
            if (group == null)
            {
                return;
            }

            group.m_paused = paused;
            for (int i = 0; i < s_voices.Count; i++)
            {
                Voice voice = s_voices[i];
                if (voice.m_group != group || !voice.IsBusy || voice.m_paused == paused)
                {
                    continue;
                }

                voice.m_paused = paused;
                if (voice.m_started)
                {
                    if (paused)
                    {
                        voice.m_source.Pause();
                    }
                    else
                    {
                        voice.m_source.UnPause();
                    }
                }
            }
        }

        /// <summary>
        /// Yields a frame at least once, then until the voice's play is over (a paused voice is not
        /// over).
        /// </summary>
        private static IEnumerator WaitUntilFinished(Voice voice)
        {
            int playId = voice != null ? voice.m_playId : 0;
            do
            {
                yield return null;
            }
            while (voice != null && voice.m_playId == playId && voice.IsBusy);
        }

        #endregion
    }

    /// <summary>
    /// Holds sound groups on an object (such as an enemy prefab) and adds them to Master Audio while
    /// they are needed.
    /// </summary>
    public class DynamicSoundGroupCreator : MonoBehaviour
    {
        [SerializeField] private List<SoundGroupDefinition> m_soundGroups = new List<SoundGroupDefinition>();

        /// <summary>
        /// Adds this object's groups to Master Audio. A group whose name is already there is kept
        /// as it is; quiet skips the warning for a name another creator added.
        /// </summary>
        public void CreateItems(bool quiet)
        {
            MasterAudio.RegisterGroups(m_soundGroups, this, quiet);
        }

        /// <summary>
        /// Removes the groups this object added, stopping their sounds.
        /// </summary>
        public void RemoveItems()
        {
            MasterAudio.RemoveGroupsOf(this);
        }
    }
}

/// <summary>
/// Pooled spawning: a despawned (inactive) instance of a prefab is reused before a new one is made.
/// </summary>
public static class PoolBoss
{
    // Keyed by reference: a destroyed object compares equal to null (and to other destroyed ones).
    private static readonly Dictionary<Transform, List<Transform>> s_instancesByPrefab = new Dictionary<Transform, List<Transform>>(ReferenceEqualityComparer.Instance);
    private static readonly HashSet<Transform> s_spawned = new HashSet<Transform>(ReferenceEqualityComparer.Instance);

    public static Transform SpawnInPool(Transform transToSpawn, Vector3 position)
    {
        return Spawn(transToSpawn, position, transToSpawn.rotation, null);
    }

    public static Transform SpawnInPool(Transform transToSpawn, Vector3 position, Quaternion rotation)
    {
        return Spawn(transToSpawn, position, rotation, null);
    }

    public static Transform Spawn(Transform transToSpawn, Vector3 position, Quaternion rotation, Transform parentTransform)
    {
        if (transToSpawn == null)
        {
            Debug.LogWarning("PoolBoss: nothing to spawn.");
            return null;
        }

        // An all-zero quaternion (new Quaternion()) means no rotation.
        if (rotation.x == 0f && rotation.y == 0f && rotation.z == 0f && rotation.w == 0f)
        {
            rotation = Quaternion.identity;
        }

        Prune();

        List<Transform> instances;
        if (!s_instancesByPrefab.TryGetValue(transToSpawn, out instances))
        {
            instances = new List<Transform>();
            s_instancesByPrefab.Add(transToSpawn, instances);
        }

        Transform reused = null;
        for (int i = instances.Count - 1; i >= 0; i--)
        {
            Transform instance = instances[i];
            if (instance == null)
            {
                // Destroyed with its scene.
                instances.RemoveAt(i);
                continue;
            }
            if (reused == null && !instance.gameObject.activeSelf)
            {
                reused = instance;
            }
        }

        if (reused != null)
        {
            reused.parent = parentTransform;
            reused.position = position;
            reused.rotation = rotation;
            reused.gameObject.SetActive(true);
            return reused;
        }

        Transform created = parentTransform != null
            ? UnityEngine.Object.Instantiate(transToSpawn, position, rotation, parentTransform)
            : UnityEngine.Object.Instantiate(transToSpawn, position, rotation);
        // A prefab stored inactive still spawns active.
        created.gameObject.SetActive(true);
        instances.Add(created);
        s_spawned.Add(created);
        return created;
    }

    /// <summary>
    /// Deactivates the instance and keeps it for the next spawn of its prefab.
    /// </summary>
    public static void Despawn(Transform transToDespawn)
    {
        if (transToDespawn == null)
        {
            return;
        }
        if (!s_spawned.Contains(transToDespawn))
        {
            Debug.LogWarning("PoolBoss: '" + transToDespawn.name + "' was not spawned by PoolBoss; it is only deactivated.");
        }
        transToDespawn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Forgets prefabs and instances that were destroyed (with their scene, or by a reset).
    /// </summary>
    private static void Prune()
    {
        s_spawned.RemoveWhere(t => t == null);

        List<Transform> deadPrefabs = null;
        foreach (KeyValuePair<Transform, List<Transform>> pair in s_instancesByPrefab)
        {
            if (pair.Key == null)
            {
                if (deadPrefabs == null)
                {
                    deadPrefabs = new List<Transform>();
                }
                deadPrefabs.Add(pair.Key);
            }
        }
        if (deadPrefabs != null)
        {
            for (int i = 0; i < deadPrefabs.Count; i++)
            {
                s_instancesByPrefab.Remove(deadPrefabs[i]);
            }
        }
    }
}
