/*
 * An enemy that cycles through four cannon-ball attack patterns, picked at random, each firing on
 * a timed animation cycle. Update first handles stun. It then starts an attack animation while the
 * pattern's window is open, fires the pattern's volley once m_attackTimer passes the animation
 * delay, and resets the cycle after the cooldown. Movement toward or away from the player is
 * allowed only in patterns 0 and 2, and the position is clamped to a square. Two seconds after the
 * pattern window closes, RandomPattern swaps in a new pattern with its own timings and restarts
 * the pattern clock.
 */
using UnityEngine;

public class MmeBroadside : Enemy
{
    /// <summary>
    /// Ball tuning passed to every CannonBallFactory.Create call below.
    /// </summary>
    [SerializeField] private float m_cannonBallSpeed;
    [SerializeField] private float m_cannonBallRotationSpeed;
    [SerializeField] private float m_cannonBallMaxDuration;
    /// <summary>
    /// Inside this distance the boss backs away, in patterns that allow movement.
    /// </summary>
    [SerializeField] private float m_fleeRange;

    [SerializeField] private bool m_canMove;
    /// <summary>
    /// 0 curved shot, 1 orbiting gravity volley, 2 spread of eight, 3 four random shots; see the
    /// dispatch in Update.
    /// </summary>
    [SerializeField] private int m_currentPattern;
    /// <summary>
    /// Seconds since the current pattern began; it keeps counting during stun.
    /// </summary>
    [SerializeField] private float m_patternTimer;
    /// <summary>
    /// Window in which new attack animations may start; the pattern changes once the timer passes
    /// this plus two seconds.
    /// </summary>
    [SerializeField] private float m_patternDuration;
    /// <summary>
    /// Offset of each gravity ball from the boss along the world x and z axes.
    /// </summary>
    [SerializeField] private float m_orbitSize;

    protected override void Start()
    {
        m_canMove = true;
        m_currentPattern = 0;
        // Timings match pattern 0 in RandomPattern; m_patternDuration and m_attackCooldown keep
        // their inspector values until the first pattern switch.
        m_animationDelay = .5f;
        m_animationDuration = 1f;
        m_patternTimer = 0f;
        m_animationLaunched = false;
        m_attackLaunched = false;
        base.Start();
    }

    protected override void Update()
    {
        // Clears the stun animation flag exactly on the frame the stun ends: the timer is still
        // below the duration now but will reach it after this frame's increment.
        if (m_stunTimer < m_stunDuration
                && m_stunTimer + Time.deltaTime >= m_stunDuration
                && m_animator)
        {
            m_animator.SetBool("stun", false);
        }
        m_stunTimer += Time.deltaTime;
        // The pattern clock advances before the stun check, so stunned time still uses up the
        // current pattern.
        m_patternTimer += Time.deltaTime;
        if (m_stunTimer < m_stunDuration) return;

        // The extra deltaTime lets a zero-length pattern still start once: after RandomPattern
        // resets the timer to 0, the next frame sets it to deltaTime, which equals the limit. With
        // pattern 0 (duration 4), animations may start until about 4 s, then none until the switch
        // after 6 s.
        if (!m_animationLaunched && m_patternTimer <= m_patternDuration + Time.deltaTime)
        {
            m_attackLaunched = false;
            m_animator.SetTrigger("attack");
            m_animationLaunched = true;
        }
        // Fires once per cycle; m_attackLaunched stays true until the cooldown reset below.
        if (m_attackTimer > m_animationDelay && !m_attackLaunched)
        {
            m_attackLaunched = true;
            if (m_currentPattern == 0)
            {
                CurvedAttack();
            }
            if (m_currentPattern == 1)
            {
                GravityAttack();
            }
            if (m_currentPattern == 2)
            {
                SpreadAttack();
            }
            if (m_currentPattern == 3)
            {
                RandomAttack();
            }
        }
        // After the animation length a new animation may be triggered, though the volley already
        // fired stays marked as launched.
        if (m_attackTimer > m_animationDuration)
        {
            m_animationLaunched = false;
        }
        // Cooldown ends the cycle: both flags and the attack timer go back to their start values.
        if (m_attackTimer > m_attackCooldown)
        {
            m_animationLaunched = false;
            m_attackLaunched = false;
            m_attackTimer = 0f;
        }

        // Facing the player every frame makes Translate along local forward move straight toward
        // or away from them.
        transform.LookAt(GameManager.instance.player.transform);

        Vector3 distance = GameManager.instance.player.transform.position - transform.position;
        // Only the curved and spread patterns let the boss walk; the gravity and random patterns
        // keep it still.
        if (m_currentPattern == 0 || m_currentPattern == 2)
        {
            m_canMove = true;
        }
        else
        {
            m_canMove = false;
        }
        m_isMoving = false;
        // Advance when at or beyond attack range, retreat when at or inside flee range; each step
        // is movementSpeed times deltaTime along local forward.
        if (m_canMove && distance.magnitude >= m_attackRange)
        {
            transform.Translate(Time.deltaTime * m_movementSpeed * Vector3.forward);
            m_isMoving = true;
        }
        if (m_canMove && distance.magnitude <= m_fleeRange)
        {
            transform.Translate(-Time.deltaTime * m_movementSpeed * Vector3.forward);
            m_isMoving = true;
        }

        // Keeps local x and z within -5 to 5 of the parent; for example x = 6.2 becomes 5 while y
        // and z are kept.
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
        // Two seconds after the pattern window closes, a new pattern is drawn; the same pattern
        // can be drawn again.
        if (m_patternTimer > m_patternDuration + 2)
        {
            RandomPattern();
        }

        // Base update runs last, after this frame's movement and clamping.
        base.Update();
    }

