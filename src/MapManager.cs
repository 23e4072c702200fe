/*
 * Shows one map of the current level at a time and moves between maps and levels. Each map's
 * object is instantiated on its first visit and cached by index, so returning to a map reactivates
 * the same object; LoadLevel destroys the cache. Loading a map also applies its music, light,
 * materials and foreground to scene objects held by GameManager, and exits stay closed while
 * enemies remain. Start must run before LoadLevel, since it creates the cache and subscribes
 * TakeExit to every exit.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapManager : MonoBehaviour
{
    private LevelDescriptor m_currentLevel;
    private int m_currentMapIndex = -1;
    private Dictionary<int, GameObject> m_storedMaps;
    [SerializeField]
    private Transform m_mapParent;
    [SerializeField]
    private List<MapExit> m_exits;
    private GameObject m_currentMap;
    private int m_currentLevelIndex;

    // Start is called before the first frame update
    void Start()
    {
        m_currentLevelIndex = 0;
        m_storedMaps = new Dictionary<int, GameObject>();

        foreach (var exit in m_exits)
        {
            exit.onPlayerLeave += TakeExit;
        }
    }

    public void UnloadMap()
    {
        if(m_currentMap)
        {
            m_currentMap.SetActive(false);
        }
    }

    /// <summary>
    /// An exit is shown only if the map's exit data has an entry with the same direction.
    /// </summary>
    private void SetExits(int mapId)
    {
        foreach (var exit in m_exits)
        {
            exit.gameObject.SetActive(
                m_currentLevel.maps[mapId].exits.FindIndex(
                    (exitData) => {
                        return exitData.exitDirection == exit.exitDirection;
                        }
                ) > -1);
        }
    }

    public void LoadMap(int mapId)
    {
        UnloadMap();
        m_currentMapIndex = mapId;

        if(m_storedMaps.ContainsKey(mapId))
        {
            m_currentMap = m_storedMaps[mapId];
            m_storedMaps[mapId].SetActive(true);
        }
        else
        {
            m_currentMap = Instantiate(m_currentLevel.maps[mapId].map.prefab, m_mapParent);
            m_storedMaps.Add(m_currentMapIndex, m_currentMap);
        }
        
        // Music restarts only when the new map uses a different clip, so neighbouring maps that
        // share a clip play on without interruption.
        if(GameManager.instance.audio.clip != m_currentLevel.maps[mapId].map.mapClip)
        {
            GameManager.instance.audio.clip = m_currentLevel.maps[mapId].map.mapClip;
            GameManager.instance.audio.Play();
        }
        GameManager.instance.lighting.color = m_currentLevel.maps[mapId].map.lightColor;
        GameManager.instance.background1.material = m_currentLevel.maps[mapId].map.backgroundMaterial;
        GameManager.instance.background2.material = m_currentLevel.maps[mapId].map.backgroundMaterial;
        GameManager.instance.floor.material = m_currentLevel.maps[mapId].map.groundMaterial;
        GameManager.instance.foreground.sprite = m_currentLevel.maps[mapId].map.foregroundImage;

        foreach (var exit in m_exits)
        {
            exit.renderer.material = m_currentLevel.maps[mapId].map.exitGroundMaterial;
        }

        // Exits open only if no enemies remain; otherwise UnlockExits must be called later to open
        // them.
        if(GameManager.instance.EnemyCount() == 0)
        {
            SetExits(mapId);
        }
        else
        {
            LockExits();
        }
    }

    public void TakeExit(Direction exitDirection)
    {
        LoadMap(m_currentLevel.maps[m_currentMapIndex].exits.Find(
        (exit) => {
            return exit.exitDirection == exitDirection;
        }).mapId);

        Vector3 position = GameManager.instance.player.transform.localPosition;

        // The player is moved to a fixed position along the exit's axis: North and South set local
        // x to -4.5 and 4.5, and East and West set local z to 4.5 and -4.5, keeping the other
        // coordinates.
        switch(exitDirection)
        {
            case Direction.North:
                GameManager.instance.player.transform.localPosition = new Vector3(-4.5f, position.y, position.z);
                break;
            case Direction.South:
                GameManager.instance.player.transform.localPosition = new Vector3(4.5f, position.y, position.z);
                break;
            case Direction.East:
                GameManager.instance.player.transform.localPosition = new Vector3(position.x, position.y, 4.5f);
                break;
            case Direction.West:
                GameManager.instance.player.transform.localPosition = new Vector3(position.x, position.y, -4.5f);
                break;
        }

    }

    public void LoadLevel(LevelDescriptor level)
    {
        foreach(var map in m_storedMaps.Values)
        {
            Destroy(map);
        }
        m_storedMaps.Clear();

        m_currentLevel = level;
        // Map 0 is the starting map, and LevelGenerator places its origin room at index 0.
        LoadMap(0);
    }

    public void LoadNextLevel()
    {
        if(m_currentLevel.nextLevel)
        {
           LoadLevel(m_currentLevel.nextLevel);
        }
        else
        {
            // m_currentLevelIndex starts at 0, so the first generated level uses levelDescriptors
            // entry 1, or the last entry if there is only one.
            ++m_currentLevelIndex;
            LoadLevel(GameManager.instance.levelGenerator.GenerateLevel(m_currentLevelIndex));
        }
    }

    public void LockExits()
    {
        foreach (var exit in m_exits)
        {
            exit.gameObject.SetActive(false);
        }
    }

    public void UnlockExits()
    {
        SetExits(m_currentMapIndex);
    }

    public GameObject GetMap()
    {
        return m_currentMap;
    }

}
