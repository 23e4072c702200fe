/*
 * Checks the main menu, the game start and the level layer. On the menu it checks how buttons are
 * chosen and confirmed; for the first level, which room and look are loaded; for generated levels,
 * their rooms and links; and then how exits, room changes and stairs behave. Each test starts from
 * the menu with Play. It checks MapManager and LevelGenerator through public members and, via
 * Field, through private ones such as m_exits, m_currentLevel and m_plan. ActiveExits reduces a
 * room's shown exits to their directions, so cleared rooms and rooms with a living enemy can be
 * told apart.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestGame;

// Main menu, game start, level generation, exits and rooms, stairs.
public class LevelTests
{
    private static MapManager Map => GameManager.instance.mapManager;

    private static List<Direction> ActiveExits()
    {
        // A shut exit is a deactivated object, so the directions of the active exits, in m_exits
        // order, are the room's open ways.
        return Field<List<MapExit>>(Map, "m_exits").FindAll(e => e.gameObject.activeSelf).ConvertAll(e => e.exitDirection);
    }

    /// <summary>
    /// Looks only at direct children and returns the first match, or null, so a killed enemy's
    /// absence can be asserted.
    /// </summary>
    private static Transform Child(GameObject parent, string name)
    {
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            if (parent.transform.GetChild(i).name == name)
            {
                return parent.transform.GetChild(i);
            }
        }
        return null;
    }

    [Fact]
    public void MenuChoosesWithTheAxesAndConfirmsWithJump()
    {
        // The selected button is drawn at scale 1.2. On the first frame Start, at y = 1, is
        // already selected.
        Assert.Contains("StartButton (0.00, 1.00, 0.00) scale (1.20, 1.20, 1.20)", Play("1\ndump\n"));
        // Sixty idle frames let the lock time run out. One Vertical=1 frame then moves the choice
        // to Exit at y = -1, Start loses its scale, and Jump on Exit quits.
        string output = Play("60\n1 Vertical=1\ndump\n1 Jump\n");
        Assert.Contains("ExitButton (0.00, -1.00, 0.00) scale (1.20, 1.20, 1.20)", output);
        Assert.Contains("StartButton (0.00, 1.00, 0.00)\n", output);
        Assert.EndsWith("Application.Quit\n", output);

        Assert.Contains("Scene MainGame loaded", Play("1 Jump\n"));
    }

    [Fact]
    public void MenuMovesWaitForLockTime()
    {
        // The first move waits past lockTime from -1 s; a held axis then moves once per lockTime.
        Assert.DoesNotContain("ExitButton (0.00, -1.00, 0.00) scale", Play("50 Vertical=1\ndump\n"));
        Assert.Contains("ExitButton (0.00, -1.00, 0.00) scale (1.20, 1.20, 1.20)", Play("60\n3 Vertical=1\ndump\n"));
        // Horizontal=-1 moves the choice too, here from Exit back to Start.
        Assert.Contains("StartButton (0.00, 1.00, 0.00) scale (1.20, 1.20, 1.20)", Play("60\n1 Vertical=1\n3\n1 Horizontal=-1\ndump\n"));
    }

    [Fact]
    public void GameStartLoadsRoomZeroOfTheStartingLevel()
    {
        Play("1 Jump\n2\n");
        GameManager game = GameManager.instance;
        MapDescriptor melee = game.startingLevel.maps[0].map;
        GameObject room = Map.GetMap();
        Assert.Equal("MeleeRoom", room.name);
        // The room is an instance under the manager's map parent. The level's first map descriptor
        // sets the music, light, both backgrounds, floor, foreground sprite and every exit's
        // ground material.
        Assert.Same(Field<Transform>(Map, "m_mapParent"), room.transform.parent);
        Assert.Same(melee.mapClip, game.audio.clip);
        Assert.True(game.audio.isPlaying);
        Assert.Equal(melee.lightColor, game.lighting.color);
        Assert.Same(melee.backgroundMaterial, game.background1.material);
        Assert.Same(melee.backgroundMaterial, game.background2.material);
        Assert.Same(melee.groundMaterial, game.floor.material);
        Assert.Same(melee.foregroundImage, game.foreground.sprite);
        Assert.All(Field<List<MapExit>>(Map, "m_exits"), e => Assert.Same(melee.exitGroundMaterial, e.renderer.material));
    }

    [Fact]
    public void WithoutAStartingLevelTheGeneratorsLevelZeroIsLoaded()
    {
        Play("1 Jump\n");
        // Clearing startingLevel between the menu and the game scene's first frames makes the
        // manager fall back to the generator's level 0, with four rooms.
        GameManager.instance.startingLevel = null;
        Run("2\n");
        LevelDescriptor level = Field<LevelDescriptor>(Map, "m_currentLevel");
        Assert.Equal(4, level.maps.Count);
        Assert.Same(level.maps[0].map.mapClip, GameManager.instance.audio.clip);
    }

    private static Direction Opposite(Direction d)
    {
        // Any value other than North, South or East, including West, gives East.
        return d == Direction.North ? Direction.South : d == Direction.South ? Direction.North : d == Direction.East ? Direction.West : Direction.East;
    }

    [Fact]
    public void GeneratedLevelsAreConnectedGridsLinkedBothWays()
    {
        Play("1 Jump\n");
        LevelGenerator generator = GameManager.instance.levelGenerator;
        for (int seed = 0; seed < 20; seed++)
        {
            // Seeding before each set makes every run repeatable. Levels 0, 1 and 7 give 4, 6 and
            // 6 rooms, and index 7 shares the parameters of index 1 through Math.Min.
            Random.InitState(seed);
            foreach ((int index, int rooms) in new[] { (0, 4), (1, 6), (7, 6) })
            {
                LevelDescriptor level = generator.GenerateLevel(index);
                LevelGenerator.LevelGenerationParametersDescriptor parameters = generator.levelDescriptors[System.Math.Min(index, 1)];
                Assert.Equal(rooms, level.maps.Count);
                // The last room is the parameters' stairs map, and the others come from its pool.
                Assert.Same(parameters.stairsMap, level.maps[rooms - 1].map);
                Assert.All(level.maps.GetRange(0, rooms - 1), m => Assert.Contains(m.map, parameters.mapPool));
                Assert.Null(level.nextLevel);

                // A breadth-first walk from room 0 checks two things. Each exit must have a
                // matching exit back in its target room, facing the opposite way, and every room
                // must be reached.
                HashSet<int> reached = new HashSet<int> { 0 };
                Queue<int> queue = new Queue<int>(reached);
                while (queue.Count > 0)
                {
                    int from = queue.Dequeue();
                    foreach (LevelDescriptor.ExitToMap exit in level.maps[from].exits)
                    {
                        Assert.Contains(level.maps[exit.mapId].exits, back => back.mapId == from && back.exitDirection == Opposite(exit.exitDirection));
                        if (reached.Add(exit.mapId))
                        {
                            queue.Enqueue(exit.mapId);
                        }
                    }
                }
                Assert.Equal(rooms, reached.Count);

                // Every two grid-adjacent rooms are linked, not only those on the placement path.
                var plan = Field<System.Collections.IDictionary>(generator, "m_plan");
                int links = 0;
                foreach (System.Collections.DictionaryEntry row in plan)
                {
                    foreach (System.Collections.DictionaryEntry cell in (System.Collections.IDictionary)row.Value)
                    {
                        int x = (int)row.Key;
                        int y = (int)cell.Key;
                        foreach ((int dx, int dy) in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
                        {
                            // Each adjacent pair is counted from both cells, just as each link
                            // adds an exit to both rooms, so the totals must match. Two rooms side
                            // by side give 2 either way.
                            if (plan.Contains(x + dx) && ((System.Collections.IDictionary)plan[x + dx]).Contains(y + dy))
                            {
                                links++;
                            }
                        }
                    }
                }
                Assert.Equal(links, level.maps.ConvertAll(m => m.exits.Count).Sum());
            }
        }
    }

    [Fact]
    public void ClearedRoomsOpenTheirExitsAndKeepTheirStateWhenLeft()
    {
        Play("1 Jump\n2\n");
        Assert.Empty(ActiveExits());
        // The melee enemy walks up; three basic attacks kill it.
        Run("58\n1 Horizontal=0.01 Vertical=0.01\n66 Fire1\n");
        // The dead enemy is disabled, not yet gone, and the cleared room opens three exits.
        Assert.False(Child(Map.GetMap(), "Melee").GetComponent<MeleeEnemy>().enabled);
        Assert.Equal(new[] { Direction.North, Direction.East, Direction.West }, ActiveExits());

        // Leaving through the -z edge puts the player at z = 4.5 in the shop, at its opposite
        // edge. Coming back through the +z edge puts it at -4.5.
        Run("59 Vertical=-1\n");
        Assert.Equal("ShopRoom", Map.GetMap().name);
        Assert.Equal(4.5f, GameManager.instance.player.transform.position.z);
        Assert.Equal(new[] { Direction.West }, ActiveExits());

        Run("3 Vertical=1\n");
        GameObject melee = Map.GetMap();
        Assert.Equal("MeleeRoom", melee.name);
        Assert.Equal(-4.5f, GameManager.instance.player.transform.position.z);
        // The room keeps its state: the enemy is gone, a coin it dropped is still there, and its
        // three exits stay open.
        Assert.Null(Child(melee, "Melee"));
        Assert.NotNull(Child(melee, "Coin"));
        Assert.Equal(3, ActiveExits().Count);

        // A room whose enemy lives keeps every exit shut.
        Run("59 Horizontal=1\n");
        Assert.Equal("RangedRoom", Map.GetMap().name);
        // Leaving through +x enters the ranged room at x = -4.5.
        Assert.Equal(-4.5f, GameManager.instance.player.transform.position.x);
        Assert.Empty(ActiveExits());
    }

    [Fact]
    public void StairsLoadTheNextGeneratedLevel()
    {
        Play("1 Jump\n2\n");
        Map.LoadMap(5);
        // Room 5 of the starting level is the stairs room, and fifteen frames east reach the
        // stairs.
        Assert.Equal("StairsRoom", Map.GetMap().name);
        Run("15 Horizontal=1\n");
        LevelDescriptor level = Field<LevelDescriptor>(Map, "m_currentLevel");
        Assert.NotSame(GameManager.instance.startingLevel, level);
        // The next level is generated as index 1, with six rooms. The old rooms are removed,
        // leaving only the new first room, named after its prefab.
        Assert.Equal(6, level.maps.Count);
        Assert.Equal(1, Field<int>(Map, "m_currentLevelIndex"));
        Transform rooms = Field<Transform>(Map, "m_mapParent");
        Assert.Equal(1, rooms.childCount);
        Assert.Same(Map.GetMap().transform, rooms.GetChild(0));
        Assert.Equal(level.maps[0].map.prefab.name, Map.GetMap().name);
    }

    [Fact]
    public void StairsTakeThePresetNextLevelFirst()
    {
        Play("1 Jump\n");
        LevelDescriptor preset = new LevelDescriptor { maps = new List<LevelDescriptor.MapData> { GameManager.instance.startingLevel.maps[3] } };
        // The preset one-room level holds the starting level's fourth room. It is set before the
        // game scene starts, is taken at the stairs instead of a generated level, and leaves the
        // level index at 0.
        GameManager.instance.startingLevel.nextLevel = preset;
        Run("2\n");
        Map.LoadMap(5);
        Run("15 Horizontal=1\n");
        Assert.Same(preset, Field<LevelDescriptor>(Map, "m_currentLevel"));
        Assert.Equal("HelperRoom", Map.GetMap().name);
        Assert.Equal(0, Field<int>(Map, "m_currentLevelIndex"));
    }
}
