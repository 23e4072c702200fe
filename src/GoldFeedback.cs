using UnityEngine;
using UnityEngine.UI;

public class GoldFeedback : MonoBehaviour
{
    [SerializeField]
    private Text m_goldCount;

    // Update is called once per frame
    void Update()
    {
        // Refreshed every frame.
        m_goldCount.text = GameManager.instance.player.GetGold().ToString();
    }
}
