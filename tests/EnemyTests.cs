/*
 * Plays battles of the example's zone through Example and Spawn, checking enemy attacks, heals,
 * effects and the on-screen UI against exact numbers. Example.Play advances the game until its
 * condition holds or its seconds run out, and it can take an action to run each frame. Several
 * checks therefore poll for an event and then assert the values it left behind.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Enemies of the example's zone on its battlefield, while the day's battle runs.</summary>
public class EnemyTests : ExampleTest
{
    /// <summary>
    /// Returns the first active projectile tagged Enemy, or null while none is in flight.
    /// </summary>
    private static Projectile FindMissile()
    {
        foreach( Projectile projectile in Object.FindObjectsOfType<Projectile>() )
            if( projectile.CompareTag( "Enemy" ) && projectile.IsActive )
                return projectile;
        return null;
    }

    [Fact]
    public void RangedEnemiesShootHealersHealTheWeakestAndMeleeEnemiesHit()
    {
        Example.StartBattle();

        // The archer stops at its range and shoots; the missile damages the barricade (less 6% for endurance).
        Enemy ranged = Spawn( "Ranged", 2f, 12f );
        Projectile missile = null;
        // The lambda stores the missile it finds, so its damage can be checked once Play returns
        // true.
        Assert.True( Example.Play( () => ( missile = FindMissile() ) != null, 10f, false ) );
        // The archer, spawned at z 12, is expected to have stopped near z 9.
        Assert.InRange( ranged.transform.position.z, 8.9f, 9.1f );
        Assert.Equal( 3f, missile.Damage );
        Assert.True( Example.Play( () => BarricadeHealth < 100f, 5f, false ) );
        // One missile of 3 damage gives 100 - 3 * 0.94 = 97.18, compared to three decimal places.
        Assert.Equal( 100f - 3f * 0.94f, BarricadeHealth, 3 );
        // The archer is killed so that its missiles do not change the barricade health read later.
        ranged.ApplyDamage( 100f );

        // The healer heals the ally in range with the least health, not the one out of range.
        Enemy weak = Spawn( "Melee", -3f, 21f );
        Enemy hurt = Spawn( "Melee", -2f, 21.5f );
        Enemy far = Spawn( "Melee", 3f, 14f );
        Spawn( "Healer", 0f, 22f );
        // Melee enemies have 15 health here, so weak drops to 5, hurt to 11 and far to 3. One heal
        // of 6 lifts weak to 11, while hurt, less hurt, and far, out of range, stay where they
        // were.
        weak.ApplyDamage( 10f, true );
        hurt.ApplyDamage( 4f, true );
        far.ApplyDamage( 12f, true );
        Assert.True( Example.Play( () => weak.CurrentHealth > 5f, 8f, false ) );
        Assert.Equal( 11f, weak.CurrentHealth );
        Assert.Equal( 11f, hurt.CurrentHealth );
        Assert.Equal( 3f, far.CurrentHealth );

        // A melee enemy at the barricade strikes it.
        Assert.True( Example.Play( () => weak.ReachedTarget, 20f, false ) );
        float health = BarricadeHealth;
        Assert.True( Example.Play( () => BarricadeHealth < health, 8f, false ) );
        Assert.Equal( health - 4f * 0.94f, BarricadeHealth, 3 );

        // Hit while it waits to strike again, it drops that strike and waits a full attack rate.
        Assert.True( Example.Play( () => State( weak ) == "PreparingToAttack", 8f, false ) );
        weak.ApplyDamage( 1f );
        bool struck = false;
        // The condition is always false, so Play runs the full 2.2 seconds while the action
        // records whether weak ever enters PerformingAttack.
        Example.Play( () => false, 2.2f, false, () => struck |= State( weak ) == "PerformingAttack" );
        Assert.False( struck );
    }

    /// <summary>
    /// Reads the private state field as text; the names the tests compare with must match the
    /// enemy's state values.
    /// </summary>
    private static string State( Enemy enemy ) { return Host.GetField<object>( enemy, "m_currentState" ).ToString(); }

    [Fact]
    public void AHealerWaitsItsFullAttackRateAfterEachHealWhileAlliesPassIt()
    {
        // Two wounded allies held behind the healer; the others pass it and are shot down, so the
        // healer goes on and stops again.
        Example.StartBattle();
        Enemy healer = Spawn( "Healer", 0f, 22f );
        var wounded = new[] { Spawn( "Melee", -1f, 24f ), Spawn( "Melee", 1f, 25f ) };
        foreach( Enemy ally in wounded )
        {
            // Each wounded ally keeps 1 of its 15 health, so the pair's total starts at 2;
            // freezing holds them behind the healer.
            ally.ApplyDamage( 14f, true );
            ally.Freeze();
        }
        var passers = new List<Enemy>();
        for( int i = 0; i < 10; i++ )
            passers.Add( Spawn( "Melee", 0f, 26f + 3f * i ) );
        var heals = new List<float>();
        float total = 2f;
        Example.Play( () => false, 20f, false, () =>
        {
            // A passer is killed once it is more than 0.3 past the healer toward lower z, so the
            // healer keeps meeting new allies.
            foreach( Enemy ally in passers )
                if( !ally.IsDead && ally.transform.position.z < healer.transform.position.z - 0.3f )
                    ally.ApplyDamage( 100f );
            // A rise in the pair's summed health records a heal at the current time.
            float now = wounded[0].CurrentHealth + wounded[1].CurrentHealth;
            if( now > total )
                heals.Add( Time.time );
            total = now;
        } );
        Assert.True( heals.Count >= 2, heals.Count.ToString() );
        for( int i = 1; i < heals.Count; i++ )
            Assert.True( heals[i] - heals[i - 1] >= 2.5f, string.Join( ", ", heals ) );
    }

    [Fact]
    public void EffectsPushSlowStunAndFreezeAnEnemy()
    {
        Example.StartBattle();
        Enemy enemy = Spawn( "Melee", 0f, 15f );
        AnimationState walk = enemy.GetComponentInChildren<Animation>()["walk"];
        Host.Run( 0.5f );

        float z = enemy.transform.position.z;
        enemy.ApplyEffect( Example.GetEffect( "push" ) );
        Host.Run( 0.6f );
        // The push moves the enemy between 2.7 and 3.01 toward higher z within 0.6 seconds.
        Assert.InRange( enemy.transform.position.z - z, 2.7f, 3.01f );

        enemy.ApplyEffect( Example.GetEffect( "slow" ) );
        // Slow halves the speed from 1.5 to 0.75 and the walk animation to 0.5; after 3.1 seconds
        // both are back.
        Assert.Equal( 0.75f, enemy.CurrentSpeed );
        Assert.Equal( 0.5f, walk.speed );
        Host.Run( 3.1f );
        Assert.Equal( 1.5f, enemy.CurrentSpeed );
        Assert.Equal( 1f, walk.speed );

        enemy.ApplyEffect( Example.GetEffect( "stun" ) );
        var indicator = Object.FindObjectOfType<EnemyStatusIndicator>();
        // The stun indicator is parented under the EnemyUI object.
        Assert.Equal( "EnemyUI", indicator.transform.parent.name );
        z = enemy.transform.position.z;
        Host.Run( 1f );
        Assert.Equal( z, enemy.transform.position.z );
        Assert.Equal( 0f, walk.speed );
        // The stunned enemy held its place with the walk animation stopped; 2.1 seconds after the
        // stun, the indicator is hidden and the speed is restored.
        Host.Run( 1.1f );
        Assert.False( indicator.gameObject.activeSelf );
        Assert.Equal( 1.5f, enemy.CurrentSpeed );

        // A frost arrow: the hit freezes the enemy in the frozen material for a while.
        Host.SetField( GameManager.Player.Shooting, "m_projectilePrefab", Example.Arrow( Example.GetEffect( "freeze" ) ) );
        Renderer renderer = enemy.GetComponentInChildren<Renderer>();
        Material skin = renderer.sharedMaterial;
        Example.TapAt( enemy.transform.position + Vector3.up );
        // Play polls until the renderer shows the frozen material. By then the hit has left 5
        // health and stopped both the movement and the animation.
        Assert.True( Example.Play( () => renderer.sharedMaterial == Example.FrozenMaterial(), 3f, false ) );
        Assert.Equal( 5f, enemy.CurrentHealth );
        Assert.Equal( 0f, enemy.CurrentSpeed );
        Assert.Equal( 0f, walk.speed );
        Host.Run( 2.1f );
        // After 2.1 more seconds, the original material object is back (checked by reference) and
        // the speed is restored.
        Assert.Same( skin, renderer.sharedMaterial );
        Assert.Equal( 1.5f, enemy.CurrentSpeed );
    }

    [Fact]
    public void HealthBarsAndStatusIndicatorsFollowTheirEnemy()
    {
        Example.StartBattle();
        Enemy enemy = Spawn( "Melee", 0f, 15f );
        // One arrow leaves 5 of 15 health, so the bar's fill is one third.
        Example.TapAt( enemy.transform.position + Vector3.up );
        Assert.True( Example.Play( () => enemy.HasHealthBar(), 3f, false ) );

        var bar = Object.FindObjectOfType<EnemyHealthBar>();
        var rect = (RectTransform)bar.transform;
        GameObject shown = bar.transform.Find( "Bar" ).gameObject;
        Assert.Equal( "EnemyUI", rect.parent.name );
        Assert.True( shown.activeSelf );
        Assert.Equal( 1f / 3f, shown.GetComponentInChildren<Image>().fillAmount, 3 );
        Vector2 at = rect.anchoredPosition;
        Host.Run( 0.5f );
        // The bar's anchored position changes as the enemy walks, so it tracks the enemy on
        // screen.
        Assert.NotEqual( at, rect.anchoredPosition );

        // Stunned and pushed back: the stun's indicator follows the enemy.
        enemy.ApplyEffect( Example.GetEffect( "stun" ) );
        enemy.ApplyEffect( Example.GetEffect( "push" ) );
        var indicator = (RectTransform)Object.FindObjectOfType<EnemyStatusIndicator>().transform;
        // One step lets the new indicator place itself before its position is read.
        Host.Step();
        at = indicator.anchoredPosition;
        Host.Run( 0.3f );
        Assert.NotEqual( at, indicator.anchoredPosition );

        // The camera moves: both follow it.
        Host.Run( 0.3f );
        Vector2 barAt = rect.anchoredPosition, indicatorAt = indicator.anchoredPosition;
        // Moving the camera up shifts both screen positions.
        Camera.main.transform.position += new Vector3( 0f, 1f, 0f );
        Host.Step();
        Assert.NotEqual( barAt, rect.anchoredPosition );
        Assert.NotEqual( indicatorAt, indicator.anchoredPosition );

        // The bar hides a while after the last hit, and goes when the enemy dies.
        Host.Run( 2.5f );
        Assert.False( shown.activeSelf );
        Assert.True( bar.gameObject.activeSelf );
        Example.TapAt( enemy.transform.position + Vector3.up );
        Assert.True( Example.Play( () => enemy.IsDead, 3f, false ) );
        Assert.False( bar.gameObject.activeSelf );
        Assert.False( enemy.HasHealthBar() );
    }
}
