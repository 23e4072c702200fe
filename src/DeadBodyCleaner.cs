/*
 * On enable, destroys the object if its Enemy component is missing or disabled.
 */
using UnityEngine;

public class DeadBodyCleaner : MonoBehaviour
{
    void OnEnable()
    {
        Enemy enemy = GetComponent<Enemy>();
        if (!enemy || !enemy.enabled)
        {
            Destroy(gameObject);
        }
    }
}