    private void RandomPattern()
    {
        // Integer Random.Range excludes the upper bound, so values are 0 to 3 and every case below
        // is reachable.
        int randomValue = Random.Range(0, 4);
        switch (randomValue)
        {
            case 0:
                m_currentPattern = 0;
                m_attackCooldown = 1.0f;
                m_patternDuration = 4f;
                m_animationDelay = .5f;
                m_animationDuration = 1f;
                break;
            case 1:
                m_currentPattern = 1;
                m_attackCooldown = 1.0f;
                // Zero duration allows just one animation start per pattern, as traced in Update.
                m_patternDuration = 0;
                m_animationDelay = .5f;
                m_animationDuration = 1f;
                break;
            case 2:
                m_currentPattern = 2;
                m_attackCooldown = 1.0f;
                m_patternDuration = 3;
                m_animationDelay = .5f;
                m_animationDuration = 1f;
                break;
            case 3:
                m_currentPattern = 3;
                // The random pattern runs at half the timings of the others: cooldown 0.5 s, fire
                // at 0.25 s, animation 0.5 s.
                m_attackCooldown = 0.5f;
                m_patternDuration = 2.5f;
                m_animationDelay = .25f;
                m_animationDuration = .5f;
                break;
        }
        // Restarting the clock opens the new pattern's window.
        m_patternTimer = 0f;
    }
    
    private void CurvedAttack()
    {
        // A single ball fired along the boss's facing, then given a curve of intensity 20 over 2
        // seconds.
        CannonBall ball = CannonBallFactory.instance.Create(transform.position, transform.forward, m_cannonBallRotationSpeed, m_cannonBallSpeed, m_attackDamage, m_cannonBallMaxDuration, false, true, null, null);
        ball.curveIntensity = 20f;
        ball.curveDuration = 2f;
    }

    /// <summary>
    /// Links a ball to the shared orbit nodes and also makes it curve.
    /// </summary>
    private void SetGravityBall(CannonBall ball, Transform rotationParent, Transform parent, int numberOfBallsOrbiting)
    {
        // Orbit settings: orbit speed 240 around rotationParent, with the shared ball count
        // recorded on every ball.
        ball.isGravitating = true;
        ball.parentOfAllBalls = parent;
        ball.rotationCenter = rotationParent;
        ball.orbitSpeed = 240f;
        ball.numberOfBallsOrbiting = numberOfBallsOrbiting;

        // The same curve values as CurvedAttack.
        ball.isCurved = true;
        ball.curveDuration = 2f;
        ball.curveIntensity = 20f;

        // Parenting to the rotation node means moving or turning that node carries the ball with
        // it.
        ball.transform.SetParent(rotationParent);
    }

    private void GravityAttack()
    {
        // Two fresh empty objects are made per volley; the orbit centre becomes the parent of the
        // rotation centre.
        GameObject orbitCenter = new GameObject("orbitCenter");
        GameObject rotationCenter = new GameObject("rotationCenter");

        // Offsets are added in world space, not along the boss's facing: with m_orbitSize 1.5 at
        // the origin, the balls start at (-1.5,0,0), (0,0,-1.5), (1.5,0,0) and (0,0,1.5).
        CannonBall ballOne = CannonBallFactory.instance.Create(transform.position + new Vector3(-m_orbitSize, 0, 0), transform.forward, m_cannonBallRotationSpeed, m_cannonBallSpeed, m_attackDamage, m_cannonBallMaxDuration, true, true, orbitCenter, rotationCenter);
        CannonBall ballTwo = CannonBallFactory.instance.Create(transform.position + new Vector3(0, 0, -m_orbitSize), transform.forward, m_cannonBallRotationSpeed, m_cannonBallSpeed, m_attackDamage, m_cannonBallMaxDuration, true, true, orbitCenter, rotationCenter);
        CannonBall ballThree= CannonBallFactory.instance.Create(transform.position + new Vector3(m_orbitSize, 0, 0), transform.forward, m_cannonBallRotationSpeed, m_cannonBallSpeed, m_attackDamage, m_cannonBallMaxDuration, true, true, orbitCenter, rotationCenter);
        CannonBall ballFour = CannonBallFactory.instance.Create(transform.position + new Vector3(0, 0, m_orbitSize), transform.forward, m_cannonBallRotationSpeed, m_cannonBallSpeed, m_attackDamage, m_cannonBallMaxDuration, true, true, orbitCenter, rotationCenter);

        // Both centres are placed on the boss before parenting; SetParent keeps world positions by
        // default, so the rotation centre stays there with a zero local offset.
        orbitCenter.transform.position= transform.position;
        rotationCenter.transform.position= transform.position;

        rotationCenter.transform.SetParent(orbitCenter.transform);

        // Each ball is then parented to the rotation centre with the count of four.
        SetGravityBall(ballOne, rotationCenter.transform, orbitCenter.transform, 4);
        SetGravityBall(ballTwo, rotationCenter.transform, orbitCenter.transform, 4);
        SetGravityBall(ballThree, rotationCenter.transform, orbitCenter.transform, 4);
        SetGravityBall(ballFour, rotationCenter.transform, orbitCenter.transform, 4);
    }

