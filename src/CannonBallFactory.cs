/*
 * Pools cannon balls. Create reuses a disabled ball or instantiates the prefab, then positions and
 * configures it; Remove deactivates it and hands it back. A ball with a parent transform belongs
 * to an orbiting group. Removing one updates the members' numberOfBallsOrbiting and, once the last
 * active member goes, tears down the group objects and pools every child. The first instance
 * becomes the static instance that CannonBall calls back into.
 */
using System.Collections.Generic;
using UnityEngine;

public class CannonBallFactory : MonoBehaviour
{
    [SerializeField]
    private List<CannonBall> m_activeCannonBalls;
    [SerializeField]
    private List<CannonBall> m_inactiveCannonBalls;
    [SerializeField]
    private CannonBall m_cannonBallPrefab;

    public static CannonBallFactory instance { get; private set; }

    /// <summary>
    /// A later copy destroys only this component and leaves its GameObject in the scene.
    /// </summary>
    private void Awake()
    {
        if (instance)
        {
            Destroy(this);
        }
        else
        {
            instance = this;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Start replaces whatever lists were serialized with empty ones, so the pool begins empty
        // each run.
        m_activeCannonBalls = new List<CannonBall>();
        m_inactiveCannonBalls = new List<CannonBall>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public CannonBall Create(Vector3 position, Vector3 orientation, float rotationSpeed, float movementSpeed, int damage, float maxDuration, bool gravitating = false, bool curved = false, GameObject orbCenter = null, GameObject rotCenter = null)
    {
        CannonBall ball = null;

        // Reuses the most recently pooled ball first, last in and first out.
        if (m_inactiveCannonBalls.Count > 0)
        {
            ball = m_inactiveCannonBalls[m_inactiveCannonBalls.Count-1];
            m_inactiveCannonBalls.RemoveAt(m_inactiveCannonBalls.Count-1);
        }

        if (ball == null)
        {
            ball = Instantiate(m_cannonBallPrefab);
        }

        m_activeCannonBalls.Add(ball);
        ball.gameObject.SetActive(true);
        // The ball spawns 0.7 units ahead of the given position, along the normalized orientation.
        ball.transform.position = position + 0.7f * orientation.normalized;
        ball.transform.forward = orientation.normalized;
        ball.Initialize(movementSpeed, damage, maxDuration, gravitating, curved);
        // Without an orbit center or rotation center, the ball drives and spins itself.
        if (orbCenter != null)
        {
            ball.parentOfAllBalls = orbCenter.transform;
            ball.parentOfAllBalls.forward = orientation.normalized;
        } 
        else
        {
            ball.parentOfAllBalls = ball.transform;
        }
        if (rotCenter != null)
        {
            ball.rotationCenter = rotCenter.transform;
        }
        else
        {
            ball.rotationCenter = ball.transform;
        }
        return ball;
    }
    
    public void Remove(CannonBall ball)
    {
        
        m_activeCannonBalls.Remove(ball);

        // The count runs before this ball is deactivated at the end, so it includes the ball
        // itself. With 3 active siblings, each member is set to 2.
        if (ball.transform.parent != null)
        {
            GameObject ballParent = ball.transform.parent.gameObject;
            int nbOfBallsActive = 0;
            for(int i = 0; i < ballParent.transform.childCount; i++)
            {
                if(ballParent.transform.GetChild(i).gameObject.activeSelf)
                    nbOfBallsActive ++;
            }
            for(int i = 0; i < ballParent.transform.childCount; i++)
            {
                ballParent.transform.GetChild(i).gameObject.GetComponent<CannonBall>().numberOfBallsOrbiting = nbOfBallsActive - 1;
            }
            // While other members stay active, the removed ball is neither pooled nor detached. It
            // is pooled along with the rest when the last member leaves.
            if (nbOfBallsActive <= 1)
            {
                // The group parent is unhooked from its grandparent before the grandparent is
                // destroyed, so the parent survives long enough to release its children.
                if (ball.transform.parent.parent != null)
                {
                    GameObject orbiterParent = ball.transform.parent.parent.gameObject;
                    ball.transform.parent.SetParent(null);
                    Destroy(orbiterParent);
                }
                // All child balls go back to the pool and are detached before the parent is
                // destroyed, so none of them is lost with it.
                for(int i = ballParent.transform.childCount - 1; i >= 0; i--)
                {
                    m_inactiveCannonBalls.Add(ballParent.transform.GetChild(i).gameObject.GetComponent<CannonBall>());
                    ballParent.transform.GetChild(i).SetParent(null);
                }
                Destroy(ballParent);
            }
        }
        else 
        {
            m_inactiveCannonBalls.Add(ball);
        }
        ball.gameObject.SetActive(false);
    }

    public void RemoveAll()
    {
        // Iterates over a copy because Remove edits m_activeCannonBalls.
        foreach (CannonBall c in new List<CannonBall>(m_activeCannonBalls))
        {
            Remove(c);
        }
    }
}
