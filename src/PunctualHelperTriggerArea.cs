/*
 * One-time helper choice: disables the durable helper and calls Heal on the player with
 * goldAmountGiven.
 */
using UnityEngine;

public class PunctualHelperTriggerArea : InteractionTriggerArea
{
    public DurableHelperTriggerArea otherHelper;
    public int goldAmountGiven;

    protected override void RunEffect()
    {
        otherHelper.isActive = false;
        GameManager.instance.player.Heal(goldAmountGiven);
    }

}
