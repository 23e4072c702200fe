/*
 * Moves a pooled projectile along the forward axis of parentOfAllBalls, which is either the ball
 * itself or a group transform assigned by the factory, so grouped balls travel and curve together.
 * Initialize and the factory set the motion settings. OnEnable resets the launch clock and start
 * position each time the pool reuses the ball. After maxDuration seconds, or on touching the
 * Player, the ball hands itself back to CannonBallFactory.
 */
using System.Collections.Generic;
using UnityEngine;

public class CannonBall : MonoBehaviour
{
    [SerializeField]
    private Vector3 m_originalPosition;
    [SerializeField]
    private float m_secondsAfterLaunch;
    [SerializeField]
    private float m_movementSpeed;
    [SerializeField]
    private int m_damage;
    public float maxDuration;
    public bool isCurved;
    public float curveDuration;
    public float curveIntensity;
    public bool isGravitating;
    public float orbitSpeed;
    public int numberOfBallsOrbiting;
    public Transform parentOfAllBalls;
    public Transform rotationCenter;

    void Start()
    {
        m_secondsAfterLaunch = 0;
        m_originalPosition = transform.position;
    }

    void OnEnable()
    {
        m_secondsAfterLaunch = 0;
        m_originalPosition = transform.position;
    }

    void Update()
    {
        m_secondsAfterLaunch += Time.deltaTime;
        // For the first curveDuration seconds the group turns around its own up axis. The sign of
        // the dot product between the player's facing and the group's right axis picks the turning
        // direction.
        if (isCurved && m_secondsAfterLaunch < curveDuration)
        {
            if (Vector3.Dot(GameManager.instance.player.transform.forward, parentOfAllBalls.right) > 0)
            {
                // Every gravitating ball that shares this parent applies its own share of the
                // turn. With curveIntensity 90 and 3 orbiting balls, each adds 30 degrees per
                // second, so the group turns 90 in total.
                if (isGravitating && numberOfBallsOrbiting > 0)
                {
                    parentOfAllBalls.Rotate(parentOfAllBalls.transform.up, (curveIntensity/numberOfBallsOrbiting) * Time.deltaTime);

                }
                else
                {
                    parentOfAllBalls.Rotate(parentOfAllBalls.transform.up, curveIntensity * Time.deltaTime);
                }

            }
            else
            {
                if (isGravitating && numberOfBallsOrbiting > 0)
                {
                    parentOfAllBalls.Rotate(parentOfAllBalls.transform.up, (-curveIntensity / numberOfBallsOrbiting) * Time.deltaTime);
                }
                else
                {
                    parentOfAllBalls.Rotate(parentOfAllBalls.transform.up, -curveIntensity * Time.deltaTime);
                }
            }

        }
        // The same split applies to orbit rotation and forward travel, so the summed movement of
        // the group matches orbitSpeed and m_movementSpeed.
        if (isGravitating)
        {
            rotationCenter.transform.Rotate(rotationCenter.transform.up, (orbitSpeed/numberOfBallsOrbiting) * Time.deltaTime);
            parentOfAllBalls.transform.position += (Time.deltaTime * ( m_movementSpeed/ numberOfBallsOrbiting)) * parentOfAllBalls.transform.forward;
        }
        else
        {
            parentOfAllBalls.position += (Time.deltaTime * m_movementSpeed) * parentOfAllBalls.forward;
        }
        
        if (m_secondsAfterLaunch > maxDuration) 
        {
                CannonBallFactory.instance.Remove(this);
        }
        
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            other.gameObject.GetComponent<Player>().Hit(m_damage);
            CannonBallFactory.instance.Remove(this);
        }
        

    }

    public void Initialize(float movementSpeed, int damage, float duration, bool gravitating, bool curved)
    {
        m_movementSpeed = movementSpeed;
        m_damage = damage;
        maxDuration = duration;
        isCurved = curved;
        isGravitating = gravitating;
    }

}
