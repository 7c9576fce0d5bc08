/*
 * Melee enemy whose attack wind-up animation event damages the player at m_hitLocation.
 */
using UnityEngine;
using UnityEngine.Events;

public class EnemyMelee : Enemy
{
    public override void OnAttackInAnimFinished()
    {
        m_player.ApplyDamage(Damage, m_hitLocation);
    }

    [Header("Attachments")]
    [SerializeField]    protected Transform             m_hitLocation               = null;
}
