/*
 * Permanent helper choice: disables the competing one-time helper and raises the player's gold
 * multiplier, which scales enemy coin drops.
 */
using UnityEngine;

public class DurableHelperTriggerArea : InteractionTriggerArea
{
    public PunctualHelperTriggerArea otherHelper;
    public float furtherGoldObtainedIncreaseProportion;

    protected override void RunEffect()
    {
        otherHelper.isActive = false;
        GameManager.instance.player.m_gainedGoldProportion += furtherGoldObtainedIncreaseProportion;
    }

}
