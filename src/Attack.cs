/*
 * Base for timed hitboxes: Start grabs the object's BoxCollider, and Update adds elapsed seconds
 * to m_Timer, which subclasses compare against m_duration to decide when the attack resolves.
 */
using System.Collections.Generic;
using UnityEngine;

public class Attack : MonoBehaviour
{
    [SerializeField] protected int m_damage;
    [SerializeField] protected float m_duration;
    [SerializeField] protected float m_Timer;
    [SerializeField] protected float m_stunDuration;
    [SerializeField] protected BoxCollider m_hitBox;
    [SerializeField] protected List<GameObject> m_enemiesHit;

    private void Start()
    {
        m_hitBox = this.gameObject.GetComponent<BoxCollider>();
    }

    protected virtual void Update()
    {
        m_Timer += Time.deltaTime;
    }
}
