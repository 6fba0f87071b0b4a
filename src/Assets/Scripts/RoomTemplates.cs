/*
 * Holds the room prefabs and wall tiles and runs dungeon generation. Start places a random
 * starting room as the entry and launches a coroutine that takes corridors from a queue one at a
 * time. A corridor may spawn a room, whose Start adds that room and its corridors back here, so
 * the queue keeps growing until corridors stop finding space or the room limit is hit. Exits are
 * placed once the queue is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class RoomTemplates : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so that Corridor and Door scripts can read the tiles through it from their
    /// Start.
    /// </summary>
    public static RoomTemplates Instance;

    public GameObject[] left;
    public GameObject[] right;
    public GameObject[] up;
    public GameObject[] down;
    public GameObject[] boss;
    public GameObject[] starting;
    public GameObject grid;

    public List<GameObject> rooms;
    public List<GameObject> corridors;
    private LevelInfo levelInfo;

    private int rand;
    [field: SerializeField]
    public Tile wallTileL { get; private set; }
    [field: SerializeField]
    public Tile wallTileR { get; private set; }
    [field: SerializeField]
    public Tile wallTileU { get; private set; }
    [field: SerializeField]
    public Tile wallTileD { get; private set; }
    [field: SerializeField]
    public Tile wallTileUR { get; private set; }
    [field: SerializeField]
    public Tile wallTileUL { get; private set; }
    [field: SerializeField]
    public Tile wallTileDL { get; private set; }
    [field: SerializeField]
    public Tile wallTileDR { get; private set; }
    [field: SerializeField]
    public Tile floorTile { get; private set; }
    [field: SerializeField]
    public Tile minimapTile { get; private set; }


    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        rooms = new List<GameObject>();
        levelInfo = LevelInfo.Instance;
        rand = Random.Range(0, starting.Length);
        GameObject entry = Instantiate(starting[rand], transform.position, Quaternion.identity);
        entry.transform.SetParent(grid.transform);
        entry.GetComponent<RoomManager>().setEntry();

        StartCoroutine(spawnDungeon(0.1f));
    }

    public void addRoom(GameObject room)
    {
        rooms.Add(room);
        // The max-rooms flag is recomputed on every registration.
        if (rooms.Count >= levelInfo.getMaxRooms())
        {
            levelInfo.setMaxRoomsReached(true);
        }
        else
        {
            levelInfo.setMaxRoomsReached(false);
        }
    }

    public void addCorridor(GameObject corridor)
    {
        corridors.Add(corridor);
    }

    private void spawnExit()
    {
        // About one exit for every four rooms, and at least one; 10 rooms give (10+2)/4 = 3. Index
        // 0 is never chosen, and a room picked twice ignores the second spawnExit call.
        int requiredIcons = Mathf.Max(1, (rooms.Count + 2) / 4);

        for (int i = 0; i < requiredIcons; i++)
        {
            rand = Random.Range(1, rooms.Count);
            rooms[rand].GetComponent<RoomManager>().spawnExit();
        }
    }

    private IEnumerator spawnDungeon(float delay)
    {
        // The wait between corridors gives rooms spawned by the last corridor time to run Start
        // and queue their own corridors before the loop checks again.
        yield return new WaitForSecondsRealtime(delay);
        while (corridors.Count != 0)
        {
            //Get first from queue and spawns corridor and room
            GameObject corridor = corridors[0];
            corridors.RemoveAt(0);
            corridor.GetComponent<Corridor>().spawnCorridor();
            yield return new WaitForSecondsRealtime(delay);
        }
        spawnExit();
    }
}
