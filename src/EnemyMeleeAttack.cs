/*
 * Enemy melee hit zone that resolves once, after m_duration seconds. If the player is inside at
 * that moment, they are stunned when a stun is set and then damaged. The zone destroys itself
 * either way.
 */
using UnityEngine;

public class EnemyMeleeAttack : Attack
{
    [SerializeField] private bool m_playerIsInTheZone;
    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        if (m_Timer >= m_duration)
        {
            if (m_playerIsInTheZone)
            {
                if (m_stunDuration > 0)
                {
                    GameManager.instance.player.Stun(m_stunDuration);
                }
                GameManager.instance.player.Hit(m_damage);
            }
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// The flag follows trigger enter, stay and exit, so only where the player is at resolution
    /// time counts.
    /// </summary>
    protected void OnTriggerEnter(Collider other)
    {
        OnTriggerStay(other);
    }

    protected void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            m_playerIsInTheZone = true;
        }
    }

    protected void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            m_playerIsInTheZone = false;
        }
    }

    public void Initialize(int damage, float hitBoxSize, float duration, float stunDuration)
    {
        m_damage = damage;
        // The hitbox is a cube whose sides all equal hitBoxSize.
        m_hitBox.size = new Vector3(hitBoxSize, hitBoxSize, hitBoxSize);
        m_duration = duration;
        m_stunDuration = stunDuration;
    }
}
