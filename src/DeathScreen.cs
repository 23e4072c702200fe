/*
 * Fades in a death overlay, then waits for the Jump button to return to the main menu.
 * StartDeathAnimation restarts the fade, and Update drives it and accepts input only once the fade
 * is done.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeathScreen : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup m_group;
    [SerializeField]
    private Text m_interactionText;
    [SerializeField]
    private AnimationCurve m_displayOpacityCurve;
    [SerializeField]
    private float m_displayTime;
    private float m_currentTime;
    private bool m_animationPlaying;
    private bool m_readyToContinue;

    public void StartDeathAnimation(){
        m_currentTime = 0;
        m_animationPlaying = true;
        m_readyToContinue = false;
    }

    void Update()
    {
        if(m_animationPlaying)
        {
            if (m_currentTime < m_displayTime)
            {
                // The curve input is elapsed time over m_displayTime, running from 0 toward 1.
                // With a 2 second display, 1 second in samples the curve at 0.5.
                m_group.alpha = m_displayOpacityCurve.Evaluate(m_currentTime / m_displayTime);
                m_currentTime += Time.deltaTime;
            }
            else
            {
                m_animationPlaying = false;
                m_readyToContinue = true;
                m_group.alpha = 1;
                m_interactionText.enabled = true;
            }
        }

        if(m_readyToContinue && Input.GetButton("Jump"))
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        }
    }
}
