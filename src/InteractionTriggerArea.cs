/*
 * Base for one-shot interactions. Entering the trigger shows a prompt with GetDialog's text.
 * Holding Jump inside runs the subclass's RunEffect once, hides the prompt and deactivates the
 * area. Leaving or disabling the area hides the prompt while it is still active.
 */
using UnityEngine;

public abstract class InteractionTriggerArea : MonoBehaviour
{
    [SerializeField]
    private string onTriggerDialog;
    private bool m_inInteractionArea;
    public bool isActive = true;

    protected abstract void RunEffect();

    protected virtual string GetDialog()
    {
        return onTriggerDialog;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Any collider entering counts, since no tag is checked.
        if (isActive)
        {
            GameManager.instance.interactionPopUp.interactionCanvas.enabled = true;
            GameManager.instance.interactionPopUp.interactionText.text = this.GetDialog();
            m_inInteractionArea = true;
        }       
    }

    private void OnLeave()
    {
        // Skips hiding when the popup canvas is missing or already destroyed.
        if (isActive && GameManager.instance.interactionPopUp.interactionCanvas)
        {
            GameManager.instance.interactionPopUp.interactionCanvas.enabled = false;
            m_inInteractionArea = false;
        }
    }

    private void OnDisable()
    {
        OnLeave();
    }

    private void OnTriggerExit(Collider other)
    {
        OnLeave();
    }

    void Update()
    {
        if(Input.GetButton("Jump"))
        {
            if (m_inInteractionArea && isActive)
            {
                RunEffect();
                GameManager.instance.interactionPopUp.interactionCanvas.enabled = false;
                isActive = false;
            }
        }
    }   
}
