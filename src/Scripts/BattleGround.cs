/*
 * Fills a room with randomly placed barrels, explosive barrels and enemies, tracks when the room
 * is cleared, and places the level exit. The first call to changeState with "ACTIVE" runs the
 * three spawners once, in this order. Each spawner picks whole-number cells inside the room's
 * bounds, keeps only floor tiles, and rejects spots too close to earlier placements, so later
 * spawners avoid what earlier ones placed. Update then watches the enemy list, which other code
 * shrinks through removeEnemy, and sends the room manager to "IDLE" once it is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class BattleGround : MonoBehaviour
{
    /// <summary>
    /// Taken from the parent in Awake; every state change and the entry check go through it.
    /// </summary>
    RoomManager roomManager;
    LevelInfo levelInfo;
    Rigidbody2D player;

    [SerializeField]
    public GameObject explBarrelPrefab;
    /// <summary>
    /// Barrel objects and their spawn positions; the position list is what enemies and explosive
    /// barrels check for spacing.
    /// </summary>
    List<GameObject> barrels;
    List<Vector2> barrelPos;
    /// <summary>
    /// Set on the first "ACTIVE" state so contents spawn only once per room.
    /// </summary>
    bool generated;
    int numBarrels;
    List<GameObject> explBarrels;
    List<Vector2> explBarrelPos;
    int numExplBarrels;
    /// <summary>
    /// Total enemy difficulty budget for the room, set in Start.
    /// </summary>
    float maxDifficulty;
    List<GameObject> enemies;
    List<Vector2> enemyPos;
    bool cleared;
    bool started;
    Tile floorTile;
    Tile wallTile;
    /// <summary>
    /// Spawn bounds, kept two units inside each edge of the room's scale. Example: scale x 20 at
    /// local x 0 gives xMin -8 and xMax 8.
    /// </summary>
    float xMin, xMax, yMin, yMax;

    private void Awake()
    {
        // Reset here, before Start, because changeState may arrive from the room manager before
        // the first frame.
        cleared = false;
        started = false;
        generated = false;
        roomManager = transform.parent.GetComponent<RoomManager>();
    }

    void Start()
    {
        xMin = -transform.localScale.x / 2 + transform.localPosition.x + 2;
        xMax = transform.localScale.x / 2 + transform.localPosition.x - 2;
        yMin = -transform.localScale.y / 2 + transform.localPosition.y + 2;
        yMax = transform.localScale.y / 2 + transform.localPosition.y - 2;
        levelInfo = GameObject.FindGameObjectWithTag("LevelInfo").GetComponent<LevelInfo>();
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Rigidbody2D>();
        floorTile = levelInfo.getFloorTile();
        wallTile = levelInfo.getWallTile();
        // Count grows with room size. Example: a 20 by 20 room with factor 0.5 gives
        // Random.Range(0, 16), so 0 to 15 barrels, as the int upper bound is exclusive.
        numBarrels = UnityEngine.Random.Range(0, (int)((transform.localScale.x + transform.localScale.y - 8) * levelInfo.getBarrelSpawnFactor()));
        barrelPos = new List<Vector2>();
        barrels = new List<GameObject>();
        numExplBarrels = UnityEngine.Random.Range(0, (int)((transform.localScale.x + transform.localScale.y - 8) * levelInfo.explBarrelSpawnFactor));
        explBarrelPos = new List<Vector2>();
        explBarrels = new List<GameObject>();
        // Budget scales with the square of size. Example: a 20 by 20 room gives (40/40)^2 = 1, so
        // factor 1 yields 100.
        maxDifficulty = Mathf.Pow((transform.localScale.x + transform.localScale.y) / 40, 2) * levelInfo.getEnemySpawnFactor() * 100;
        enemies = new List<GameObject>();
        enemyPos = new List<Vector2>();
    }


    void Update()
    {
        // Only after the room has started, so a room whose enemies are not yet spawned is not
        // counted as cleared; cleared stops this firing twice.
        if (!cleared && started && enemies.Count == 0)
        {
            cleared = true;
            // Called by name after one second, so renaming clear breaks this call.
            Invoke("clear", 1);
        }
    }

    void clear()
    {
        roomManager.changeState("IDLE");
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only the first entry of a room still in "NEVER" that is not the entry room starts
        // combat.
        if (collision.gameObject.tag == "Player" && roomManager.getState() == "NEVER" && !started && !roomManager.getIsEntry())
        {
            roomManager.changeState("ACTIVE");   
        }
    }

    public void changeState(string newState)
    {
        if (newState == "ACTIVE" && !started)
        {
            started = true;
        }
        // Spawn order matters: barrels first, then explosive barrels, then enemies, as each later
        // spawner spaces itself from the earlier ones' positions.
        if (newState == "ACTIVE" && !generated)
        {
            generated = true;
            spawnBarrels();
            spawnExplBarrels();
            spawnEnemies();
        }

        if (newState == "INACTIVE")
        {
            foreach (GameObject g in barrels)
            {
                // Destroyed objects compare equal to null in Unity and are skipped; only objects
                // whose name starts with "Bar" have a light to switch.
                if (g == null || g.name.Substring(0, 3) != "Bar")
                {
                    continue;
                }
                g.GetComponentInChildren(typeof(UnityEngine.Experimental.Rendering.Universal.Light2D)).gameObject.SetActive(false);
            }
        } else if (newState == "IDLE")
        {
            foreach (GameObject g in barrels)
            {
                if (g == null || g.name.Substring(0, 3) != "Bar")
                {
                    continue;
                }
                // The true argument is needed because the light was switched off on "INACTIVE",
                // and inactive children are otherwise not found.
                g.GetComponentInChildren(typeof(UnityEngine.Experimental.Rendering.Universal.Light2D), true).gameObject.SetActive(true);
            }
        }
    }

    public bool getStarted()
    {
        return started;
    }

    void spawnEnemies()
    {
        GameObject[] prefabs = levelInfo.getEnemyPrefabs();
        float currDifficulty = 0;
        int iters = 0;
        int maxIters = 100;
        // Keeps drawing random prefabs until the budget is reached, with at most 100 draws so a
        // budget no prefab fits cannot loop forever.
        while (currDifficulty < maxDifficulty && iters < maxIters)
        {
            iters++;
            GameObject enemyChoice = prefabs[UnityEngine.Random.Range(0, (prefabs.Length))];
            float difficulty = enemyChoice.GetComponent<Enemy>().Difficulty;
            // A prefab that would overshoot the budget is skipped and another drawn; this draw
            // still counts toward the 100.
            if (difficulty + currDifficulty > maxDifficulty)
            {
                continue;
            }
            else
            {
                // Charged before a spot is found; if placement fails the enemy is skipped but its
                // difficulty stays counted.
                currDifficulty += difficulty;
                bool posGood = false;
                int maxIters2 = 100;
                int iters2 = 0;
                Vector2 pos = new Vector2(0, 0);
                while (!posGood && iters2 < maxIters2)
                {
                    iters2++;
                    posGood = true;
                    // Enemies use a further 3 units in on x and 4 on y; the cast truncates to a
                    // whole cell, and the 0.5 offset below centres it.
                    float x = (int)UnityEngine.Random.Range(xMin + 3, xMax - 3) + transform.position.x;
                    float y = (int)UnityEngine.Random.Range(yMin + 4, yMax - 4) + transform.position.y;
                    pos = new Vector2(x, y);
                    pos = pos + new Vector2(0.5f, 0.5f);

                    Tilemap tm = transform.parent.GetComponent<Tilemap>();
                    Tile t = tm.GetTile<Tile>(tm.WorldToCell(pos));
                    if (t == null)
                    {
                        posGood = false;
                        continue;
                    }
                    if (pos == player.position)
                    {
                        posGood = false;
                    }
                    string name = t.name;
                    // Accepts the level's floor tile or any tile whose name starts with "floor".
                    if (name != floorTile.name && name.Substring(0, 5) != "floor")
                    {
                        posGood = false;
                    }
                    foreach (Vector2 p in enemyPos)
                    {
                        if ((pos - p).magnitude < 1)
                        {
                            posGood = false;
                            break;
                        }
                    }
                    foreach (Vector2 p in barrelPos)
                    {
                        if ((pos - p).magnitude < 1)
                        {
                            posGood = false;
                            break;
                        }
                    }
                    foreach (Vector2 p in explBarrelPos)
                    {
                        if ((pos - p).magnitude < 1)
                        {
                            posGood = false;
                            break;
                        }
                    }
                }
                // After 100 failed tries this enemy is dropped.
                if (!posGood)
                {
                    continue;
                }
                enemyPos.Add(pos);
                GameObject go = Instantiate(enemyChoice, pos, Quaternion.identity);
                enemies.Add(go);
                go.transform.SetParent(transform);
            }
        }
    }

    void spawnBarrels()
    {
        for (int i = 0; i < numBarrels; i++)
        {
            bool posGood = false;
            int maxIters2 = 100;
            int iters2 = 0;
            Vector2 pos = new Vector2(0, 0);
            while (!posGood && iters2 < maxIters2)
            {
                iters2++;
                posGood = true;
                // Barrels use the full spawn bounds; the tile and player checks use the uncentred
                // point, and the 0.5 offset is added before the spacing check.
                float x = (int)UnityEngine.Random.Range(xMin, xMax) + transform.position.x;
                float y = (int)UnityEngine.Random.Range(yMin, yMax) + transform.position.y;
                pos = new Vector2(x, y);

                Tilemap tm = transform.parent.GetComponent<Tilemap>();
                Tile t = tm.GetTile<Tile>(tm.WorldToCell(pos));
                if (t == null)
                {
                    posGood = false;
                    continue;
                }
                if (pos == player.position)
                {
                    posGood = false;
                }
                pos = pos + new Vector2(0.5f, 0.5f);
                string name = t.name;
                if (name != floorTile.name && name.Substring(0, 5) != "floor")
                {
                    posGood = false;
                }
                // Barrels are spaced only from one another; the other spawners have not run yet.
                foreach (Vector2 p in barrelPos)
                {
                    if ((pos - p).magnitude < 1)
                    {
                        posGood = false;
                        break;
                    }
                }
            }
            if (!posGood)
            {
                continue;
            }
            barrelPos.Add(pos);
            // Picks one of the level's barrel prefabs at random for each barrel.
            int choice = UnityEngine.Random.Range(0, LevelInfo.Instance.barrelPrefabs.Length);
            GameObject go = Instantiate(LevelInfo.Instance.barrelPrefabs[choice], pos, Quaternion.identity);
            barrels.Add(go);
            go.transform.SetParent(transform);
        }
    }

    void spawnExplBarrels()
    {
        for (int i = 0; i < numExplBarrels; i++)
        {
            bool posGood = false;
            int maxIters2 = 100;
            int iters2 = 0;
            Vector2 pos = new Vector2(0, 0);
            while (!posGood && iters2 < maxIters2)
            {
                iters2++;
                posGood = true;
                float x = (int)UnityEngine.Random.Range(xMin, xMax) + transform.position.x;
                float y = (int)UnityEngine.Random.Range(yMin, yMax) + transform.position.y;
                pos = new Vector2(x, y);

                Tilemap tm = transform.parent.GetComponent<Tilemap>();
                Tile t = tm.GetTile<Tile>(tm.WorldToCell(pos));
                if (t == null)
                {
                    posGood = false;
                    continue;
                }
                if (pos == player.position)
                {
                    posGood = false;
                }
                string name = t.name;
                if (name != floorTile.name && name.Substring(0, 5) != "floor")
                {
                    posGood = false;
                }
                pos = pos + new Vector2(0.5f, 0.5f);
                // Spaced from both normal barrels and earlier explosive barrels, at least one unit
                // apart.
                foreach (Vector2 p in barrelPos)
                {
                    if ((pos - p).magnitude < 1)
                    {
                        posGood = false;
                        break;
                    }
                }
                foreach (Vector2 p in explBarrelPos)
                {
                    if ((pos - p).magnitude < 1)
                    {
                        posGood = false;
                        break;
                    }
                }
            }
            if (!posGood)
            {
                continue;
            }
            explBarrelPos.Add(pos);
            GameObject go = Instantiate(explBarrelPrefab, pos, Quaternion.identity);
            explBarrels.Add(go);
            go.transform.SetParent(transform);
        }
    }

    public void removeBarrel(GameObject barrel)
    {
        barrels.Remove(barrel);
    }

    public void removeExplBarrel(GameObject explBarrel)
    {
        explBarrels.Remove(explBarrel);
    }
    public void removeEnemy(GameObject enemy)
    {
        // Shrinking this list to empty is what lets Update mark the room cleared.
        enemies.Remove(enemy);
    }

    public Vector2 spawnExit(Tile exitTile, Tile exitMinimapTile)
    {
        bool posGood = false;
        Vector2 pos = new Vector2(0, 0);
        Tilemap tm = transform.parent.GetComponent<Tilemap>();
        Tilemap minimap = transform.parent.Find("Minimap").GetComponent<Tilemap>();
        int iters2 = 0;
        // Up to 1000 tries; only tile type is checked, not spacing from other objects.
        while (!posGood && iters2 < 1000)
        {
            iters2++;
            posGood = true;
            float x = (int)UnityEngine.Random.Range(xMin, xMax) + transform.position.x;
            float y = (int)UnityEngine.Random.Range(yMin, yMax) + transform.position.y;
            pos = new Vector2(x, y);
            
            Tile t = tm.GetTile<Tile>(tm.WorldToCell(pos));
            if (t == null)
            {
                posGood = false;
                continue;
            }
            string name = t.name;
            if (name != floorTile.name && name.Substring(0, 5) != "floor")
            {
                posGood = false;
            }
        }
        // On failure the exit is still placed at the last tried point.
        if (!posGood)
        {
            Debug.Log("exit tile failed to be created.");
        }
        // Sets both the room tilemap and the minimap so the exit appears on each; the returned
        // point is the uncentred cell corner.
        tm.SetTile(tm.WorldToCell(pos), exitTile);
        minimap.SetTile(minimap.WorldToCell(pos), exitMinimapTile);
        return pos;
    }

    public void dropAggro()
    {
        foreach (GameObject enemy in enemies)
        {
            enemy.GetComponent<Enemy>().dropAggro();
        }
    }
}
