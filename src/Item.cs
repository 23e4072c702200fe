/*
 * Shop item asset holding a list of stat bonuses plus its price, material, sprite and shop text.
 * Equip adds every bonus to the matching Player field through SwitchEffect with factor 1. Unequip
 * subtracts the same amounts through SwitchEffect with factor -1.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Item", menuName = "Data/Items")]
public class Item : ScriptableObject
{
    /// <summary>
    /// One bonus: which stat it changes and by how much per equip.
    /// </summary>
    [System.Serializable] public struct Bonus
    {
        public Effect effect;
        public float value;
    }

    /// <summary>
    /// Skill1, Skill2 and Skill3 map to the player's basic, special and ultimate attack fields in
    /// SwitchEffect, and each value has a case there.
    /// </summary>
    public enum Effect
    {
        Skill1Damage,
        Skill2Damage,
        Skill3Damage,
        Skill1Cooldown,
        Skill2Cooldown,
        Skill3Cooldown,
        Skill1Width,
        Skill2Width,
        Skill3Width,
        Skill1Stun,
        Skill2Stun,
        Skill3Stun,
        MovementSpeed,
        Skill3Gold,
        Skill3Threshold,
        Skill1Length,
        Skill2Length,
        Skill3Length
    }

    /// <summary>
    /// Equip and Unequip both read these same entries, so editing them while an item is equipped
    /// changes what Unequip removes.
    /// </summary>
    [SerializeField] private List<Bonus> bonuses;
    public int cost;
    public Material material;
    public Sprite sprite;
    public string shopDialog;

    /// <summary>
    /// Applies bonus i scaled by factor. For damage, width, length, threshold and the Skill3
    /// cooldown, the value is cast to int first, so 2.7 adds 2. The other cooldowns, stuns,
    /// movement speed and gold ratio use the full float.
    /// </summary>
    private void SwitchEffect(int i, Player player, int factor)
    {
        switch (bonuses[i].effect)
            {
                case Item.Effect.Skill1Damage:
                    player.basicAttackDamage += factor * (int)bonuses[i].value;
                    break;
                case Item.Effect.Skill2Damage:
                    player.specialAttackDamage += factor * (int)bonuses[i].value;
                    break;
                case Item.Effect.Skill3Damage:
                    player.ultimateAttackDamage += factor * (int)bonuses[i].value;
                    break;

                case Item.Effect.Skill1Cooldown:
                    player.basicAttackCooldown += factor * bonuses[i].value;
                    break;
                case Item.Effect.Skill2Cooldown:
                    player.specialAttackCooldown += factor * bonuses[i].value;
                    break;
                case Item.Effect.Skill3Cooldown:
                    // This cooldown truncates where the other two do not: a bonus of -0.5 adds
                    // nothing.
                    player.ultimateAttackCooldown += factor * (int)bonuses[i].value;
                    break;

                case Item.Effect.Skill1Stun:
                    player.basicAttackStunDuration += factor * bonuses[i].value;
                    break;
                case Item.Effect.Skill2Stun:
                    player.specialAttackStunDuration += factor * bonuses[i].value;
                    break;
                case Item.Effect.Skill3Stun:
                    player.ultimateAttackStunDuration += factor * bonuses[i].value;
                    break;

                case Item.Effect.Skill1Width:
                    player.basicAttackWidth += factor * (int)bonuses[i].value;
                    break;
                case Item.Effect.Skill2Width:
                    player.specialAttackWidth += factor * (int)bonuses[i].value;
                    break;
                case Item.Effect.Skill3Width:
                    player.ultimateAttackWidth += factor * (int)bonuses[i].value;
                    break;

                case Item.Effect.MovementSpeed:
                    player.movementSpeed += factor * bonuses[i].value;
                    break;

                case Item.Effect.Skill3Gold:
                    player.ultimateAttackGoldRatio += factor * bonuses[i].value;
                    break;
                case Item.Effect.Skill3Threshold:
                    player.ultimateAttackHealthThreshold += factor * (int)bonuses[i].value;
                    break;
                case Item.Effect.Skill1Length:
                    player.basicAttackLength += factor * (int)bonuses[i].value;
                    break;
                case Item.Effect.Skill2Length:
                    player.specialAttackLength += factor * (int)bonuses[i].value;
                    break;
                case Item.Effect.Skill3Length:
                    player.ultimateAttackLength += factor * (int)bonuses[i].value;
                    break;
            }
    }

    /// <summary>
    /// Bonuses are applied in list order, and an item with no bonuses changes nothing.
    /// </summary>
    public void Equip(Player player)
    {
        for (int i = 0; i < bonuses.Count; i++)
        {
            SwitchEffect(i, player, 1);
        }
    }

    public void Unequip(Player player)
    {
        for (int i = 0; i < bonuses.Count; i++)
        {
            SwitchEffect(i, player, -1);
        }
    }
}
