/*
 * Trigger zone that reports its direction through onPlayerLeave when a collider with a Player
 * component enters.
 */
using UnityEngine;

public class MapExit : MonoBehaviour
{
    public Direction exitDirection;
    public System.Action<Direction> onPlayerLeave;
    public Renderer renderer;

    private void OnTriggerEnter(Collider other) 
    {
        if(other.GetComponent<Player>())
        {
            onPlayerLeave.Invoke(exitDirection);
        }    
    }
}
