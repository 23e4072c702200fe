/*
 * Pools coins. Create takes the oldest disabled coin or a new prefab instance, resets its pose and
 * parents it to the current map; Remove detaches and disables it for reuse. CoinExplosion spawns a
 * batch with random upward launch velocities. Coin calls back through the static instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class CoinFactory : MonoBehaviour
{
    [SerializeField]
    private List<Coin> m_activeCoins;
    [SerializeField]
    private List<Coin> m_inactiveCoins;
    [SerializeField]
    private Coin m_coinPrefab;

    public static CoinFactory instance { get; private set; }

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

    }

    // Update is called once per frame
    void Update()
    {

    }

    public Coin Create(Vector3 position)
    {
        Coin coin;

        if (m_inactiveCoins.Count > 0)
        {
            // Takes from the front of the pool, so coins are reused oldest first.
            coin = m_inactiveCoins[0];
            m_inactiveCoins.RemoveAt(0);
        }
        else
        {
            coin = Instantiate(m_coinPrefab);
        }

        coin.gameObject.SetActive(true);
        coin.transform.position = position;
        coin.transform.rotation = Quaternion.identity;
        m_activeCoins.Add(coin);
        coin.transform.SetParent(GameManager.instance.mapManager.GetMap().transform);
        return coin;
    }

    public void Remove(Coin coin)
    {
        m_activeCoins.Remove(coin);
        coin.transform.SetParent(null);
        coin.gameObject.SetActive(false);
        m_inactiveCoins.Add(coin);
    }

    public void RemoveAll()
    {
        foreach (Coin c in new List<Coin>(m_activeCoins))
        {
            Remove(c);
        }
    }

    public void CoinExplosion(Vector3 origin, float force, int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Speed on each horizontal axis lies in [-force, force] and vertical speed in [force,
            // 2*force]. With force 3, each coin rises at 3 to 6 units per second.
            Vector3 velocity = new Vector3(Random.Range(-force, force), Random.Range(force, 2 * force), Random.Range(-force, force));
            GameObject newCoin = Create(origin).gameObject;
            newCoin.GetComponent<Rigidbody>().velocity = velocity;
        }
    }
}
