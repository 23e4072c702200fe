/*
 * A timed hit box that damages, and optionally stuns, each enemy-tagged object once, then destroys
 * itself when m_Timer reaches m_duration.
 */
using UnityEngine;

public class ZoneAttack : Attack
{

    protected override void Update()
    {
        base.Update();
        if (m_Timer >= m_duration)
        {
            Destroy(gameObject);
        }
    }

    
    protected void OnTriggerEnter(Collider other)
    {
        // Entering goes through the stay handler so the first contact frame also counts;
        // m_enemiesHit blocks repeat hits.
        OnTriggerStay(other);
    }
    
    protected void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Enemy" && !m_enemiesHit.Contains(other.gameObject))
        {
            m_enemiesHit.Add(other.gameObject);
            Enemy enem = other.gameObject.GetComponent<Enemy>();
            if (m_stunDuration > 0.0f)
            {
                enem.Stun(m_stunDuration);
            }
            enem.Hit(m_damage);
        }
    }
    
    public void Initialize(int damage, float hitBoxWidth, float hitBoxLength, float duration, float stunDuration)
    {
        m_damage = damage;

        // Width fills x and z; length goes on y.
        m_hitBox.size = new Vector3(hitBoxWidth, hitBoxLength, hitBoxWidth);
        m_duration = duration;
        m_stunDuration = stunDuration;
    }
}
