using UnityEngine;

/// <summary>
/// Destroys its object once duration seconds have passed; a duration of 0 or less destroys it on
/// the first Update.
/// </summary>
public class DisappearOverTime : MonoBehaviour
{
    public float duration;

    private float m_age;

    // Start is called before the first frame update
    void Start()
    {
        m_age = 0;
    }

    // Update is called once per frame
    void Update()
    {
        m_age += Time.deltaTime;
        if (m_age > duration)
        {
            Destroy(gameObject);
        }
    }
}
