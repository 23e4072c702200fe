/*
 * Enters single rooms of the starting level by index and checks them over scripted frames: room 2
 * is the shop, 3 the helpers and 4 the MmeBroadside boss. The tests cover the boss's four shooting
 * patterns, shop stalls and items, the two helper gifts, the canvas adapters' match to the camera
 * aspect, and the timed effects under the player. EnterRoom starts a new game and loads the room
 * straight away. EnterBossRoom then runs a frame and uses Engine.Set to force the pattern and its
 * duration, so a test picks a pattern instead of waiting for a random one. Cannon balls are read
 * from their factory's lists.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestGame;

// Boss patterns, shop and items, helpers, canvas adapters and effects.
public class RoomTests
{
    private static Player Player => GameManager.instance.player;

    private static Transform EnterRoom(int mapId)
    {
        // Each call starts a new game, so the player and the pools begin afresh.
        Play("1 Jump\n2\n");
        GameManager.instance.mapManager.LoadMap(mapId);
        return GameManager.instance.mapManager.GetMap().transform;
    }

    private static List<CannonBall> ActiveBalls()
    {
        return Field<List<CannonBall>>(CannonBallFactory.instance, "m_activeCannonBalls");
    }

    private static MmeBroadside EnterBossRoom(int pattern, float patternDuration)
    {
        MmeBroadside boss = EnterRoom(4).GetChild(0).GetComponent<MmeBroadside>();
        Run("1\n");
        Engine.Set(boss, new { m_currentPattern = pattern, m_patternDuration = patternDuration });
        return boss;
    }

    [Fact]
    public void BossPicksANewPatternTwoSecondsAfterTheLastEnds()
    {
        MmeBroadside boss = EnterBossRoom(0, 1f);
        Run("149\n");
        // Pattern 0 lasts 1 s and two idle seconds follow. The timer passes 2.9 after 149 frames
        // and restarts near zero two frames later, with a duration of 4, 0, 3 or 2.5 for the new
        // pattern.
        Assert.True(Field<float>(boss, "m_patternTimer") > 2.9f);
        Run("2\n");
        Assert.True(Field<float>(boss, "m_patternTimer") < 0.1f);
        Assert.Contains(Field<float>(boss, "m_patternDuration"), new[] { 4f, 0f, 3f, 2.5f });
    }

    [Fact]
    public void BossCurvedShotsBend()
    {
        EnterBossRoom(0, 100f);
        RunUntil(() => ActiveBalls().Count > 0);
        CannonBall ball = ActiveBalls()[0];
        Assert.True(ball.isCurved);
        Vector3 before = ball.transform.forward;
        Run("25\n");
        // For unit vectors, sqrt(1 - dot²) is the sine of the angle between them. Here 0.12 to
        // 0.22 means roughly 7 to 13 degrees turned over 25 frames.
        float turned = Mathf.Sqrt(1f - Mathf.Pow(Vector3.Dot(before, ball.transform.forward), 2f));
        Assert.InRange(turned, 0.12f, 0.22f);
    }

    [Fact]
    public void BossOrbitSendsFourBallsAroundOneTravellingCentre()
    {
        EnterBossRoom(1, 0f);
        // The player in a far corner gives the orbit room to travel.
        Player.transform.position = new Vector3(-4.5f, -4f, 4.5f);
        RunUntil(() => ActiveBalls().Count > 0);
        List<CannonBall> balls = new List<CannonBall>(ActiveBalls());
        Assert.Equal(4, balls.Count);
        Transform centre = balls[0].rotationCenter;
        Transform orbit = balls[0].parentOfAllBalls;
        // All balls hang under one shared centre, which hangs under one orbit object. The centre
        // travels while the balls turn around it.
        Assert.All(balls, b => Assert.Same(centre, b.transform.parent));
        Assert.Same(orbit, centre.parent);
        Vector3 start = centre.position;
        float distance = (balls[0].transform.position - centre.position).magnitude;
        Vector3 offset = balls[0].transform.position - centre.position;
        Run("20\n");
        Assert.True((centre.position - start).magnitude > 0.3f);
        // The distance to the centre holds to three places, while the offset itself turns by more
        // than 0.3.
        Assert.Equal(distance, (balls[0].transform.position - centre.position).magnitude, 3);
        Assert.True((balls[0].transform.position - centre.position - offset).magnitude > 0.3f);

        // When the last ball goes the centres go too, and a later shot still gets a live ball.
        RunUntil(() => balls.TrueForAll(b => b == null || !b.gameObject.activeSelf), 300);
        // == null counts destroyed Unity objects as null, which Assert.Null would not. Once every
        // ball is gone, the centre and the orbit are destroyed.
        Assert.True(centre == null);
        Assert.True(orbit == null);
        Engine.Set(GameManager.instance.mapManager.GetMap().transform.GetChild(0).GetComponent<MmeBroadside>(), new { m_currentPattern = 2, m_patternDuration = 100f });
        RunUntil(() => ActiveBalls().Count > 0);
        // A later spread shot must give only live balls that are active in the hierarchy, reused
        // ones included.
        Assert.All(ActiveBalls(), b => Assert.True(b != null && b.gameObject.activeInHierarchy));
    }

    [Fact]
    public void BossSpreadFiresEightBallsAndRandomFour()
    {
        EnterBossRoom(2, 100f);
        RunUntil(() => ActiveBalls().Count > 0);
        // Pattern 2 fires eight balls at once and pattern 3 fires four. The second EnterBossRoom
        // starts a new game, so the first count does not carry over.
        Assert.Equal(8, ActiveBalls().Count);

        EnterBossRoom(3, 100f);
        RunUntil(() => ActiveBalls().Count > 0);
        Assert.Equal(4, ActiveBalls().Count);
    }

    [Fact]
    public void BossMovesOnlyInTheCurvedAndSpreadPatterns()
    {
        foreach ((int pattern, bool moves) in new[] { (0, true), (1, false), (2, true), (3, false) })
        {
            MmeBroadside boss = EnterBossRoom(pattern, 100f);
            // With the player at the far -x wall, patterns 0 and 2 move the boss more than 0.1 in
            // thirty frames, while 1 and 3 keep it in place.
            Player.transform.position = new Vector3(-4.9f, -4f, 0f);
            Vector3 start = boss.transform.position;
            Run("30\n");
            Assert.Equal(moves, (boss.transform.position - start).magnitude > 0.1f);
        }
    }

    private static InteractionPopUp PopUp => GameManager.instance.interactionPopUp;

    [Fact]
    public void ShopStallsSellTheirItemOnce()
    {
        Transform shop = EnterRoom(2);
        Run("1\n");
        ShopRoom room = shop.GetComponent<ShopRoom>();
        // Each stall shows an item from the room's pool and takes that item's material.
        Assert.All(room.itemTriggers, t => Assert.Contains(t.item, room.itemsPool));
        Assert.All(room.itemTriggers, t => Assert.Same(t.item.material, t.GetComponent<Renderer>().material));

        BuyItemTriggerArea stall = room.itemTriggers[0];
        Item item = stall.item;
        // Twenty frames right and fourteen down bring the player onto the first stall, whose
        // pop-up shows the item's dialog.
        Run("20 Horizontal=1\n14 Vertical=-1\n");
        Assert.True(PopUp.interactionCanvas.enabled);
        Assert.Equal(item.shopDialog, PopUp.interactionText.text);
        float speed = Player.movementSpeed;
        int damage = Player.basicAttackDamage;
        int width = Player.specialAttackWidth;
        Run("5 Jump\n");
        // Jump buys the item: its cost comes off the starting 10 gold, the stall is deactivated
        // and the pop-up hides. The sum of speed, damage and width rises, whichever stat the item
        // raises.
        Assert.Equal(10 - item.cost, Player.GetGold());
        Assert.False(stall.gameObject.activeSelf);
        Assert.False(PopUp.interactionCanvas.enabled);
        Assert.True(Player.movementSpeed + Player.basicAttackDamage + Player.specialAttackWidth > speed + damage + width);

        // Leaving a stall hides the pop-up.
        Run("50 Vertical=1\n");
        // Fifty frames up reach the second stall and show its dialog, and twenty frames left walk
        // off it.
        Assert.True(PopUp.interactionCanvas.enabled);
        Assert.Equal(room.itemTriggers[1].item.shopDialog, PopUp.interactionText.text);
        Run("20 Horizontal=-1\n");
        Assert.False(PopUp.interactionCanvas.enabled);
    }

    [Fact]
    public void ItemsGiveTheirBonusesAndUnequipTakesThemBack()
    {
        EnterRoom(2);
        Run("1\n");
        // GetFields takes every public field of Player. The snapshot boxes their values, so the
        // final comparison checks each field exactly, floats included.
        System.Reflection.FieldInfo[] stats = typeof(Player).GetFields();
        object[] Snapshot() => System.Array.ConvertAll(stats, f => f.GetValue(Player));
        object[] before = Snapshot();
        List<Item> pool = GameManager.instance.mapManager.GetMap().GetComponent<ShopRoom>().itemsPool;

        // Pool items 0, 1 and 2 raise damage to 2, width and length to 3 and 4, and speed to 5
        // with a 0.4 s cooldown. Unequipping all three must restore every field.
        pool[0].Equip(Player);
        Assert.Equal(2, Player.basicAttackDamage);
        pool[1].Equip(Player);
        Assert.Equal((3, 4), (Player.specialAttackWidth, Player.specialAttackLength));
        pool[2].Equip(Player);
        Assert.Equal((5f, 0.4f), (Player.movementSpeed, Player.basicAttackCooldown));
        foreach (Item item in pool)
        {
            item.Unequip(Player);
        }
        Assert.Equal(before, Snapshot());
    }

    [Fact]
    public void GoldGiftGivesGoldAndSilencesTheBlessing()
    {
        Transform room = EnterRoom(3);
        PunctualHelperTriggerArea gift = room.GetChild(0).GetComponent<PunctualHelperTriggerArea>();
        DurableHelperTriggerArea blessing = room.GetChild(1).GetComponent<DurableHelperTriggerArea>();
        Run("20 Horizontal=1\n14 Vertical=-1\n");
        Assert.Equal("Gold Gift: take 5 gold now.", PopUp.interactionText.text);
        Run("1 Jump\n");
        // The gift adds 5 to the starting 10 and deactivates both helpers. A second Jump gives
        // nothing, and at the blessing no pop-up shows and the gold share stays 1.
        Assert.Equal(15, Player.GetGold());
        Assert.False(gift.isActive);
        Assert.False(blessing.isActive);
        Run("1\n1 Jump\n");
        Assert.Equal(15, Player.GetGold());
        Run("50 Vertical=1\n1\n1 Jump\n");
        Assert.False(PopUp.interactionCanvas.enabled);
        Assert.Equal(1f, Player.m_gainedGoldProportion);
    }

    [Fact]
    public void GoldBlessingRaisesTheShareOfLaterKills()
    {
        EnterRoom(3);
        Run("20 Horizontal=1\n14 Vertical=1\n");
        Assert.Equal("Gold Blessing: enemies drop more gold.", PopUp.interactionText.text);
        Run("1 Jump\n");
        // The blessing sets the gold share to 1.5 and silences the gift, so gold stays at 10.
        Assert.Equal(1.5f, Player.m_gainedGoldProportion);
        Run("50 Vertical=-1\n1\n1 Jump\n");
        Assert.Equal(10, Player.GetGold());

        GameManager.instance.mapManager.LoadMap(0);
        Enemy melee = GameManager.instance.mapManager.GetMap().transform.GetChild(0).GetComponent<Enemy>();
        // Hit(3) kills a melee enemy with 3 life, and its usual 4 coins become 6 under the 1.5
        // share.
        melee.Hit(3);
        Assert.Equal(6, ActiveCoins().Count);
    }

    [Fact]
    public void CanvasAdaptersMatchTheCameraAspect()
    {
        // At 4:3 the adapter matches width (0) and at 2:1 it matches height (1). In both cases the
        // reverse adapter gives 1 minus that.
        foreach ((float aspect, float match) in new[] { (4f / 3f, 0f), (2f, 1f) })
        {
            Play("1 Jump\n");
            Camera.main.aspect = aspect;
            Run("1\n");
            CanvasResolutionAdapter adapter = GameManager.instance.foreground.transform.parent.GetComponent<CanvasResolutionAdapter>();
            Assert.Equal(match, adapter.scaler.matchWidthOrHeight);
            Assert.Equal(1f - match, PopUp.GetComponent<ReverseCanvasResolutionAdapter>().scaler.matchWidthOrHeight);
        }
    }

    [Fact]
    public void EffectsDisappearAfterTheirDuration()
    {
        Play("1 Jump\n2\n");
        // Hit adds a damage sound and particles and Heal adds a coin sound, all as children after
        // the player's first child.
        Player.Hit(1);
        Player.Heal(1);
        List<Transform> effects = new List<Transform>();
        for (int i = 1; i < Player.transform.childCount; i++)
        {
            effects.Add(Player.transform.GetChild(i));
        }
        Assert.Equal(new[] { "DamageSound", "DamageParticles", "CoinSound" }, effects.ConvertAll(e => e.name));
        // The effects live past 50 frames and are destroyed by 52, leaving only that first child.
        Run("50\n");
        Assert.All(effects, e => Assert.True(e != null));
        Run("2\n");
        Assert.All(effects, e => Assert.True(e == null));
        Assert.Equal(1, Player.transform.childCount);
    }
}
