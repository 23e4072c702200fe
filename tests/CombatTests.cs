/*
 * Plays whole games through the TestGame runner and checks the player, enemies, life bars, coins,
 * cannon balls, death screen and HUD. Each test starts a new session from the main menu with Play
 * and continues it with Run or RunUntil. Script lines give a frame count and the inputs held for
 * those frames, or a command such as dump. Private state is read by name with Field. The player's
 * gold is also its life: hits lower it and reaching zero kills. Helpers place a stunned melee
 * enemy, add copies from the first room's prefab, or open the ranged room.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestGame;

// Movement, attacks, enemies, life bars, coins, death and the HUD.
public class CombatTests
{
    private static Player Player => GameManager.instance.player;

    // A new game in its first room, the melee enemy held still at (x, 0) in front of the player.
    private static MeleeEnemy StartWithMeleeAt(float x)
    {
        // One Jump frame confirms the menu's start button, and two idle frames let the game scene
        // and its first room come up.
        Play("1 Jump\n2\n");
        MeleeEnemy melee = GameManager.instance.mapManager.GetMap().transform.GetChild(0).GetComponent<MeleeEnemy>();
        // y = -4 is the height actors stand at in the room, and coins later come to rest there
        // too.
        melee.transform.position = new Vector3(x, -4f, 0f);
        // The long stun keeps the enemy from walking up or attacking, so only the player's actions
        // change its life.
        melee.Stun(100f);
        return melee;
    }

    // A new melee enemy from the first room's prefab.
    private static MeleeEnemy NewMelee()
    {
        MeleeEnemy prefab = GameManager.instance.startingLevel.maps[0].map.prefab.transform.GetChild(0).GetComponent<MeleeEnemy>();
        // Parenting the copy to the live room puts it in the current map. Its life bar only takes
        // hearts on a later frame, as the heart-pool test shows.
        return Object.Instantiate(prefab, GameManager.instance.mapManager.GetMap().transform);
    }

    [Fact]
    public void PlayerMovesAtItsSpeedFacingTheMove()
    {
        StartWithMeleeAt(4f);
        Run("10 Horizontal=1\n");
        Assert.Equal(0.8f, Player.transform.position.x, 3);
        // Ten frames at full Horizontal gave 0.8 and five at full Vertical give 0.4, so both axes
        // move at the same rate. The player then faces -z, the way it last moved.
        Run("5 Vertical=-1\n");
        Assert.Equal(-0.4f, Player.transform.position.z, 3);
        Assert.Equal(-1f, Player.transform.forward.z, 3);
    }

    [Fact]
    public void PlayerIsStoppedByCollidersBoundsAndStuns()
    {
        StartWithMeleeAt(1.6f);
        // The stunned enemy at 1.6 blocks the way, so the player stops between 0.8 and 1.1, where
        // the two colliders meet.
        Run("30 Horizontal=1\n");
        Assert.InRange(Player.transform.position.x, 0.8f, 1.1f);

        // z = 5 is the room's edge: a hundred frames north end there.
        Run("100 Vertical=1\n");
        Assert.Equal(5f, Player.transform.position.z);

        // After a one-second stun the player has still not moved forty frames later, and by sixty
        // it has.
        Player.Stun(1f);
        Run("40 Vertical=-1\n");
        Assert.Equal(5f, Player.transform.position.z);
        Run("20 Vertical=-1\n");
        Assert.True(Player.transform.position.z < 5f);
    }

    [Fact]
    public void BasicAttackHitsOnceAfterAQuarterSecondAndStuns()
    {
        MeleeEnemy melee = StartWithMeleeAt(1.5f);
        // Horizontal=0.01 turns the player toward the enemy at +x while barely moving it. The hit
        // lands on the fourteenth frame after Fire1, not the thirteenth.
        Run("1 Horizontal=0.01 Fire1\n12\n");
        Assert.Equal(3, melee.GetLife());
        Run("1\n");
        Assert.Equal(2, melee.GetLife());
        // A new hit sets a 0.5 s stun and restarts the stun timer at zero.
        Assert.Equal(0.5f, Field<float>(melee, "m_stunDuration"));
        Assert.Equal(0f, Field<float>(melee, "m_stunTimer"));
        // The zone lives on for its duration without hitting again; the cooldown holds Fire1 back.
        Run("10 Fire1\n");
        Assert.Equal(2, melee.GetLife());
        // Life goes 3 to 2 to 1, one point per basic hit.
        Run("30 Fire1\n");
        Assert.Equal(1, melee.GetLife());
    }

    [Fact]
    public void SpecialAttackSpitsAndHitsHarderFurther()
    {
        MeleeEnemy melee = StartWithMeleeAt(3.2f);
        Run("1 Horizontal=0.01 Fire2\n");
        ParticleSystem spit = Player.transform.GetChild(1).GetComponent<ParticleSystem>();
        Assert.Equal(new Vector3(2f, 3f, 1f), spit.shape.scale);
        Assert.Equal(300f, spit.emission.rateOverTime);
        Assert.Equal(1.5f, spit.transform.localPosition.z);
        Run("13\n");
        // The enemy stands at 3.2, more than twice as far as in the basic-attack test, yet one
        // special hit takes it from 3 to 1 and stuns it for 1 s instead of 0.5 s.
        Assert.Equal(1, melee.GetLife());
        Assert.Equal(1f, Field<float>(melee, "m_stunDuration"));
    }

    [Fact]
    public void UltimateExecutesWithMoreGoldAndRechargesWithKills()
    {
        MeleeEnemy melee = StartWithMeleeAt(2f);
        // Twenty-five idle frames after Fire3 are enough for the ultimate to kill an enemy at full
        // life.
        Run("1 Horizontal=0.01 Fire3\n25\n");
        Assert.True(melee.GetLife() <= 0);
        // An execution doubles the drop: a basic kill in the coin test throws 4 coins and this one
        // throws 8, one coin per gold.
        Assert.Equal(8, melee.GetMoney());
        Assert.Equal(8, ActiveCoins().Count);
        // == null also counts a destroyed Unity object as null, which a plain reference check such
        // as Assert.Null would not.
        Assert.True(Field<Animator>(melee, "m_animator") == null);
        // Using the ultimate empties its charge, and this kill adds one back. The HUD test shows 2
        // as two thirds, so three kills are needed; with one, holding Fire3 for thirty frames
        // fires nothing.
        Assert.Equal(1, Player.ultimateAttackTimer);
        Run("30 Fire3\n");
        Assert.Equal(1, Player.ultimateAttackTimer);
    }

    [Fact]
    public void UltimateStunsAllAndTakesTheMostLifeUnderTheThreshold()
    {
        MeleeEnemy target = StartWithMeleeAt(2f);
        MeleeEnemy weaker = NewMelee();
        MeleeEnemy stronger = NewMelee();
        // All three enemies stand at x = 2, a unit apart along z, within reach of one ultimate.
        weaker.transform.position = new Vector3(2f, -4f, 1f);
        stronger.transform.position = new Vector3(2f, -4f, -1f);
        Run("1\n");
        weaker.Hit(1);
        stronger.Heal(2);
        // Lives are now 3, 2 and 5. Only the target at 3 is executed: 5 is above the threshold,
        // and 2, though under it, loses to the higher 3. The other two are only stunned.
        Run("1 Horizontal=0.01 Fire3\n25\n");
        Assert.True(target.GetLife() <= 0);
        Assert.Equal(2, weaker.GetLife());
        Assert.Equal(5, stronger.GetLife());
        Assert.Equal(1f, Field<float>(weaker, "m_stunDuration"));
        Assert.Equal(1f, Field<float>(stronger, "m_stunDuration"));
    }

    private static List<float> HeartsX(Enemy enemy)
    {
        Transform lifebar = Field<GameObject>(enemy, "m_lifebar").transform;
        List<float> xs = new List<float>();
        for (int i = 0; i < lifebar.childCount; i++)
        {
            // Rounding to three places lets computed offsets equal literals such as 0.4, which
            // float arithmetic can miss by a tiny amount.
            xs.Add((float)System.Math.Round(lifebar.GetChild(i).localPosition.x, 3));
        }
        return xs;
    }

    [Fact]
    public void LifebarShowsOneCentredHeartPerLifePoint()
    {
        MeleeEnemy melee = StartWithMeleeAt(1.5f);
        // Hearts sit 0.4 apart and are centred on zero. Three give -0.4, 0 and 0.4; two give -0.2
        // and 0.2; four give -0.6 to 0.6.
        Assert.Equal(new List<float> { -0.4f, 0f, 0.4f }, HeartsX(melee));
        Run("1 Horizontal=0.01 Fire1\n13\n");
        Assert.Equal(new List<float> { -0.2f, 0.2f }, HeartsX(melee));
    }

    [Fact]
    public void HeartsRemovedAreStoredAndReused()
    {
        MeleeEnemy melee = StartWithMeleeAt(1.5f);
        List<Renderer> stored = Field<List<Renderer>>(GameManager.instance.lifebarsManager, "m_inactiveHearts");
        MeleeEnemy other = NewMelee();
        // Five damage on three life empties the bar, and its three hearts go to the manager's
        // store disabled and unparented.
        melee.Hit(5);
        Assert.Empty(HeartsX(melee));
        Assert.Equal(3, stored.Count);
        Assert.All(stored, r => Assert.False(r.enabled));
        Assert.All(stored, r => Assert.Null(r.transform.parent));
        List<Renderer> hearts = new List<Renderer>(stored);

        // On the next frame the new enemy's life bar takes all three stored hearts and enables
        // them. The fourth heart, added by Heal(1), has no stored heart left to reuse.
        Run("1\n");
        Assert.Empty(stored);
        Transform lifebar = Field<GameObject>(other, "m_lifebar").transform;
        for (int i = 0; i < 3; i++)
        {
            Assert.Contains(lifebar.GetChild(i).GetComponent<Renderer>(), hearts);
            Assert.True(lifebar.GetChild(i).GetComponent<Renderer>().enabled);
        }
        other.Heal(1);
        Assert.Equal(new List<float> { -0.6f, -0.2f, 0.2f, 0.6f }, HeartsX(other));
    }

    [Fact]
    public void KillsThrowCoinsThatFallAndArePickedUp()
    {
        MeleeEnemy melee = StartWithMeleeAt(1.5f);
        // Hit(2) leaves one life point, so a single basic attack kills and throws 4 coins.
        melee.Hit(2);
        Run("1 Horizontal=0.01 Fire1\n13\n");
        Assert.Equal(4, ActiveCoins().Count);
        Run("100\n");
        List<Coin> coins = new List<Coin>(ActiveCoins());
        // Some coins may already be back in the pool, so active and pooled coins together must
        // still make the four thrown.
        Assert.Equal(4, coins.Count + Field<List<Coin>>(CoinFactory.instance, "m_inactiveCoins").Count);
        Transform room = GameManager.instance.mapManager.GetMap().transform;
        Assert.All(coins, c => Assert.Equal(-4f, c.transform.position.y, 1));
        Assert.All(coins, c => Assert.Same(room, c.transform.parent));

        int gold = Player.GetGold();
        Coin coin = coins[0];
        // A coin 1.2 ahead along z and eight frames of walking north bring the player onto it, and
        // one coin adds one gold.
        coin.transform.position = Player.transform.position + new Vector3(0f, 0f, 1.2f);
        Run("8 Vertical=1\n");
        Assert.Equal(gold + 1, Player.GetGold());
        Assert.False(coin.gameObject.activeSelf);
        List<Coin> pool = Field<List<Coin>>(CoinFactory.instance, "m_inactiveCoins");
        Assert.Contains(coin, pool);
        Coin first = pool[0];
        // Create hands out the pool's first coin again and reactivates it instead of making a new
        // one.
        Assert.Same(first, CoinFactory.instance.Create(Vector3.zero));
        Assert.True(first.gameObject.activeSelf);
    }

    [Fact]
    public void MeleeEnemyWalksUpAndHitsAndStuns()
    {
        Play("1 Jump\n2\n");
        MeleeEnemy melee = GameManager.instance.mapManager.GetMap().transform.GetChild(0).GetComponent<MeleeEnemy>();
        // Without a stun the enemy walks toward the player and ends more than 0.5 closer to the
        // origin than the point (3, -4, 3) it is compared with.
        Run("30\n");
        Assert.True(melee.transform.position.magnitude < new Vector3(3f, -4f, 3f).magnitude - 0.5f);
        Run("120\n");
        // One melee hit takes gold from 10 to 9 and stuns the player for 0.3 s.
        Assert.Equal(9, Player.GetGold());
        Assert.Equal(0.3f, Player.m_stunDuration);
    }

    [Fact]
    public void MeleeHitMissesAPlayerWhoLeftTheHitbox()
    {
        Play("1 Jump\n2\n");
        MeleeEnemy melee = GameManager.instance.mapManager.GetMap().transform.GetChild(0).GetComponent<MeleeEnemy>();
        RunUntil(() => Field<bool>(melee, "m_attackLaunched"));
        Run("1\n");
        // Once the swing has started, the player is pushed three units straight away from the
        // enemy. The hit then misses, so gold stays 10 and the stun duration stays at -1, not the
        // 0.3 a hit sets.
        Player.transform.position += 3f * (Player.transform.position - melee.transform.position).normalized;
        Run("30\n");
        Assert.Equal(10, Player.GetGold());
        Assert.Equal(-1f, Player.m_stunDuration);
    }

    private static (List<CannonBall> active, List<CannonBall> inactive) Balls()
    {
        return (Field<List<CannonBall>>(CannonBallFactory.instance, "m_activeCannonBalls"), Field<List<CannonBall>>(CannonBallFactory.instance, "m_inactiveCannonBalls"));
    }

    private static RangedEnemy EnterRangedRoom()
    {
        Play("1 Jump\n2\n");
        GameManager.instance.mapManager.LoadMap(1);
        return GameManager.instance.mapManager.GetMap().transform.GetChild(0).GetComponent<RangedEnemy>();
    }

    [Fact]
    public void RangedEnemyShootsBallsThatHitThePlayerAndReturnToThePool()
    {
        EnterRangedRoom();
        // This ball hits the player, takes one gold and returns as the pool's only inactive ball.
        RunUntil(() => Balls().active.Count == 1);
        CannonBall ball = Balls().active[0];
        RunUntil(() => Balls().active.Count == 0, 60);
        Assert.Equal(9, Player.GetGold());
        Assert.Equal(new List<CannonBall> { ball }, Balls().inactive);
        Assert.False(ball.gameObject.activeSelf);
        // The next shot reuses it.
        RunUntil(() => Balls().active.Count == 1);
        Assert.Same(ball, Balls().active[0]);
    }

    [Fact]
    public void RangedEnemyKeepsItsDistanceAndMissedBallsExpire()
    {
        RangedEnemy ranged = EnterRangedRoom();
        Run("1\n");
        // Too close: it backs away; too far: it comes closer; neither while its attack plays.
        ranged.transform.position = new Vector3(1.5f, -4f, 0f);
        // At 1.5 from the player the enemy backs out past 1.7. At 9.8 apart, at opposite walls, it
        // comes in below 4.7.
        RunUntil(() => !Field<bool>(ranged, "m_animationLaunched"));
        Run("10\n");
        Assert.True(ranged.transform.position.x > 1.7f);
        Player.transform.position = new Vector3(-4.9f, -4f, 0f);
        ranged.transform.position = new Vector3(4.9f, -4f, 0f);
        RunUntil(() => !Field<bool>(ranged, "m_animationLaunched"));
        Run("10\n");
        Assert.True(ranged.transform.position.x < 4.7f);

        // A ball that misses flies on until its duration ends, then goes back to the pool.
        RunUntil(() => Balls().active.Count == 1);
        CannonBall ball = Balls().active[0];
        int gold = Player.GetGold();
        // Moving the player to a far corner after the shot makes the ball miss. It is still flying
        // after 140 frames and pooled by 160, and gold is unchanged.
        Player.transform.position = new Vector3(-4.9f, -4f, 4.9f);
        Run("140\n");
        Assert.True(ball.gameObject.activeSelf);
        Run("20\n");
        Assert.False(ball.gameObject.activeSelf);
        Assert.Contains(ball, Balls().inactive);
        Assert.Equal(gold, Player.GetGold());
    }

    [Fact]
    public void DeathFadesInTheDeathScreenAndJumpGoesBackToTheMenu()
    {
        Play("1 Jump\n2\n");
        Player.LoseLife(9);
        // LoseLife(9) leaves 1 gold and the melee enemy's next hit takes the last. The dump then
        // shows the die trigger set on the Model's animator.
        RunUntil(() => Player.GetGold() == 0);
        Assert.Matches(@"\n  Model \([^\n]*die=trigger", Run("dump\n"));
        CanvasGroup group = Field<CanvasGroup>(GameManager.instance.deathScreen, "m_group");
        UnityEngine.UI.Text text = Field<UnityEngine.UI.Text>(GameManager.instance.deathScreen, "m_interactionText");
        // The death screen stays clear for 100 frames and is part faded at 130 with its prompt
        // hidden. At 160 it is fully shown with the prompt, and Jump then returns to the menu.
        Run("100\n");
        Assert.Equal(0f, group.alpha);
        Run("30\n");
        Assert.InRange(group.alpha, 0.3f, 0.9f);
        Assert.False(text.enabled);
        Run("30\n");
        Assert.Equal(1f, group.alpha);
        Assert.True(text.enabled);
        Assert.Contains("Scene MainMenu loaded", Run("1 Jump\n"));

        // Run keeps the same session, so starting again from the menu must reset gold, the enemy
        // count, the first room, the coins and the death screen's alpha.
        Run("1 Jump\n2\n");
        Assert.Equal(10, Player.GetGold());
        Assert.Equal(1, GameManager.instance.EnemyCount());
        Assert.Equal("MeleeRoom", GameManager.instance.mapManager.GetMap().name);
        Assert.Empty(ActiveCoins());
        Assert.Equal(0f, Field<CanvasGroup>(GameManager.instance.deathScreen, "m_group").alpha);
    }

    [Fact]
    public void OnlyTheHitThatEmptiesTheGoldKillsAndJumpHeldWaitsForTheFade()
    {
        Play("1 Jump\n2\n");
        System.IO.StringWriter log = new System.IO.StringWriter();
        // Redirecting Engine.Out captures the log, so the kill messages can be counted.
        Engine.Out = log;
        Player.LoseLife(9);
        // Hit(3) on 1 gold brings it to 0, not below, and kills. Hit(1) at 0 logs no second kill.
        Player.Hit(3);
        Player.Hit(1);
        Assert.Equal(0, Player.GetGold());
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(log.ToString(), "Player has been killed"));
        // Holding Jump through the fade does not leave early: 150 frames are not enough, and ten
        // more are.
        Assert.DoesNotContain("Scene MainMenu loaded", Run("150 Jump\n"));
        Assert.Contains("Scene MainMenu loaded", Run("10 Jump\n"));
    }

    [Fact]
    public void HudShowsCooldownsAndGold()
    {
        StartWithMeleeAt(4f);
        Transform canvas = GameManager.instance.foreground.transform.parent;
        // The HUD and the gold text are the canvas's second and third children.
        HUDManager hud = canvas.GetChild(1).GetComponent<HUDManager>();
        UnityEngine.UI.Text gold = canvas.GetChild(2).GetComponent<UnityEngine.UI.Text>();
        Run("1 Horizontal=0.01 Fire1 Fire3\n5\n");
        // Five frames after Fire1 and Fire3, the basic attack's icon is refilling between 0.1 and
        // 0.3 at half alpha. The unused special stays full and opaque, and the spent ultimate is
        // empty at half alpha.
        Assert.InRange(hud.skill1image.fillAmount, 0.1f, 0.3f);
        Assert.Equal(0.5f, hud.skill1image.color.a);
        Assert.Equal(1f, hud.skill2image.fillAmount);
        Assert.Equal(1f, hud.skill2image.color.a);
        Assert.Equal(0f, hud.skill3image.fillAmount);
        Assert.Equal(0.5f, hud.skill3image.color.a);
        Run("30\n");
        Assert.Equal(1f, hud.skill1image.fillAmount);
        Assert.Equal(1f, hud.skill1image.color.a);
        // Two of three kills show as two thirds, and Hit(3) on 10 gold puts 7 on the counter.
        Player.ultimateAttackTimer = 2;
        Player.Hit(3);
        Run("1\n");
        Assert.Equal(2f / 3f, hud.skill3image.fillAmount, 3);
        Assert.Equal("7", gold.text);
    }
}
