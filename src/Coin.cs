/*
 * Keeps a dropped coin on its floor area and turns touching it into a heal. Once the coin falls to
 * y = -4, Update holds it there with no velocity or spin. It also clamps the coin's local x and z
 * to ±4.5 around its parent, the map that CoinFactory attaches it to.
 */
using System.Collections.Generic;
using UnityEngine;

public class Coin : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (transform.position.y < -4)
        {
            transform.position = new Vector3(transform.position.x, -4, transform.position.z);
            var r = gameObject.GetComponent<Rigidbody>();
            r.velocity = Vector3.zero;
            r.rotation = Quaternion.identity;
            r.freezeRotation = true;
        }
        if (transform.localPosition.x > 4.5f)
        {
            transform.localPosition = new Vector3(4.5f, transform.localPosition.y, transform.localPosition.z);
        }
        if (transform.localPosition.x < -4.5f)
        {
            transform.localPosition = new Vector3(-4.5f, transform.localPosition.y, transform.localPosition.z);
        }
        if (transform.localPosition.z > 4.5f)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 4.5f);
        }
        if (transform.localPosition.z < -4.5f)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -4.5f);
        }
    }

    /// <summary>
    /// Forwarding to OnTriggerStay lets the player pick up a coin on first contact as well as while
    /// staying inside.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        OnTriggerStay(other);
    }

    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            GameManager.instance.player.Heal(1);
            CoinFactory.instance.Remove(this);
        }
    }
}
