/*
 * Each frame, shows the cooldown state of three player skills on three UI images, reading timers
 * and cooldowns from the player held by GameManager. For each skill the ratio of timer to cooldown
 * drives the image fill, and a ratio of 1 or more means the skill is ready.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDManager : MonoBehaviour
{
    public Image skill1image;
    public Image skill2image;
    public Image skill3image;

    // Update is called every frame, if the MonoBehaviour is enabled.
    void Update()
    {
        var fillAmount = GameManager.instance.player.basicAttackTimer / GameManager.instance.player.basicAttackCooldown;

        // A ready skill is capped to a full fill and drawn opaque white.
        if(fillAmount >= 1f)
        {
            skill1image.fillAmount = 1f;
            skill1image.color = Color.white;
        }
        else
        {
            // For example, a timer of 1.5 against a cooldown of 3 gives half a fill, drawn at half
            // alpha.
            skill1image.fillAmount = fillAmount;
            skill1image.color = new Color(1f,1f,1f,0.5f);
        }


        fillAmount = GameManager.instance.player.specialAttackTimer / GameManager.instance.player.specialAttackCooldown;
        
        if(fillAmount >= 1f)
        {
            skill2image.fillAmount = 1f;
            skill2image.color = Color.white;
        }
        else
        {
            skill2image.fillAmount = fillAmount;
            skill2image.color = new Color(1f,1f,1f,0.5f);
        }

        // The ultimate timer is cast to float so the ratio is not cut down by integer division.
        fillAmount = (float)GameManager.instance.player.ultimateAttackTimer / GameManager.instance.player.ultimateAttackCooldown;

        if(fillAmount >= 1f)
        {
            skill3image.fillAmount = 1f;
            skill3image.color = Color.white;
        }
        else
        {
            skill3image.fillAmount = fillAmount;
            skill3image.color = new Color(1f,1f,1f,0.5f);
        }   
    }
}
