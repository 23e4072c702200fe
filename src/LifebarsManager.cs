/*
 * Pools heart objects: stored hearts are hidden by disabling their renderer, and they are handed
 * back out before any new heart is instantiated.
 */
using System.Collections.Generic;
using UnityEngine;

public class LifebarsManager : MonoBehaviour
{
    public GameObject heartPrefab;
    [SerializeField]
    private float distanceBetweenTwoHeartsBorders;
    [HideInInspector]
    public float distanceBetweenTwoHearts;
    private List<Renderer> m_inactiveHearts;

    private void Awake() 
    {
        // Spacing adds the prefab's x scale to the border gap, so a 0.2 gap with a scale of 0.5
        // gives 0.7.
        distanceBetweenTwoHearts = distanceBetweenTwoHeartsBorders + heartPrefab.transform.localScale.x;
        m_inactiveHearts = new List<Renderer>();
    }
    public GameObject GetHeart()
    {
        if(m_inactiveHearts.Count == 0)
        {
            return Instantiate(heartPrefab);
        }

        m_inactiveHearts[m_inactiveHearts.Count-1].enabled = true;
        var heart = m_inactiveHearts[m_inactiveHearts.Count-1].gameObject;

        m_inactiveHearts.RemoveAt(m_inactiveHearts.Count-1);

        return heart;
    }


    public void StoreHeart(GameObject heart)
    {
        var renderer = heart.GetComponent<Renderer>();
        // Objects without a Renderer are not pooled and are left as they were.
        if(renderer)
        {
            renderer.transform.SetParent(null, false); // unparent if it has any parent
            renderer.enabled = false;
            m_inactiveHearts.Add(renderer);
        }
    }
}
