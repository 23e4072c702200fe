/*
 * When a Player enters the trigger, spawns particles parented to the player and moves the game to
 * the next level.
 */
using UnityEngine;

public class Stairs : MonoBehaviour
{
    public GameObject particlesPrefab;
    private void OnTriggerEnter(Collider other) 
    {
        var player = other.GetComponent<Player>();
        if(player)
        {
            Instantiate(particlesPrefab, player.transform);
            GameManager.instance.mapManager.LoadNextLevel();
        }
    }
}
