/*
 * Builds random levels as grids of rooms. The public GenerateLevel picks generation parameters by
 * level number. The private overload then resets the shared plan and room list, grows rooms
 * outward from the origin by a random depth-first walk, and finally links each room to its grid
 * neighbours through exits. A room's index in m_mapDatas is the order in which it was placed, so
 * the origin room is index 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelGenerator : MonoBehaviour
{
    [System.Serializable]
    public class LevelGenerationParametersDescriptor
    {
        public int roomsAmount;
        public List<MapDescriptor> mapPool;
        public MapDescriptor stairsMap;
    }

    public List<LevelGenerationParametersDescriptor> levelDescriptors;
    /// <summary>
    /// Grid plan keyed by x and then y, giving the map placed in each occupied cell and its index
    /// in m_mapDatas.
    /// </summary>
    private Dictionary<int, Dictionary<int, MapDescriptorWithIndex>> m_plan;

    private class MapDescriptorWithIndex
    {
        public MapDescriptor descriptor;
        public int index;
    }
    private List<LevelDescriptor.MapData> m_mapDatas;

    /// <summary>
    /// Places one room at position and recurses into its neighbours, returning how many rooms are
    /// still to place so that callers continue with the shared count.
    /// </summary>
    private int RecursivelyGenerateLevel(LevelGenerationParametersDescriptor parameters, Vector2Int position, int remainingRooms)
    {
        // An occupied cell adds no room and leaves the count unchanged, so the caller just tries
        // its next neighbour.
        if(m_plan.ContainsKey(position.x) && m_plan[position.x].ContainsKey(position.y))
        {
            return remainingRooms;
        }

        MapDescriptor selectedMap;

        // The room placed when one room remains gets the stairs map; a roomsAmount of 0 or 1 makes
        // the origin the stairs room.
        if(remainingRooms > 1)
        {
            selectedMap = parameters.mapPool[Random.Range(0,parameters.mapPool.Count)];
        }
        else
        {
            selectedMap = parameters.stairsMap;
        }
        m_mapDatas.Add(new LevelDescriptor.MapData(){map = selectedMap});

        if(!m_plan.ContainsKey(position.x))
        {
            m_plan.Add(position.x, new Dictionary<int, MapDescriptorWithIndex>());
        }

        m_plan[position.x].Add(position.y, new MapDescriptorWithIndex(){descriptor = selectedMap, index = m_mapDatas.Count-1});

        var adjacentPossiblePositions = new List<Vector2Int>();

        adjacentPossiblePositions.Add(position + Vector2Int.up);
        adjacentPossiblePositions.Add(position + Vector2Int.down);
        adjacentPossiblePositions.Add(position + Vector2Int.left);
        adjacentPossiblePositions.Add(position + Vector2Int.right);

        remainingRooms--;

        // Neighbours are tried in random order, each at most once, until the count reaches 0.
        while(adjacentPossiblePositions.Count > 0 && remainingRooms > 0)
        {
            // The upper bound is exclusive, so this picks any neighbour left in the list.
            int index = Random.Range(0, adjacentPossiblePositions.Count);

            remainingRooms = RecursivelyGenerateLevel(parameters, adjacentPossiblePositions[index], remainingRooms);

            adjacentPossiblePositions.RemoveAt(index);
        }

        return remainingRooms;
    }

    private LevelDescriptor GenerateLevel(LevelGenerationParametersDescriptor parameters)
    {
        m_plan = new Dictionary<int, Dictionary<int, MapDescriptorWithIndex>>();
        m_mapDatas = new List<LevelDescriptor.MapData>();

        LevelDescriptor generatedLevel= ScriptableObject.CreateInstance<LevelDescriptor>();

        RecursivelyGenerateLevel(parameters, Vector2Int.zero, parameters.roomsAmount);

        // Exits are derived only from the finished plan: x-1 is West, x+1 is East, y-1 is South
        // and y+1 is North, so two adjacent rooms always get matching exits to each other.
        foreach(var row in m_plan)
        {
            foreach(var column in row.Value)
            {
                m_mapDatas[column.Value.index].exits = new List<LevelDescriptor.ExitToMap>();
                if(m_plan.ContainsKey(row.Key-1) && m_plan[row.Key-1].ContainsKey(column.Key))
                {
                    m_mapDatas[column.Value.index].exits.Add(
                        new LevelDescriptor.ExitToMap(){exitDirection = Direction.West, mapId = m_plan[row.Key-1][column.Key].index});
                }
                if(m_plan.ContainsKey(row.Key+1) && m_plan[row.Key+1].ContainsKey(column.Key))
                {
                    m_mapDatas[column.Value.index].exits.Add(
                        new LevelDescriptor.ExitToMap(){exitDirection = Direction.East, mapId = m_plan[row.Key+1][column.Key].index});
                }
                if(m_plan[row.Key].ContainsKey(column.Key-1))
                {
                    m_mapDatas[column.Value.index].exits.Add(
                        new LevelDescriptor.ExitToMap(){exitDirection = Direction.South, mapId = m_plan[row.Key][column.Key-1].index});
                }
                if(m_plan[row.Key].ContainsKey(column.Key+1))
                {
                    m_mapDatas[column.Value.index].exits.Add(
                        new LevelDescriptor.ExitToMap(){exitDirection = Direction.North, mapId = m_plan[row.Key][column.Key+1].index});
                }
            }
        }
        // The level keeps its own copy of the room list.
        generatedLevel.maps = new List<LevelDescriptor.MapData>(m_mapDatas);

        return generatedLevel;
    }

    /// <summary>
    /// Level numbers past the end of levelDescriptors reuse the last entry; with three entries,
    /// level 5 uses index 2.
    /// </summary>
    public LevelDescriptor GenerateLevel(int level)
    {
        if(level < levelDescriptors.Count)
        {
            return GenerateLevel(levelDescriptors[level]);
        }
        return GenerateLevel(levelDescriptors[levelDescriptors.Count-1]);
    }
}
