/*
 * Shop stand that sells one Item. Assigning item also puts its material on the stand's renderer,
 * and the prompt shows the item's shop text. Buying plays a sound, charges the item's cost through
 * LoseLife, equips the item and hides the stand.
 */
using UnityEngine;

public class BuyItemTriggerArea : InteractionTriggerArea
{
    private Item m_item;
    [SerializeField]
    private AudioSource m_audio;
    [SerializeField]
    private Renderer m_renderer;

    public Item item
    {
        set
        {
            m_item = value;
            m_renderer.material = value.material;
        }
        get
        {
            return m_item;
        }
    }

    protected override string GetDialog()
    {
        return item.shopDialog;
    } 

    protected override void RunEffect()
    {
        m_audio.Play();
        GameManager.instance.player.LoseLife(item.cost);
        item.Equip(GameManager.instance.player);
        gameObject.SetActive(false);
    }
}