    private void SpreadAttack()
    {
        // Each direction mixes transform.right and transform.forward through sine and cosine of a
        // fixed angle; because sin(-a) = -sin(a) and cos(-a) = cos(a), each left vector mirrors
        // its right partner across the forward axis.
        Vector3 forwardRight = (-Mathf.Sin(4583.662f) * transform.right - Mathf.Cos(4583.662f) * transform.forward).normalized;
        Vector3 forwardLeft = (-Mathf.Sin(-4583.662f) * transform.right - Mathf.Cos(-4583.662f) * transform.forward).normalized;
        Vector3 forwardRightLess = (-Mathf.Sin(2578.31f) * transform.right - Mathf.Cos(2578.31f) * transform.forward).normalized;
        Vector3 forwardLeftLess = (-Mathf.Sin(-2578.31f) * transform.right - Mathf.Cos(-2578.31f) * transform.forward).normalized;
        Vector3 straightRight = transform.right;
        Vector3 straightLeft = -transform.right;

        // Two balls are created along the facing with the same arguments.
        CannonBallFactory.instance.Create(transform.position, transform.forward, m_cannonBallRotationSpeed, m_cannonBallSpeed, m_attackDamage, m_cannonBallMaxDuration, false, false, null, null);
        CannonBallFactory.instance.Create(transform.position, transform.forward, m_cannonBallRotationSpeed, m_cannonBallSpeed, m_attackDamage, m_cannonBallMaxDuration, false, false, null, null);

        CannonBallFactory.instance.Create(transform.position, forwardRight, m_cannonBallRotationSpeed, m_cannonBallSpeed, m_attackDamage, m_cannonBallMaxDuration, false, false, null, null);
        CannonBallFactory.instance.Create(transform.position, forwardLeft, m_cannonBallRotationSpeed, m_cannonBallSpeed, m_attackDamage, m_cannonBallMaxDuration, false, false, null, null);
        CannonBallFactory.instance.Create(transform.position, forwardRightLess, m_cannonBallRotationSpeed, m_cannonBallSpeed, m_attackDamage, m_cannonBallMaxDuration, false, false, null, null);
        CannonBallFactory.instance.Create(transform.position, forwardLeftLess, m_cannonBallRotationSpeed, m_cannonBallSpeed, m_attackDamage, m_cannonBallMaxDuration, false, false, null, null);
        // The last pair fires perpendicular to the facing, one to each side, for eight balls in
        // all.
        CannonBallFactory.instance.Create(transform.position, straightRight, m_cannonBallRotationSpeed, m_cannonBallSpeed, m_attackDamage, m_cannonBallMaxDuration, false, false, null, null);
        CannonBallFactory.instance.Create(transform.position, straightLeft, m_cannonBallRotationSpeed, m_cannonBallSpeed, m_attackDamage, m_cannonBallMaxDuration, false, false, null, null);
    }

    private void RandomAttack()
    {
        // Each direction has x and z drawn from -1 to 1 and y fixed at 0, so all shots stay
        // horizontal; Unity returns a zero vector when a vector is too short to normalize.
        Vector3 randomOne = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f)).normalized;
        Vector3 randomTwo = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f)).normalized;
        Vector3 randomThree = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f)).normalized;
        Vector3 randomFour = new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f)).normalized;

        CannonBallFactory.instance.Create(transform.position, randomOne, m_cannonBallRotationSpeed, m_cannonBallSpeed, m_attackDamage, m_cannonBallMaxDuration, false, false, null, null);
        CannonBallFactory.instance.Create(transform.position, randomTwo, m_cannonBallRotationSpeed, m_cannonBallSpeed, m_attackDamage, m_cannonBallMaxDuration, false, false, null, null);
        CannonBallFactory.instance.Create(transform.position, randomThree, m_cannonBallRotationSpeed, m_cannonBallSpeed, m_attackDamage, m_cannonBallMaxDuration, false, false, null, null);
        CannonBallFactory.instance.Create(transform.position, randomFour, m_cannonBallRotationSpeed, m_cannonBallSpeed, m_attackDamage, m_cannonBallMaxDuration, false, false, null, null);
    }
}
