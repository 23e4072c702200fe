using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each stall gets a random item on its own draw, so two stalls may show the same item.
/// </summary>
public class ShopRoom : MonoBehaviour
{

    public List<BuyItemTriggerArea> itemTriggers;
    public List<Item> itemsPool;

    // Start is called before the first frame update
    public void Start()
    {
        foreach (var trigger in itemTriggers)
        {
            int index = Random.Range(0, itemsPool.Count);
            trigger.item = itemsPool[index];
        }
    }
}
