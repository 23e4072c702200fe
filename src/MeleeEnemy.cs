/*
 * Enemy that walks toward the player and attacks at close range. An attack sets the animator
 * trigger and zeroes m_attackTimer. As the timer rises, the hitbox spawns after m_animationDelay,
 * the enemy turns to the player again after m_animationDuration, and after m_attackCooldown the
 * cycle resets so that a new attack can start. While the enemy is stunned, the whole update is
 * skipped, including base.Update.
 */
using UnityEngine;

public class MeleeEnemy : Enemy
{     
    [SerializeField]
    private EnemyMeleeAttack m_enemyMeleeAttackPrefab;
    [SerializeField]
    private float m_attackSize;
    [SerializeField]
    private float m_attackStunDuration;
    protected override void Start() 
    {
        m_animationDelay = 0.5f;
        m_animationDuration = 1f;
        m_animationLaunched = false;

        m_attackLaunched = false;

        base.Start();
    }

    protected override void Update() 
    {
        // Clears the stun animation only on the frame in which the stun timer crosses
        // m_stunDuration.
        if(m_stunTimer < m_stunDuration && m_stunTimer + Time.deltaTime >= m_stunDuration && m_animator)
        {
            m_animator.SetBool("stun", false);
        }

        m_stunTimer += Time.deltaTime;

        if(m_stunTimer < m_stunDuration)
        {
            return;
        }

        if(m_attackTimer > m_animationDelay && !m_attackLaunched)
        {
            // The flag limits the hitbox to one spawn per attack.
            m_attackLaunched = true;
            var attack = Instantiate(m_enemyMeleeAttackPrefab, this.transform);
            // Offsetting by 0.5 plus half the attack size puts the hitbox just ahead of the enemy;
            // a size of 1 places its centre 1 unit forward.
            attack.transform.position = attack.transform.position + (this.transform.forward * (0.5f + m_attackSize/2f));   
            attack.Initialize(m_attackDamage, m_attackSize, m_attackDuration, m_attackStunDuration);
        }

        if(m_attackTimer > m_animationDuration)
        {
            m_animationLaunched = false;
            this.transform.LookAt(GameManager.instance.player.transform);
        }

        if(m_attackTimer > m_attackCooldown)
        {
            m_animationLaunched = false;
            m_attackLaunched = false;
            m_attackTimer = 0f;
        }

        if(m_isMoving)
        {
            this.transform.LookAt(GameManager.instance.player.transform);
            
        }
        if((GameManager.instance.player.transform.position - this.transform.position).magnitude >= m_attackRange)
        {
            if(!m_animationLaunched)
            {
                this.transform.position += Time.deltaTime * m_movementSpeed * transform.forward;

                // After moving, the local position is clamped to the range -5 to 5 on x and z.
                if (transform.localPosition.x > 5)
                {
                    transform.localPosition = new Vector3(5f,
                        transform.localPosition.y,
                        transform.localPosition.z);
                }
                else if (transform.localPosition.x < -5)
                {
                    transform.localPosition = new Vector3(-5f,
                        transform.localPosition.y,
                        transform.localPosition.z);
                }

                if (transform.localPosition.z > 5)
                {
                    transform.localPosition = new Vector3(transform.localPosition.x,
                        transform.localPosition.y,
                        5f);
                }
                else if (transform.localPosition.z < -5)
                {
                    transform.localPosition = new Vector3(transform.localPosition.x,
                        transform.localPosition.y,
                        -5f);
                }

                m_isMoving = true;
            }
            else
            {
                m_isMoving = false;
            }
        }
        else
        {
            m_isMoving = false;
            // An attack starts only while m_attackTimer is exactly 0, as it is on the frame in
            // which the cooldown block above resets it.
            if(m_attackTimer == 0f)
            {
                Attack(GameManager.instance.player);
            }
        }

        base.Update();
    }

    public void Attack(Player player)
    {
        // A call made while an attack animation is running is ignored.
        if(!m_animationLaunched)
        {
            m_animator.SetTrigger("attack");
            m_animationLaunched = true;
            m_attackLaunched = false;
            m_attackTimer = 0;
        }
    }
}
