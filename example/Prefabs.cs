/*
 * Builds the enemy, projectile, UI, effect and particle prefabs in code and caches each under a
 * name in s_assets, so a later request for the same name gets the same object back. Small helpers
 * add components and fill their fields from name and value pairs, make child objects, audio and
 * animation clips, and inspector events. GetEnemy runs BuildEnemy, which wires a model's clips,
 * two hit zones and a kind-specific Enemy subclass, then hands that enemy the shared health bar,
 * sounds and clip-playing events. The scene builders in Scenes.cs call GetEnemy, Arrow and Pfx
 * while they build.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using SG.Animations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// What the project's prefabs and effect assets hold: the enemies (model with its clips, hit zones,
/// sounds), the arrow and the enemy missile, the health bar, the status indicator, loot and hit
/// effects. Built once per run; the scenes that need them reference them as the inspector would.
/// </summary>
public static partial class Example
{
    /// <summary>
    /// Keyed by asset name, so every builder that passes the same name shares one entry; whatever
    /// was built first for a name is what later callers get.
    /// </summary>
    private static Dictionary<string, Object> s_assets = new Dictionary<string, Object>();

    /// <summary>
    /// Returns the cached object for name and calls build only on a miss. The found == null test
    /// uses UnityEngine.Object's equality, which also holds for a destroyed object, so a destroyed
    /// asset is rebuilt instead of returned. The cast to T throws if the name was first cached with
    /// another type.
    /// </summary>
    private static T Asset<T>( string name, System.Func<T> build ) where T : Object
    {
        Object found;
        if( !s_assets.TryGetValue( name, out found ) || found == null )
            s_assets[name] = found = build();
        return (T)found;
    }

    #region Helpers

    /// <summary>Adds a component and sets its serialized fields (name, value pairs).</summary>
    private static T Add<T>( GameObject go, params object[] fields ) where T : Component
    {
        // Looking up the component first means a second Add of the same type on one object reuses
        // and refills the existing component; Scenes.cs relies on this when a later Add fills the
        // screen component that Screen<T> already added.
        T component = go.GetComponent<T>();
        // PlayAnimation is the exception and is always added anew, so one model can hold a
        // separate PlayAnimation for each of its clips.
        if( component == null || typeof( T ) == typeof( PlayAnimation ) )
            component = go.AddComponent<T>();
        // fields must alternate name and value; an odd count fails at fields[i + 1]. Pairs are
        // applied in order, so a name given twice ends with its later value.
        for( int i = 0; i < fields.Length; i += 2 )
            Host.SetField( component, (string)fields[i], fields[i + 1] );
        return component;
    }

    /// <summary>
    /// A null parent leaves the new object at the scene root. SetParent with false keeps local
    /// values, and the position set next is relative to the parent: Child(go, "Head", 0f, 2.3f, 0f)
    /// sits 2.3 above go.
    /// </summary>
    private static GameObject Child( GameObject parent, string name, float x = 0f, float y = 0f, float z = 0f )
    {
        var go = new GameObject( name );
        if( parent != null )
            go.transform.SetParent( parent.transform, false );
        go.transform.localPosition = new Vector3( x, y, z );
        return go;
    }

    /// <summary>An inspector event: (target, method name) pairs.</summary>
    private static UnityEvent Event( params object[] calls )
    {
        var e = new UnityEvent();
        // calls alternate target and method name; listeners are added in argument order, which is
        // the order the event invokes them on each Invoke.
        for( int i = 0; i < calls.Length; i += 2 )
            e.AddPersistentListener( (Object)calls[i], (string)calls[i + 1] );
        return e;
    }

    private static AudioClip Clip( string name, float seconds )
    {
        // A mono clip at 1000 samples per second, so seconds * 1000 samples lasts that many
        // seconds: Clip(name, 30f) gives 30000 samples, 30 s. The int cast drops any part below a
        // millisecond.
        return AudioClip.Create( name, (int)( seconds * 1000 ), 1, 1000, false );
    }

    private static List<SoundGroupDefinition> Sounds( params string[] names )
    {
        var groups = new List<SoundGroupDefinition>();
        foreach( string name in names )
            groups.Add( new SoundGroupDefinition { name = name, clips = new[] { Clip( name, 1f ) } } );
        return groups;
    }

    private static AnimationClip AnimClip( string name, float length, WrapMode mode, params object[] events )
    {
        var clip = new AnimationClip { name = name, length = length, wrapMode = mode };
        // events alternate function name and time in seconds. In s_clips most events sit at the
        // clip's length, so the named handler runs when the clip finishes.
        for( int i = 0; i < events.Length; i += 2 )
            clip.AddEvent( new AnimationEvent { functionName = (string)events[i], time = (float)events[i + 1] } );
        return clip;
    }

    /// <summary>A short particle effect that goes back to its pool when finished.</summary>
    private static GameObject Pfx( string name )
    {
        // Cached by the effect's name, so every user of "ImpactPfx", for example, shares one
        // prefab.
        return Asset( name, () => Host.BuildPrefab( name, go =>
        {
            Add<CFX_AutoDestructShuriken>( go, "OnlyDeactivate", true );
            Add<ParticleSystem>( go, "m_duration", 1f );
        } ) );
    }
    #endregion

    #region Projectiles and UI

    /// <summary>The player's arrow; it carries the given effects to the enemies it hits.</summary>
    public static GameObject Arrow( params Effect[] effects )
    {
        // The cache name appends each effect's name in order: Arrow() is "Arrow" and Arrow(push,
        // slow) is "Arrowpushslow", so each ordered combination of effects gets its own prefab and
        // repeated calls reuse it.
        string name = "Arrow" + string.Join( "", System.Array.ConvertAll( effects, e => e.name ) );
        return Asset( name, () => Host.BuildPrefab( name, go =>
        {
            // The effects are copied into a new list, so the prefab keeps them apart from the
            // caller's array.
            Add<Projectile>( go, "m_speed", 25f, "m_range", 60f, "m_effects", new List<Effect>( effects ) );
            Add<BoxCollider>( go, "m_IsTrigger", true, "m_Size", new Vector3( 0.1f, 0.1f, 0.6f ) );
            Add<Rigidbody>( go );
        } ) );
    }

    private static GameObject EnemyMissile()
    {
        // Built once under "Missile" and shared by every ranged enemy through m_projectilePrefab.
        return Asset( "Missile", () => Host.BuildPrefab( "Missile", go => Add<Projectile>( go, "m_speed", 12f, "m_range", 40f ) ) );
    }

    private static GameObject HealthBar()
    {
        return Asset( "HealthBar", () => Host.BuildPrefab( "HealthBar", go =>
        {
            // The RectTransform is added on the root and handed to EnemyHealthBar as
            // m_rectTransform; the Image it fills sits on Bar's child Fill.
            var rect = go.AddComponent<RectTransform>();
            GameObject bar = Child( go, "Bar" );
            Image fill = Add<Image>( Child( bar, "Fill" ) );
            Add<EnemyHealthBar>( go, "m_rectTransform", rect, "m_healthBar", bar, "m_fillImage", fill,
                "m_positionOffsetY", 40f, "m_duration", 2f, "m_positionDistanceMultiplierY", 50f, "m_scaleMultiplier", 1f );
        } ) );
    }

    private static GameObject StatusIndicator()
    {
        // Cached under "StunIndicator"; in the shown code the stun case of GetEffect is its only
        // caller.
        return Asset( "StunIndicator", () => Host.BuildPrefab( "StunIndicator", go =>
        {
            var rect = go.AddComponent<RectTransform>();
            Add<Image>( Child( go, "Stars" ) );
            Add<EnemyStatusIndicator>( go, "m_rectTransform", rect, "m_positionOffsetY", 60f, "m_positionDistanceMultiplierY", 50f );
        } ) );
    }
    #endregion

    #region Effects

    /// <summary>The effect assets a projectile can carry: "push", "slow", "stun" and "freeze".</summary>
    public static Effect GetEffect( string name )
    {
        // Keyed as "Effect" plus the name, so "stun" is cached as "Effectstun" and does not meet
        // an enemy prefab, which is cached under its bare kind name.
        return Asset( "Effect" + name, () =>
        {
            EffectAttributeBase attribute;
            // Any name other than push, slow or stun falls to the default and becomes a freeze
            // effect that still carries the given name: "burn" would be cached as "Effectburn"
            // with a freeze attribute.
            switch( name )
            {
                // Each case passes the duration first and then one field: push lasts 0.5 s over
                // distance 3, slow 3 s with a movement reduction of 50 (an int), stun 2 s with the
                // indicator prefab, freeze 2 s with the frozen material.
                case "push": attribute = Attribute<EffectAttributePush>( 0.5f, "m_distance", 3f ); break;
                case "slow": attribute = Attribute<EffectAttributeSlowDown>( 3f, "m_movementReduction", 50 ); break;
                case "stun": attribute = Attribute<EffectAttributeStun>( 2f, "m_indicatorPrefab", StatusIndicator() ); break;
                default: attribute = Attribute<EffectAttributeFreeze>( 2f, "m_frozenMaterial", FrozenMaterial() ); break;
            }
            var effect = ScriptableObject.CreateInstance<Effect>();
            effect.name = name;
            // Each effect built here holds exactly one attribute in its m_attributes array.
            Host.SetField( effect, "m_attributes", new[] { attribute } );
            return effect;
        } );
    }

    public static Material FrozenMaterial()
    {
        // Cached under "Frozen", so every freeze effect shares one material.
        return Asset( "Frozen", () => new Material( (Shader)null ) { name = "Frozen" } );
    }

    private static T Attribute<T>( float duration, string field, object value ) where T : EffectAttributeBase
    {
        // Creates the attribute asset, sets m_duration and then exactly one more field named by
        // the caller.
        T attribute = ScriptableObject.CreateInstance<T>();
        Host.SetField( attribute, "m_duration", duration );
        Host.SetField( attribute, field, value );
        return attribute;
    }
    #endregion

    #region Enemies

    /// <summary>The enemy prefabs: "Melee", "Ranged", "Healer" and "Boss".</summary>
    public static Enemy GetEnemy( string name )
    {
        // BuildPrefab gives the prefab object the kind's name, which BuildEnemy reads back from
        // go.name to choose its setup; the cache holds the Enemy component under that bare name.
        return Asset( name, () => Host.BuildPrefab( name, BuildEnemy ).GetComponent<Enemy>() );
    }

    /// <summary>
    /// One set of clips shared by every enemy model. Idle must stay at index 0, since BuildEnemy
    /// makes s_clips[0] the default clip. Attack fires its in event at 0.5 s and its out event at 1
    /// s; heal fires its healing event at 0.6 s and reuses OnAttackOutAnimFinished at 1 s; walk and
    /// dodge loop with no events.
    /// </summary>
    private static readonly AnimationClip[] s_clips =
    {
        AnimClip( "idle", 1f, WrapMode.Loop, "OnIdleAnimFinished", 1f ),
        AnimClip( "walk", 1f, WrapMode.Loop ),
        AnimClip( "attack", 1f, WrapMode.Once, "OnAttackInAnimFinished", 0.5f, "OnAttackOutAnimFinished", 1f ),
        AnimClip( "hit", 0.3f, WrapMode.Once, "OnHitAnimFinished", 0.3f ),
        AnimClip( "die", 1f, WrapMode.Once, "OnDieAnimFinished", 1f ),
        AnimClip( "heal", 1f, WrapMode.Once, "OnHealingInAnimFinished", 0.6f, "OnAttackOutAnimFinished", 1f ),
        AnimClip( "dodge", 0.5f, WrapMode.Loop ),
    };

    private static void BuildEnemy( GameObject go )
    {
        go.tag = "Enemy";
        // "Ranged", "Healer" and "Boss" get their own setups below; any other name, "Melee"
        // included, gets the melee one.
        string kind = go.name;

        // The model: its clips, one PlayAnimation per clip for the state events, the mesh.
        GameObject model = Child( go, "Model" );
        var animation = model.AddComponent<Animation>();
        foreach( AnimationClip clip in s_clips )
            animation.AddClip( clip, clip.name );
        // Idle is the default clip of every model.
        animation.clip = s_clips[0];
        Add<AnimationsSpeedController>( model );
        var play = new Dictionary<string, PlayAnimation>();
        // play maps each clip name to its PlayAnimation, so the events below can target Play on
        // the right one.
        foreach( AnimationClip clip in s_clips )
            play[clip.name] = Add<PlayAnimation>( model, "m_animation", animation, "m_clipName", clip.name );
        model.AddComponent<MeshFilter>();
        // Each kind gets its own material, named after the kind plus "Skin", e.g. "BossSkin".
        model.AddComponent<MeshRenderer>().sharedMaterial = new Material( (Shader)null ) { name = kind + "Skin" };

        // The hit zones: the torso reaches the ground so arrows coming down still meet it.
        GameObject torso = Child( go, "Torso", 0f, 1f, 0f );
        // The 0.6-high head box centred at 2.3 spans 2.0 to 2.6, starting where the 2-high torso
        // box centred at 1 ends, so the two zones touch without overlapping.
        GameObject head = Child( go, "Head", 0f, 2.3f, 0f );
        var torsoCollider = Add<BoxCollider>( torso, "m_IsTrigger", true, "m_Size", new Vector3( 1f, 2f, 1f ) );
        var headCollider = Add<BoxCollider>( head, "m_IsTrigger", true, "m_Size", new Vector3( 0.6f, 0.6f, 0.6f ) );
        var torsoBody = Add<EnemyBodyTorso>( torso, "m_collider", torsoCollider );
        // Only the head gets m_damagePct, set to 200; the torso keeps its default.
        var headBody = Add<EnemyBodyHead>( head, "m_collider", headCollider, "m_damagePct", 200 );
        // The hand, 1.2 up and 0.6 along z, is the ranged missile origin and the m_hitLocation of
        // the melee, healer and boss setups.
        GameObject hand = Child( go, "Hand", 0f, 1.2f, 0.6f );

        Enemy enemy;
        switch( kind )
        {
            case "Ranged":
                enemy = Add<EnemyRange>( go, "m_projectilePrefab", EnemyMissile(), "m_projectileOrigin", hand.transform,
                    "m_targetMinOffset", new Vector3( -1f, 0f, 0f ), "m_targetMaxOffset", new Vector3( 1f, 0.5f, 0f ) );
                // Stats takes health, damage, speed, attack distance, attack rate, difficulty,
                // experience and currency: a ranged enemy has 10 health and attacks from 9 away,
                // where melee attacks from 1.
                Stats( enemy, 10f, 3f, 1.2f, 9f, 3f, 3, 15, 5 );
                break;
            case "Healer":
                // Healing plays the heal clip through m_onHealing, and the healing effect comes
                // from the shared "HealingPfx" prefab.
                enemy = Add<EnemyHealer>( go, "m_isSupportUnit", true, "m_healingPower", 6f, "m_healingRange", 6f,
                    "m_healingPFX", Pfx( "HealingPfx" ), "m_hitLocation", hand.transform, "m_onHealing", Event( play["heal"], "Play" ) );
                Stats( enemy, 10f, 2f, 1.2f, 1f, 2.5f, 4, 15, 5 );
                break;
            case "Boss":
                enemy = Add<EnemyMeleeBoss>( go, "m_hitLocation", hand.transform, "m_allowedDodges", 1, "m_dodgeDuration", 1f,
                    "m_dodgeCooldown", 2f, "m_minStrafeAmount", 1f, "m_maxStrafeAmount", 3f, "m_allowedStrafeDistance", 4f,
                    "m_strafeCooldown", 2f, "m_keptDistanceBehindFriend", 1.5f,
                    "m_onDodgeIdle", Event( play["dodge"], "Play" ), "m_onDodgeAttack", Event( play["dodge"], "Play" ) );
                // Only the boss passes hard currency, 2; the other kinds keep Stats' default of 0.
                Stats( enemy, 120f, 6f, 2.5f, 1.2f, 2f, 10, 50, 40, 2 );
                // Scaling the root by 1.5 also scales the model and both hit zones under it.
                go.transform.localScale = new Vector3( 1.5f, 1.5f, 1.5f );
                break;
            default:
                enemy = Add<EnemyMelee>( go, "m_hitLocation", hand.transform );
                Stats( enemy, 15f, 4f, 1.5f, 1f, 2f, 1, 10, 3 );
                break;
        }

        // The groups are named after the kind, e.g. "Ranged_hit" and "Ranged_die".
        var sounds = Add<DynamicSoundGroupCreator>( go, "m_soundGroups", Sounds( kind + "_hit", kind + "_die" ) );
        // Added after the switch because it needs the chosen Enemy as well as both body parts.
        Add<EnemyBodyStructure>( go, "m_enemy", enemy, "m_head", headBody, "m_torso", torsoBody );
        // GetComponent returns the structure just added, so the enemy and its body structure refer
        // to each other.
        Host.SetField( enemy, "m_bodyStructure", go.GetComponent<EnemyBodyStructure>() );
        Host.SetField( enemy, "m_healthBarPrefab", HealthBar() );
        Host.SetField( enemy, "m_soundGroup", sounds );
        Host.SetField( enemy, "m_moveAnim", play["walk"] );
        // Each state event plays exactly one clip through that clip's PlayAnimation.
        Host.SetField( enemy, "m_onIdle", Event( play["idle"], "Play" ) );
        Host.SetField( enemy, "m_onMoving", Event( play["walk"], "Play" ) );
        Host.SetField( enemy, "m_onAttacking", Event( play["attack"], "Play" ) );
        Host.SetField( enemy, "m_onHit", Event( play["hit"], "Play" ) );
        Host.SetField( enemy, "m_onDying", Event( play["die"], "Play" ) );
    }

    private static void Stats( Enemy enemy, float health, float damage, float speed, float attackDistance, float attackRate,
        int difficulty, int experience, int currency, int hardCurrency = 0 )
    {
        // All nine fields are written on every call, so hardCurrency is written as 0 when not
        // given.
        object[] fields =
        {
            "m_health", health, "m_damage", damage, "m_speed", speed, "m_attackDistance", attackDistance,
            "m_attackRate", attackRate, "m_difficultyScore", difficulty, "m_experienceReward", experience,
            "m_currencyReward", currency, "m_hardCurrencyReward", hardCurrency,
        };
        for( int i = 0; i < fields.Length; i += 2 )
            Host.SetField( enemy, (string)fields[i], fields[i + 1] );
    }
    #endregion
}
