/*
 * Holds the shared prompt canvas and text that trigger areas toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class InteractionPopUp : MonoBehaviour
{
    public Text interactionText;
    public Canvas interactionCanvas;
}
