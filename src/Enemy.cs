/*
 * Holds an enemy's life, coin value, stun and attack timing, and shows life as a row of pooled
 * hearts above it. Start builds one heart per life point and registers with GameManager. Hit and
 * Heal change life and the heart row together, and the first hit that takes life to zero or below
 * runs Die. OnEnable, OnDisable and OnDestroy keep the manager's enemy list in step, and that list
 * locks and unlocks the exits.
 */
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    [SerializeField]
    private int m_life;
    [SerializeField]
    private int m_money;
    [SerializeField]
    protected int m_movementSpeed;
    [SerializeField]
    protected int m_attackDamage;
    [SerializeField]
    protected int m_attackRange;
    [SerializeField]
    protected float m_attackCooldown;
    [SerializeField]
    protected float m_attackTimer;
    [SerializeField]
    protected float m_attackDuration;
    [SerializeField]
    protected bool m_isMoving;
    [SerializeField]
    protected float m_stunTimer;
    [SerializeField]
    protected float m_stunDuration;
    [SerializeField]
    protected GameObject m_lifebar;
    /// <summary>
    /// Holds one heart per remaining life point, taken from and returned to the lifebars manager's
    /// pool.
    /// </summary>
    private List<GameObject> m_hearts;
    [SerializeField]
    protected Animator m_animator;
    [SerializeField]
    protected float m_startingY;
    [SerializeField]
    protected float m_animationDelay;
    [SerializeField]
    protected float m_animationDuration;
    [SerializeField]
    protected bool m_animationLaunched;
    [SerializeField]
    protected bool m_attackLaunched;
    [SerializeField]
    private Collider m_collider;
    [SerializeField]
    protected GameObject m_damageTakenParticlesPrefab;

    public void DestroyModel()
    {
        Destroy(m_animator.gameObject);
    }

    private void ComputeHeartsPositions()
    {
        // Centers the row on the lifebar: 3 hearts spaced 0.5 apart sit at -0.5, 0 and 0.5.
        Vector3 position = (-GameManager.instance.lifebarsManager.distanceBetweenTwoHearts * (m_hearts.Count - 1) / 2f) * Vector3.right;
        for (int i = 0; i < m_hearts.Count; i++)
        {
            m_hearts[i].transform.localPosition = position;
            position += GameManager.instance.lifebarsManager.distanceBetweenTwoHearts * Vector3.right;
        }
    }

    // Start is called before the first frame update
    protected virtual void Start()
    {
        m_isMoving = false;
        m_startingY = transform.position.y;

        m_hearts = new List<GameObject>();
        for (int i = 0; i < m_life; i++)
        {
            m_hearts.Add(GameManager.instance.lifebarsManager.GetHeart());
            m_hearts[i].transform.SetParent(m_lifebar.transform, false);
        }
        ComputeHeartsPositions();
        GameManager.instance.AddEnemy(this);
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        // The attack timer starts counting once the animation is launched and keeps counting while
        // it is above zero.
        if (m_animationLaunched || m_attackTimer > 0)
        {
            m_attackTimer += Time.deltaTime;
        }
        if (m_animator)
        {
            m_animator.SetBool("move", m_isMoving);
        }
        // The height is pinned to the spawn height every frame, and the lifebar is turned to face
        // the same way as the camera.
        transform.position = new Vector3(transform.position.x, m_startingY, transform.position.z);
        m_lifebar.transform.forward = Camera.main.transform.forward;
    }

    private void OnEnable()
    {
        // AddEnemy ignores duplicates, so this call and the one in Start register the enemy only
        // once.
        GameManager.instance.AddEnemy(this);
    }

    private void OnDisable()
    {
        GameManager.instance.RemoveEnemy(this);        
    }

    private void OnDestroy()
    {
        // A disabled enemy was already removed by OnDisable, including after Die disables it.
        if (this.enabled)
        {
            GameManager.instance.RemoveEnemy(this);
        }
    }

    public int GetLife()
    {
        return m_life;
    }

    public int GetMoney()
    {
        return m_money;
    }

    public void SetMoney(int amount)
    {
        m_money = amount;
    }

    public void Stun(float duration)
    {
        m_stunTimer = 0;
        if(m_animator){m_animator.SetBool("stun", true);}
        m_stunDuration = duration;
    }

    public void Hit(int amount)
    {
        Debug.Log("Enemy has been hit");
        Instantiate(m_damageTakenParticlesPrefab, transform);
        m_life -= amount;
        // Die runs only on the hit that crosses from positive life. Life 2 hit for 3 becomes -1
        // with 2 before, so the enemy dies; later hits on the dead enemy skip this.
        if (m_life <= 0 && m_life + amount > 0)
        {
            Die();
        }
        // Never removes more hearts than exist, even when the damage overkills.
        int hitsReceived = Mathf.Min(amount, m_hearts.Count);
        for (int i = 0; i < hitsReceived; i++)
        {
            GameManager.instance.lifebarsManager.StoreHeart(m_hearts[m_hearts.Count - 1]);
            m_hearts.RemoveAt(m_hearts.Count - 1);
        }
        ComputeHeartsPositions();
    }

    public void Heal(int amount)
    {
        m_life += amount;
        for (int i = 0; i < amount; i++)
        {
            GameObject heart = GameManager.instance.lifebarsManager.GetHeart();
            m_hearts.Add(heart);
            heart.transform.SetParent(m_lifebar.transform, false);
        }
        ComputeHeartsPositions();
    }

    public void Die()
    {
        Destroy(m_collider);
        if (m_animator)
        {
            m_animator.SetBool("die", true);
        }
        GameManager.instance.player.ultimateAttackTimer+=1;
        // The coin count is money times the player's gold proportion, truncated: 5 money at 1.5
        // drops 7 coins.
        CoinFactory.instance.CoinExplosion(transform.position, 3f, (int)(m_money * GameManager.instance.player.m_gainedGoldProportion));
        GameManager.instance.RemoveEnemy(this);
        this.enabled = false;
    }
}
