/*
 * Scene-wide hub reached through the static instance. It holds references to the player, map and
 * UI pieces and tracks live enemies. The first enemy added locks the map exits, and removing the
 * last one unlocks them. Start loads the configured starting level or, when none is set, a
 * generated level 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public Player player;
    public MapManager mapManager;
    public LevelDescriptor startingLevel;
    public InteractionPopUp interactionPopUp;
    public LifebarsManager lifebarsManager;
    public LevelGenerator levelGenerator;
    public AudioSource audio;
    public Light lighting;
    public Renderer background1;
    public Renderer background2;
    public Renderer floor;
    public Image foreground;
    public DeathScreen deathScreen;
    private List<Enemy> enemies;




    public static GameManager instance { get; private set; }

    private void Awake()
    {
        // A duplicate destroys only this component, but it still allocates its own enemy list
        // below.
        if (instance)
        {
            Destroy(this);
        }
        else
        {
            instance = this;
        }
        enemies = new List<Enemy>();
    }

    // Start is called before the first frame update
    void Start()
    {
        if (startingLevel)
        {
            mapManager.LoadLevel(startingLevel);
        }
        else
        {
            mapManager.LoadLevel(levelGenerator.GenerateLevel(0));
        }        
    }

    public void AddEnemy(Enemy enemy)
    {
        if (!enemies.Contains(enemy))
        {
            enemies.Add(enemy);
            mapManager.LockExits();
            Debug.Log("Enemy added");
        }
    }

    public void RemoveEnemy(Enemy enemy)
    {
        enemies.Remove(enemy);
        // Unlocks whenever the list is empty after a removal, even if the enemy was not in it.
        if (enemies.Count == 0)
        {
            mapManager.UnlockExits();
        }
        Debug.Log("Enemy Removed");
        
    }

    public int EnemyCount()
    {
        if (enemies != null)
        {
            return enemies.Count;
        }
        else
        {
            return 0;
        }
    }
}
