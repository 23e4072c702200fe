/*
 * A ranged enemy that faces the player, keeps between flee range and attack range, and fires one
 * cannon ball per attack cycle. Update clears stun, fires the ball once m_attackTimer passes 0.8
 * s, allows a new animation after 2 s, and resets after the cooldown; Attack starts a cycle when
 * the enemy stands still.
 */
using UnityEngine;

public class RangedEnemy : Enemy
{
    [SerializeField] private float m_cannonBallSpeed;
    [SerializeField] private float m_cannonBallRotationSpeed;
    [SerializeField] private float m_cannonBallMaxDuration;
    [SerializeField] private float m_fleeRange;


    protected override void Start()
    {
        m_animationDelay = .8f;
        m_animationDuration = 2f;
        m_animationLaunched = false;
        m_attackLaunched = false;
        base.Start();
    }

    protected override void Update()
    {
        if (m_stunTimer < m_stunDuration
                && m_stunTimer + Time.deltaTime >= m_stunDuration
                && m_animator)
        {
            m_animator.SetBool("stun", false);
        }
        m_stunTimer += Time.deltaTime;
        // While stunned, nothing below runs, including firing and movement.
        if (m_stunTimer < m_stunDuration) return;

        if (m_attackTimer > m_animationDelay && !m_attackLaunched)
        {
            m_attackLaunched = true;
            CannonBallFactory.instance.Create(transform.position, transform.forward, m_cannonBallRotationSpeed, m_cannonBallSpeed, m_attackDamage, m_cannonBallMaxDuration, false, false, null, null);
        }
        // After 2 s the enemy may move again; firing stays locked until the cooldown reset.
        if (m_attackTimer > m_animationDuration)
        {
            m_animationLaunched = false;
        }
        if (m_attackTimer > m_attackCooldown)
        {
            m_attackLaunched = false;
            m_attackTimer = 0f;

        }

        transform.LookAt(GameManager.instance.player.transform);

        Vector3 distance = GameManager.instance.player.transform.position- transform.position;
        m_isMoving = false;
        // Movement is frozen while an attack animation runs.
        if (distance.magnitude >= m_attackRange && !m_animationLaunched)
        {
            transform.Translate(Time.deltaTime * m_movementSpeed * Vector3.forward);
            m_isMoving = true;
        }
        if (distance.magnitude <= m_fleeRange && !m_animationLaunched)
        {
            transform.Translate(-Time.deltaTime * m_movementSpeed * Vector3.forward);
            m_isMoving = true;
        }

        if (transform.localPosition.x > 5)
        {
            transform.localPosition = new Vector3(5f, transform.localPosition.y, transform.localPosition.z);
        }
        else if (transform.localPosition.x < -5)
        {
            transform.localPosition = new Vector3(-5, transform.localPosition.y, transform.localPosition.z);
        }
        if (transform.localPosition.z > 5)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 5);
        }
        else if (transform.localPosition.z < -5)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -5);
        }

        // A new attack only starts on a frame where the enemy held still and the attack timer is
        // exactly zero, as it is just after a cooldown reset.
        if (!m_isMoving && m_attackTimer == 0)
        {
            Attack(GameManager.instance.player);
        }

        base.Update();
    }

    public void Attack(Player player)
    {
        // Ignored while an animation runs, so repeated calls can't restart it.
        if (!m_animationLaunched)
        {
            m_attackLaunched = false;
            m_animator.SetTrigger("attack");
            m_animationLaunched = true;
            m_attackTimer = 0f;
        }

    }
}
