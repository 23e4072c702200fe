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
        float turned = Mathf.Sqrt(1f - Mathf.Pow(Vector3.Dot(before, ball.transform.forward), 2f));
        Assert.InRange(turned, 0.12f, 0.22f);
    }

    [Fact]
    public void BossOrbitSendsFourBallsAroundOneTravellingCentre()
    {
        EnterBossRoom(1, 0f);
        Player.transform.position = new Vector3(-4.5f, -4f, 4.5f);
        RunUntil(() => ActiveBalls().Count > 0);
        List<CannonBall> balls = new List<CannonBall>(ActiveBalls());
        Assert.Equal(4, balls.Count);
        Transform centre = balls[0].rotationCenter;
        Transform orbit = balls[0].parentOfAllBalls;
        Assert.All(balls, b => Assert.Same(centre, b.transform.parent));
        Assert.Same(orbit, centre.parent);
        Vector3 start = centre.position;
        float distance = (balls[0].transform.position - centre.position).magnitude;
        Vector3 offset = balls[0].transform.position - centre.position;
        Run("20\n");
        Assert.True((centre.position - start).magnitude > 0.3f);
        Assert.Equal(distance, (balls[0].transform.position - centre.position).magnitude, 3);
        Assert.True((balls[0].transform.position - centre.position - offset).magnitude > 0.3f);

        // When the last ball goes the centres go too, and a later shot still gets a live ball.
        RunUntil(() => balls.TrueForAll(b => b == null || !b.gameObject.activeSelf), 300);
        Assert.True(centre == null);
        Assert.True(orbit == null);
        Engine.Set(GameManager.instance.mapManager.GetMap().transform.GetChild(0).GetComponent<MmeBroadside>(), new { m_currentPattern = 2, m_patternDuration = 100f });
        RunUntil(() => ActiveBalls().Count > 0);
        Assert.All(ActiveBalls(), b => Assert.True(b != null && b.gameObject.activeInHierarchy));
    }

    [Fact]
    public void BossSpreadFiresEightBallsAndRandomFour()
    {
        EnterBossRoom(2, 100f);
        RunUntil(() => ActiveBalls().Count > 0);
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
            Player.transform.position = new Vector3(-4.9f, -4f, 0f);
            Vector3 start = boss.transform.position;
            Run("30\n");
            Assert.Equal(moves, (boss.transform.position - start).magnitude > 0.1f);
        }
    }
}
