/*
 * Drives one room through the states NEVER, ACTIVE, IDLE and INACTIVE, switching its filter,
 * doors, lights and battle ground together. A room starts in NEVER and becomes ACTIVE on first
 * entry, unless it is the entry room. It returns to IDLE when its fight is reported cleared, and
 * then moves between IDLE and INACTIVE. On Start it registers itself and its corridors with
 * RoomTemplates, feeding the corridor queue that grows the dungeon. It also gives Corridor the
 * offset and area used to place and test new rooms, and it watches the player for reaching the
 * exit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class RoomManager : MonoBehaviour
{
    private Transform filter;
    private Transform field;

    [SerializeField]
    private Tile exitTile;
    private Tile exitMinimapTile;

    private List<GameObject> doors;
    private List<GameObject> lights;
    /// <summary>
    /// Starts as NEVER; setEntry may replace it with IDLE before Start runs.
    /// </summary>
    private string state;

    private Activator activator;

    private BattleGround battleGround;
    private Transform player;
    private Vector2 playerPos;
    private Vector2 exitPos;
    private bool hasExit;
    private bool isEntry;
    private bool exiting;

    private LevelInfo levelInfo;
    private RoomTemplates template;

    private GameObject shadows;

    void Awake()
    {
        isEntry = false;
        exiting = false;
        state = "NEVER";
        filter = transform.Find("Filter");
        field = transform.Find("BattleGround");

        activator = filter.GetComponent<Activator>();
        if (field != null)
        {
            battleGround = field.GetComponent<BattleGround>();
        }

        doors = new List<GameObject>();
        lights = new List<GameObject>();

        foreach (Transform child in transform)
        {
            if (child.tag == "Door")
            {
                doors.Add(child.gameObject);
            }
            else if (child.tag == "Light")
            {
                lights.Add(child.gameObject);
            }
        }

        // Lights stay off until the room becomes ACTIVE or IDLE.
        foreach (GameObject light in lights)
        {
            light.SetActive(false);
        }
    }

    /// <summary>
    /// Re-applies the current state. NEVER sets the filter and doors to NEVER without a door sound,
    /// while an entry room already set to IDLE only updates its filter.
    /// </summary>
    void Start()
    {
        //Calling the change State function
        this.changeState(state);

        player = GameObject.FindGameObjectWithTag("Player").transform;

        template = GameObject.FindGameObjectWithTag("Rooms").GetComponent<RoomTemplates>();
        // Each registration can change the level's max-rooms flag, which later corridors check.
        template.addRoom(this.gameObject);

        levelInfo = GameObject.FindGameObjectWithTag("LevelInfo").GetComponent<LevelInfo>();

        transform.Find("Minimap").localPosition = new Vector3(0, 0, 100);

        hasExit = false;

        // Queues this room's corridors for RoomTemplates to grow.
        addCorridors();
    }


    void Update()
    {
        playerPos = player.position;

        if (hasExit)
        {
            // Compares the player with the exit cell's centre, exitPos plus half a cell. Within
            // one unit nextFloor is called, and exiting keeps that to a single call.
            if ((playerPos - exitPos + new Vector2(-0.5f, -0.5f)).magnitude < 1f && !exiting)
            {
                exiting = true;

                levelInfo.nextFloor();
            }
        }
    }

    public void changeState(string newState)
    {
        //Same state only refreshes the filter and, if never entered, the doors
        if (state == newState)
        {
            activator.changeState(newState);
            if (state == "NEVER")
            {
                foreach (GameObject door in doors)
                {
                    if (door != null)
                    {
                        door.GetComponent<Door>().changeState(newState);
                    }
                }
            }
        }

        //Current State = Inactive
        else if (state == "INACTIVE")
        {
            // From INACTIVE, only IDLE is accepted.
            if (newState == "IDLE")
            {
                activator.changeState(newState);
                state = newState;
                foreach (GameObject light in lights)
                {
                    light.SetActive(true);
                }
                battleGround.changeState(newState);

                GameObject.Find("MinimapCamera").GetComponent<Minimap>().changeLocation();
            }
        }

        //Current State = Idle
        else if (state == "IDLE")  
        {
            // Any request from IDLE is taken, but only INACTIVE turns the lights off and informs
            // the battle ground.
            activator.changeState(newState);
            state = newState;
            if (newState == "INACTIVE") //if INACTIVE lights off
            {
                foreach (GameObject light in lights)
                {
                    light.SetActive(false);
                }
                battleGround.changeState(newState);
            }
        }

        //Current State = Active
        else if (state == "ACTIVE")
        {
            // Leaving a fight stops the player fighting, opens the doors with a sound and makes
            // each corridor show its unknown marker.
            if (newState == "IDLE")
            {
                player.GetComponent<PlayerController>().setIsFighting(false);
                activator.changeState(newState);
                foreach (GameObject door in doors)
                {
                    if (door != null)
                    {
                        door.GetComponent<Door>().changeState(newState);
                    }
                }
                foreach (Transform child in transform)
                {
                    if (child.tag == "Corridor")
                    {
                        child.GetComponent<Corridor>().spawnUnknown();
                    }
                }

                state = newState;
            }
        }

        //Current State = Never
        else if ((state == "NEVER"))
        {
            // First entry starts the fight: the doors close, the lights come on and the
            // pathfinding grid is built from this room's minimap tilemap.
            if (newState == "ACTIVE" && !isEntry) //If entry ignores active and cleared
            {
                player.GetComponent<PlayerController>().setIsFighting(true);

                activator.changeState(newState);
                state = newState;

                battleGround.changeState(newState);
                foreach (GameObject door in doors)
                {
                    if (door != null)
                    {
                        door.GetComponent<Door>().changeState(newState);
                    }
                }
                
                foreach (GameObject light in lights)
                {
                    light.SetActive(true);
                }

                Pathfinding.Instance.generateArray(transform.Find("Minimap").GetComponent<Tilemap>());

                GameObject.Find("MinimapCamera").GetComponent<Minimap>().changeLocation();
            }
         }
    }

    private void addCorridors()
    {
        foreach (Transform child in transform)
        {
            if (child.tag == "Corridor")
            {
                template.addCorridor(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Finds the child corridor whose direction differs from the given one by 2 and returns its
    /// negated local position. Moving the room by that amount puts the corridor where the room was
    /// instantiated. Returns zero when no such corridor exists.
    /// </summary>
    public Vector3 getCorridorOffset(int direction)
    {
        foreach (Transform child in transform)
        {
            if (child.tag == "Corridor" && (Mathf.Abs(child.GetComponent<Corridor>().getDirection()-direction) == 2))
            {
                
                return -child.localPosition;
            }
        }
        return new Vector3(0, 0, 0);
    }

    public Vector2[] getArea()
    {
        return activator.getArea();
    }

    /// <summary>
    /// Only the first call places an exit; later calls return at once.
    /// </summary>
    public void spawnExit()
    {
        if (hasExit)
        {
            return;
        }

        exitMinimapTile = levelInfo.getExitMinimapTile();
        exitPos = battleGround.spawnExit(exitTile, exitMinimapTile);

        Debug.Log(exitPos);

        hasExit = true;
    }

    /// <summary>
    /// Puts the entry room straight into IDLE with its lights on, so it never goes through NEVER to
    /// ACTIVE.
    /// </summary>
    public void setEntry()
    {
        isEntry = true;
        state = "IDLE";
        foreach (GameObject light in lights)
        {
            light.SetActive(true);
        }
    }

    public bool getIsEntry() {
        return isEntry;
    }

    public string getState() { return state; }

}
