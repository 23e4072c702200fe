/*
 * Asset describing a level as a list of maps, each with exits that pair a direction with the
 * target map's index in maps, plus an optional following level.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Level", menuName = "Data/LevelData")]
public class LevelDescriptor : ScriptableObject
{
    [System.Serializable]
    public class MapData
    {
        public MapDescriptor map;
        public List<ExitToMap> exits;
    }
    [System.Serializable]
    public struct ExitToMap
    {
        public Direction exitDirection;
        public int mapId;
    }
    public List<MapData> maps;
    public LevelDescriptor nextLevel; 
}
