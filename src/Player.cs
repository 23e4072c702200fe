/*
 * The player avatar, whose gold serves as its life: hits subtract gold, healing adds it, and
 * reaching zero triggers the death animation and, after a delay, the death screen. Each frame
 * Update advances cooldown and stun timers, moves the character from the input axes within a
 * square, and starts one of three attacks from the fire buttons. An attack runs on a shared timer:
 * the animation is triggered at once, the hit zone is spawned after m_animationDelay, and the
 * cycle ends after m_animationDuration.
 */
using System.Collections.Generic;
using UnityEngine;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Current gold, also used as health; zero means dead.
    /// </summary>
    [SerializeField] private int m_gold;

    public float m_gainedGoldProportion = 1.0f;

    public float movementSpeed;

    [SerializeField] private ZoneAttack m_zoneAttackPrefab;
    [SerializeField] private FinisherAttack m_finisherAttackPrefab;
    [SerializeField] protected float m_stunTimer;
    [SerializeField] private Animator m_animator;
    public float m_stunDuration;
    private float m_startingY;
    [SerializeField] private float m_animationDuration;
    [SerializeField] private float m_animationDelay;
    [SerializeField] private bool m_animationLaunched;
    [SerializeField] private bool m_attackLaunched;
    [SerializeField] private float m_attackTimer;
    /// <summary>
    /// -1 none, 0 basic, 1 special, 2 ultimate; read when the animation delay passes.
    /// </summary>
    [SerializeField] private int m_currentAttack;

    [SerializeField] private GameObject m_spitParticlesPrefab;

    [SerializeField] private GameObject m_damageTakenAudioPrefab;
    [SerializeField] private GameObject m_damageTakenParticlesPrefab;
    [SerializeField] private List<GameObject> m_coinGainedAudioPrefabs;

    /// <summary>
    /// Seconds between reaching zero gold and starting the death screen.
    /// </summary>
    [SerializeField] private float m_gameOverTimeAfterDeath = 2.0f;
    private float m_deadTimer;
    private bool m_deathSignalSent;

    /***********************Basic Attack*************************/
    public float basicAttackTimer;
    public int basicAttackDamage;
    public float basicAttackDuration;
    public float basicAttackStunDuration;
    public int basicAttackWidth;
    public int basicAttackLength;
    public float basicAttackCooldown;
    /************************************************************/

    /********************Special Attack***********************/
    public float specialAttackTimer;
    public int specialAttackDamage;
    public float specialAttackDuration;
    public int specialAttackWidth;
    public int specialAttackLength;
    public float specialAttackStunDuration;
    public float specialAttackCooldown;
    /************************************************************/

    /*********************Ultimate Attack************************/
    public int ultimateAttackTimer;
    public int ultimateAttackDamage;
    public float ultimateAttackDuration;
    public float ultimateAttackStunDuration;
    public int ultimateAttackWidth;
    public int ultimateAttackLength;
    public int ultimateAttackCooldown;
    public int ultimateAttackHealthThreshold;
    public float ultimateAttackGoldRatio;
    /************************************************************/

    public int GetGold()
    {
        return m_gold;
    }

    // Start is called before the first frame update
    void Start()
    {
        
        // A timer above a negative duration means the player starts unstunned.
        m_stunTimer = 1.0f;
        m_stunDuration = -1;
        m_startingY = transform.position.y;

        m_attackTimer = 0f;

        // Cooldowns start full so these attacks are available on the first frame.
        basicAttackTimer = basicAttackCooldown;
        specialAttackTimer = specialAttackCooldown;
        ultimateAttackTimer = ultimateAttackCooldown;

        m_currentAttack = -1;
    }

    // Update is called once per frame
    void Update()
    {
        // Dead branch: only the death timer runs, so no movement or attacks happen;
        // m_deathSignalSent makes the death screen start once.
        if (m_gold == 0)
        {
            m_deadTimer += Time.deltaTime;
            if (m_deadTimer > m_gameOverTimeAfterDeath && !m_deathSignalSent)
            {
                m_deathSignalSent = true;
                GameManager.instance.deathScreen.StartDeathAnimation();
            }
        }
        else
        {

            // The attack clock only runs while an attack animation is in progress.
            if (m_animationLaunched)
            {
                m_attackTimer += Time.deltaTime;
            }


            basicAttackTimer += Time.deltaTime;
            specialAttackTimer += Time.deltaTime;

            // Cooldowns and the attack clock advance before the stun check, so they keep running
            // while stunned; movement, new attacks and hit dispatch wait until it ends.
            m_stunTimer += Time.deltaTime;
            if (m_stunTimer < m_stunDuration) return;

            //Déplacement
            if ((Input.GetAxis("Horizontal") != 0) || (Input.GetAxis("Vertical") != 0))
            {
                // Distance scales with the input vector's length: with speed 4, deltaTime 0.02 and
                // both axes at 1, the step is 0.02 × 4 × 1.414 ≈ 0.113.
                float MoveDistance = Time.deltaTime * movementSpeed * Mathf.Sqrt(Mathf.Pow(Input.GetAxis("Horizontal"), 2) + Mathf.Pow(Input.GetAxis("Vertical"), 2));

                // The player turns to face the input direction, flattened to the ground plane.
                transform.forward = (new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")).normalized);
                // Any collider within the step cancels the whole move for this frame; the player
                // still turns.
                if (!Physics.Raycast(transform.position, transform.forward, MoveDistance))
                {
                    transform.position += transform.forward * MoveDistance;
                }

                // Clamps local x and z to -5..5, the same square the enemies in these files are
                // held to.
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

                m_animator.SetBool("move", true);

            }
            else
            {
                m_animator.SetBool("move", false);
            }

            // New attacks start only when none is running. The three checks are independent, so if
            // several buttons are ready in one frame, each resets its own cooldown and fires its
            // trigger, but the last one sets m_currentAttack and wins.
            if (!m_animationLaunched)
            {
                if (Input.GetButton("Fire1") && basicAttackTimer >= basicAttackCooldown)
                {
                    m_attackLaunched = false;
                    m_animationLaunched = true;
                    basicAttackTimer = 0;
                    m_animator.SetTrigger("attack");
                    m_animationDuration = .5f;
                    m_animationDelay = .25f;
                    m_currentAttack = 0;


                }

                if (Input.GetButton("Fire2") && specialAttackTimer >= specialAttackCooldown)
                {
                    m_attackLaunched = false;
                    m_animationLaunched = true;
                    specialAttackTimer = 0;
                    m_animator.SetTrigger("slurp");
                    m_animationDuration = .5f;
                    m_animationDelay = .25f;
                    m_currentAttack = 1;

                    // Spit particles play at once, centred half the attack length ahead; shape
                    // scale is width by length by 1, and emission grows with area, e.g. length 4
                    // and width 2 give 400 per second.
                    ParticleSystem particles = Instantiate(m_spitParticlesPrefab, transform).GetComponent<ParticleSystem>();
                    particles.transform.localPosition = Vector3.forward * specialAttackLength * .5f;
                    ParticleSystem.ShapeModule shape = particles.shape;
                    shape.scale = Vector3.up * specialAttackLength + Vector3.forward + Vector3.right * specialAttackWidth;
                    ParticleSystem.EmissionModule emission = particles.emission;
                    emission.rateOverTime = 50 * specialAttackLength * specialAttackWidth;
                    particles.Play();



                }

                if (Input.GetButton("Fire3") && ultimateAttackTimer >= ultimateAttackCooldown)
                {
                    m_attackLaunched = false;
                    m_animationLaunched = true;
                    ultimateAttackTimer = 0;
                    m_animator.SetTrigger("croumch");
                    m_animationDuration = .5f;
                    m_animationDelay = .25f;
                    m_currentAttack = 2;

                }
            }
            // The hit zone appears once per attack, after the delay, which is 0.25 s for all
            // three.
            if (!m_attackLaunched && m_attackTimer > m_animationDelay)
            {
                m_attackLaunched = true;
                if (m_currentAttack == 0)
                {
                    BasicAttack();
                }
                if (m_currentAttack == 1)
                {
                    SpecialAttack();
                }
                if (m_currentAttack == 2)
                {
                    UltimateAttack();
                }
            }

            // After the animation length (0.5 s) the attack ends and the next one may start.
            if (m_attackTimer > m_animationDuration)
            {
                m_animationLaunched = false;
                m_attackLaunched = false;
                m_attackTimer = 0f;
            }
        }
    }

    public void LoseLife(int amount)
    {
        // Gold can't go below zero: 3 gold hit for 5 gives -2, triggers Die and stores 0. Die only
        // runs on the drop from positive gold, so hits while already at zero don't replay it.
        int remainingGold = m_gold - amount;
        if (remainingGold <= 0)
        {
            if (m_gold > 0)
            {
                Die();
            }
            m_gold = 0;
            return;
        }

        m_gold = remainingGold;
    }

    public void Hit(int amount)
    {
        Debug.Log("Player has been hit");
        // Audio and particle prefabs are spawned as children so they follow the player.
        Instantiate(m_damageTakenAudioPrefab, transform);
        Instantiate(m_damageTakenParticlesPrefab, transform);
        LoseLife(amount);
    }

    public void Stun(float duration)
    {
        // A new stun replaces any remaining one rather than extending it.
        m_stunDuration = duration;
        m_stunTimer = 0f;
    }

    public void Heal(int amount)
    {
        Debug.Log("Player has been healed");
        
        // Picks one coin sound at random; integer Random.Range excludes the upper bound, so every
        // index can be chosen, and the list must not be empty.
        Instantiate(m_coinGainedAudioPrefabs[Random.Range(0, m_coinGainedAudioPrefabs.Count)], transform);

        // Healing from zero makes gold positive again, returning Update to its living branch.
        m_gold += amount;
    }

    public void Die()
    {
        Debug.Log("Player has been killed");

        // Only the animation; the death screen is started by Update once the delay runs out.
        m_animator.SetTrigger("die");
    }


    public void BasicAttack()
    {
        Debug.Log("Player has basic attacked");

        ZoneAttack zoneAttack = Instantiate(m_zoneAttackPrefab, transform);
        // The zone, a child of the player, is moved forward by 0.5 plus half the attack length:
        // length 3 gives 0.5 + 1.5 = 2 units.
        zoneAttack.transform.position += transform.forward * (.5f + basicAttackLength / 2f);
        zoneAttack.Initialize(basicAttackDamage, basicAttackWidth, basicAttackLength, basicAttackDuration, basicAttackStunDuration);

    }

    public void SpecialAttack()
    {
        Debug.Log("Player has special attacked");

        ZoneAttack zoneAttack = Instantiate(m_zoneAttackPrefab, transform);
        zoneAttack.transform.position += transform.forward * (.5f + specialAttackLength / 2f);
        // Same placement as BasicAttack, with the special stats.
        zoneAttack.Initialize(specialAttackDamage, specialAttackWidth, specialAttackLength, specialAttackDuration, specialAttackStunDuration);
    }

    public void UltimateAttack()
    {
        Debug.Log("Player has ultimate attacked");

        FinisherAttack finisherAttack = Instantiate(m_finisherAttackPrefab, transform);
        // Same placement with the finisher prefab, which also takes the health threshold and gold
        // ratio.
        finisherAttack.transform.position += transform.forward * (.5f + ultimateAttackLength / 2f);
        finisherAttack.Initialize(ultimateAttackDamage, ultimateAttackWidth, ultimateAttackLength, ultimateAttackDuration, ultimateAttackStunDuration, ultimateAttackHealthThreshold, ultimateAttackGoldRatio);
    }
}
