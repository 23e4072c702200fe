/*
 * Finishing strike that stuns each enemy entering its box once. It remembers the enemy with the
 * most life that is still at or under m_healthThreshold. When m_duration elapses, it scales that
 * enemy's coin value by m_goldRatio, hits it and removes its model, then destroys itself.
 */
using UnityEngine;

public class FinisherAttack : Attack
{
    [SerializeField] protected Enemy m_mostHealthyEnemy;
    [SerializeField] protected int m_healthThreshold;
    [SerializeField] protected float m_goldRatio;

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        if(m_Timer >= m_duration)
        {

            if (m_mostHealthyEnemy != null)
            {
                // Money is changed before Hit, so a kill drops coins at the new value: 10 money at
                // ratio 1.5 becomes 15.
                m_mostHealthyEnemy.SetMoney((int)Mathf.Floor(m_mostHealthyEnemy.GetMoney() * m_goldRatio));
                m_mostHealthyEnemy.Hit(m_damage);
                m_mostHealthyEnemy.DestroyModel();
            }
            Destroy(this.gameObject);
        }
    }

    protected void OnTriggerEnter(Collider other)
    {
        OnTriggerStay(other);
    }

    protected void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Enemy")
        {
            // m_enemiesHit stops repeated trigger events from stunning or rechecking the same
            // enemy twice.
            if (!m_enemiesHit.Contains(other.gameObject)) {
                m_enemiesHit.Add(other.gameObject);
                Enemy tmpEnemy = other.gameObject.GetComponent<Enemy>();
                if (m_stunDuration > 0)
                {
                    tmpEnemy.Stun(m_stunDuration);
                }
                if(m_mostHealthyEnemy == null)
                {
                    if(tmpEnemy.GetLife() <= m_healthThreshold)
                    {
                        m_mostHealthyEnemy = tmpEnemy;
                    }
                }
                else
                {
                    // With threshold 3, enemies entering with life 2, 5 and 3 leave the one with 3
                    // chosen. A later tie keeps the earlier pick.
                    if (tmpEnemy.GetLife() > m_mostHealthyEnemy.GetLife() && tmpEnemy.GetLife() <= m_healthThreshold)
                    {
                        m_mostHealthyEnemy = tmpEnemy;
                    }
                }
            }
            
        }
    }

    public void Initialize(int damage, float hitBoxWidth, float hitBoxLength, float duration, float stunDuration, int healthThreshold, float goldRatio)
    {
        m_damage = damage;
        m_hitBox.size = new Vector3(hitBoxWidth, hitBoxLength, hitBoxWidth);
        m_duration = duration;
        m_stunDuration = stunDuration;
        m_healthThreshold = healthThreshold;
        m_goldRatio = goldRatio;
    }
}
