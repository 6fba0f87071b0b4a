/*
 * Grows a random corridor out from a room's doorway, places a room at its far end, and fits a
 * fading filter over the corridor. RoomTemplates takes each corridor off its queue and calls
 * spawnCorridor. That method carves floor cells into this object's tilemap, walls them with
 * setWalls, and asks spawnRoom for a room that doesn't overlap a second Filter collider. A failed
 * try is wiped and retried, up to ten times. If every try fails, or the room limit was already
 * reached, setBarrier seals the doorway instead. Start must run first, since it supplies the
 * tiles, level info and activator that the later calls use.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using Cinemachine;
using Random = UnityEngine.Random;

public class Corridor : MonoBehaviour
{
    /// <summary>
    /// Direction the corridor leaves its room: 0 steps toward lower x, 1 toward higher y, 2 toward
    /// higher x and 3 toward lower y. Two directions are opposite when they differ by 2.
    /// </summary>
    public int startDir; 
    private Vector2 currPos;
    private Tile wall;
    private Tile minimapTile;
    private Tile floor;
    private GameObject grid;
    private RoomTemplates templates;
    private Tilemap tiles;
    private Tilemap minimap;

    private LevelInfo levelInfo;

    /// <summary>
    /// Direction of the last step; spawnRoom uses it to choose the template array and the room's
    /// connecting corridor.
    /// </summary>
    private int finalDir;
    /// <summary>
    /// World position of the last floor cell, where spawnRoom instantiates the end room.
    /// </summary>
    private Vector2 finalPos;

    private Transform filter;
    private Activator activator;

    /// <summary>
    /// Set after a room is placed, so a later spawnCorridor call returns at once.
    /// </summary>
    private bool spawned;

    /// <summary>
    /// Room placed by spawnRoom. changeState reads it on IDLE, so that state is only valid after a
    /// successful spawn.
    /// </summary>
    private GameObject endRoom;

    private MaterialPropertyBlock block;

    private GameObject unknownMinimap;

    // Start is called before the first frame update
    void Start()
    {
        templates = GameObject.FindGameObjectWithTag("Rooms").GetComponent<RoomTemplates>();
        levelInfo = GameObject.FindGameObjectWithTag("LevelInfo").GetComponent<LevelInfo>();
        wall = levelInfo.getWallTile();
        floor = RoomTemplates.Instance.floorTile;
        minimapTile = levelInfo.getMinimapTile();

        filter = transform.Find("Filter");
        activator = filter.GetComponent<Activator>();
        Renderer renderer = filter.GetComponent<Renderer>();
        // Only the fade flag matching startDir is turned on, with a fade distance of three; for
        // example, startDir 2 enables _LeftFade.
        block = new MaterialPropertyBlock();
        block.SetInt("_LeftFade", 0);
        block.SetInt("_RightFade", 0);
        block.SetInt("_UpFade", 0);
        block.SetInt("_DownFade", 0);
        block.SetFloat("_MaxFadeDist", 3f);
        if (startDir == 0)
        {
            block.SetInt("_RightFade", 1);
        }
        else if (startDir == 1)
        {
            block.SetInt("_UpFade", 1);
        }
        else if (startDir == 2)
        {
            block.SetInt("_LeftFade", 1);
        }
        else
        {
            block.SetInt("_DownFade", 1);
        }
        renderer.SetPropertyBlock(block);
        // The filter starts in NEVER before any corridor is grown.
        this.changeState("NEVER");

        unknownMinimap = transform.Find("Unknown").gameObject;

        transform.Find("Minimap").localPosition = new Vector3(0, 0, 100);
    }

    public void changeState(string state)
    {
        // Entering IDLE removes the unknown marker and clears the property block that spawnRoom
        // put on the end room's filter, so that filter falls back to its material values.
        if (state == "IDLE")
        {
            despawnUnknown();
            endRoom.transform.Find("Filter").GetComponent<Renderer>().SetPropertyBlock(null);
        }
        activator.changeState(state);
    }

    /// <summary>
    /// Adds walls around one floor cell. With currDir -1 all four neighbours are checked. For a
    /// vertical step (1 or 3) only the x neighbours are checked, otherwise only the y neighbours,
    /// so the final cell keeps its front and back open. A neighbour is skipped if it already holds
    /// corridor floor here, or if the parent room's tilemap has any tile at the same world
    /// position.
    /// </summary>
    private void setWalls(Vector3Int tilePos, int currDir = -1)
    {
        int[,] arr;
        if (currDir == -1)
        {
            arr = new int[,] { { 1, 0 }, { -1, 0 }, { 0, 1 }, { 0, -1 } };
        }
        else if (currDir == 1 || currDir == 3)
        {
            arr = new int[,] { { 1, 0 }, { -1, 0 } };
        }
        else
        {
            arr = new int[,] { { 0, 1 }, { 0, -1 } };
        }
        
        bool isSpawned = true;

        for (int i = 0; i < arr.GetLength(0); i++)
        {
            isSpawned = true;
            Vector3Int newPos = tilePos;
            newPos.x += arr[i, 0];
            newPos.y += arr[i, 1];
            Tilemap roomTilemap = transform.parent.GetComponent<Tilemap>();
            Tile tile = tiles.GetTile<Tile>(newPos); //Gets the contents of the Grid
            if (tile != null && tile.name == RoomTemplates.Instance.floorTile.name)
            {
                isSpawned = false;
            }
            else if (roomTilemap.GetTile<Tile>(roomTilemap.WorldToCell(tiles.CellToWorld(newPos))) != null)
            {
                isSpawned = false;
            }
            if (isSpawned)
            {
                // Every new wall cell is also marked on the minimap.
                minimap.SetTile(newPos, minimapTile);   
                // The sprite depends on which side of the floor the wall sits, and it merges with
                // a wall already there. A cell to the right of the floor gets wallTileL, or a UL
                // or DL corner if it already holds U or D.
                if (arr[i, 0] == 1)
                {
                    if (tile == null)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileL);
                    }
                    else if (tile.name == RoomTemplates.Instance.wallTileU.name)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileUL);
                    }
                    else if (tile.name == RoomTemplates.Instance.wallTileD.name)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileDL);
                    }
                    else
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileL);
                    }
                }
                else if (arr[i, 0] == -1)
                {
                    if (tile == null)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileR);
                    }
                    else if (tile.name == RoomTemplates.Instance.wallTileU.name)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileUR);
                    }
                    else if (tile.name == RoomTemplates.Instance.wallTileD.name)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileDR);
                    }
                    else
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileR);
                    }
                }
                else if (arr[i, 1] == 1)
                {
                    if (tile == null)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileD);
                    }
                    else if (tile.name == RoomTemplates.Instance.wallTileR.name)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileDR);
                    }
                    else if (tile.name == RoomTemplates.Instance.wallTileL.name)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileDL);
                    }
                    else
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileD);
                    }
                }
                else
                {
                    if (tile == null)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileU);
                    }
                    else if (tile.name == RoomTemplates.Instance.wallTileR.name)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileUR);
                    }
                    else if (tile.name == RoomTemplates.Instance.wallTileL.name)
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileUL);
                    }
                    else
                    {
                        tiles.SetTile(newPos, RoomTemplates.Instance.wallTileU);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false if the room is rejected, after destroying it.
    /// </summary>
    private bool spawnRoom()
    {
        //Picks a random room depending on the direction of the corridor
        int rand;
        GameObject room;
        if (finalDir == 2)
        {
            rand = Random.Range(0, templates.left.Length);
            room = Instantiate(templates.left[rand], finalPos, templates.left[rand].transform.rotation);
        }
        else if (finalDir == 0)
        {
            rand = Random.Range(0, templates.right.Length);
            room = Instantiate(templates.right[rand], finalPos, templates.right[rand].transform.rotation);
        }
        else if (finalDir == 3)
        {
            rand = Random.Range(0, templates.up.Length);
            room = Instantiate(templates.up[rand], finalPos, templates.up[rand].transform.rotation);
        }
        else
        {
            rand = Random.Range(0, templates.down.Length);
            room = Instantiate(templates.down[rand], finalPos, templates.down[rand].transform.rotation);
        }
        room.transform.SetParent(grid.transform);
        room.transform.position = new Vector3(room.transform.position.x, room.transform.position.y, 0);
        // getCorridorOffset gives the negated local position of the room's corridor facing back
        // along finalDir, so that corridor's origin lands on finalPos.
        room.transform.position += room.GetComponent<RoomManager>().getCorridorOffset(finalDir);
        
        bool replace = false;
        Vector2[] areas = room.GetComponent<RoomManager>().getArea();
        // The first collider named Filter in the room's area is accepted. A second one destroys
        // the room and fails this try.
        Collider2D[] colliders = Physics2D.OverlapAreaAll(areas[0], areas[1]);
        foreach (Collider2D collider in colliders)
        {
            if (collider.name == "Filter")
            {
                if (replace)
                {
                    Destroy(room);
                    return false;
                }
                replace = true;
            }
        }

        if (room == null)
        {
            return false;
        }

        endRoom = room;

        // The new room's filter gets zero fade distance and visibility 10 until this corridor goes
        // IDLE.
        MaterialPropertyBlock tempBlock = new MaterialPropertyBlock();
        tempBlock.SetFloat("_MaxFadeDist", 0f);
        tempBlock.SetFloat("_Visibility", 10f);
        endRoom.transform.Find("Filter").GetComponent<Renderer>().SetPropertyBlock(tempBlock);

        return true;
    }
    /// <summary>
    /// Stops when checkArea finds another corridor nearby (that call also destroys this one) or
    /// when a room was already spawned.
    /// </summary>
    public void spawnCorridor()
    {
        if (!checkArea() || spawned)
        {
            return;
        }
        
        grid = GameObject.Find("Grid");
        currPos = transform.position;

        tiles = GetComponent<Tilemap>();
        minimap = transform.Find("Minimap").GetComponent<Tilemap>();

        Vector3Int tilePos = tiles.WorldToCell(new Vector3(currPos.x, currPos.y, 0));
        int currDir = startDir;

        int loopCount;
        bool spawning;

        // At the room limit the loop runs zero times, and the doorway is sealed below.
        if (levelInfo.getMaxRoomsReached())
        {
            spawning = false;
            loopCount = 0;
        }
        else
        {
            loopCount = 10;
            spawning = true;
        }

        // Up to ten tries. Each failed try clears both tilemaps and starts again from currPos.
        for (int j = 0; j < loopCount; j++)
        {
            if (spawning && j != 0)
            {
                break;
            }
            // Bounding box of the floor cells plus one wall cell on each side, starting as the 3
            // by 3 box around the first cell.
            int[] limits = new int[]{-1, 1, -1, 1}; //0=Left limit, 1=Right Limit, 2=Down Limit, 3=Up Limit
            spawning = true;
            tilePos = tiles.WorldToCell(new Vector3(currPos.x, currPos.y, 0));

            // The integer Random.Range excludes its top value, so a corridor takes 4 to 9 steps.
            int corridorLength = Random.Range(4, 10);

            tiles.SetTile(tilePos, floor);
            setWalls(tilePos, -1);

            for (int i = 0; i < corridorLength; i++)
            {
                // Draws of 4 and 5 become startDir, so half the draws keep the start direction. A
                // draw opposite startDir also becomes startDir, and a draw opposite the current
                // direction keeps going straight. As a result the path never reverses or heads
                // against startDir.
                int newDir = Random.Range(0, 6);

                if (newDir > 3)
                {
                    newDir = startDir;
                }
                if (Mathf.Abs(newDir - startDir) == 2)
                {
                    newDir = startDir;
                }
                else if (Mathf.Abs(newDir - currDir) == 2)
                {
                    newDir = currDir;
                }
                // The first two steps always follow startDir and the last three repeat the current
                // direction. With 4 steps the whole corridor is straight; with 9, only steps 2 to
                // 5 can turn.
                if (i <= 1)
                {
                    newDir = startDir;
                }
                if (i >= (corridorLength - 3))
                {
                    newDir = currDir;
                }
                if (newDir == 0)
                {
                    tilePos.x -= 1;
                }
                else if (newDir == 1)
                {
                    tilePos.y += 1;
                }
                else if (newDir == 2)
                {
                    tilePos.x += 1;
                }
                else if (newDir == 3) //Down
                {
                    tilePos.y -= 1;
                }
                currDir = newDir;

                if (!spawning)
                {
                    break;
                }

                tiles.SetTile(tilePos, floor);
                // Removes any minimap wall that an earlier cell's setWalls put on this cell.
                minimap.SetTile(tilePos, null);
                // Only the final cell passes currDir, so the side facing the room stays open.
                if (i == corridorLength - 1)
                {
                    setWalls(tilePos, currDir);
                }
                else
                {
                    setWalls(tilePos, -1); //-1 forces the corridor to spawn all walls
                }

                // Keeps the box one cell beyond the floor; for example, a cell at x 4 pushes the
                // right limit to 5.
                if (tilePos.x + 1 > limits[1])
                {
                    limits[1] = tilePos.x + 1;
                }
                else if (tilePos.x - 1 < limits[0])
                {
                    limits[0] = tilePos.x - 1;
                }
                if (tilePos.y + 1 > limits[3])
                {
                    limits[3] = tilePos.y + 1;
                }
                else if (tilePos.y - 1 < limits[2])
                {
                    limits[2] = tilePos.y - 1;
                }
            }

            if (spawning)
            {
                finalDir = currDir;
                // tilePos is a cell of this object's own tilemap, offset from the corridor's world
                // position.
                finalPos = new Vector2(transform.position.x + tilePos.x, transform.position.y + (tilePos.y));

            }
            
            spawning = spawnRoom();
            if (spawning)
            {
                // The max limits become exclusive, then the start side and the end side each lose
                // one cell of length, with a half-cell shift. For a straight 4-step corridor with
                // startDir and finalDir both 2, limits go from {-1,5,-1,1} to {-1,6,-1,2}. The
                // offset (7,3) trims to (5,3), the two shifts cancel, and the filter is centred at
                // (2.5,0.5) from currPos.
                limits[1]++;
                limits[3]++;
                Vector2 offset = new Vector2(limits[1] - limits[0], limits[3] - limits[2]);
                Vector2 correctionOffset = new Vector2(0f, 0f);
                if (startDir == 0)
                {
                    offset.x -= 1;
                    correctionOffset.x -= 0.5f;
                }
                else if (startDir == 1)
                {
                    offset.y -= 1;
                    correctionOffset.y += 0.5f;
                }
                else if (startDir == 2)
                {
                    offset.x -= 1;
                    correctionOffset.x += 0.5f;
                }
                else
                {
                    offset.y -= 1;
                    correctionOffset.y -= 0.5f;
                }
                if (finalDir == 0)
                {
                    offset.x -= 1;
                    correctionOffset.x += 0.5f;
                }
                else if (finalDir == 1)
                {
                    offset.y -= 1;
                    correctionOffset.y -= 0.5f;
                }
                else if (finalDir == 2)
                {
                    offset.x -= 1;
                    correctionOffset.x -= 0.5f;
                }
                else
                {
                    offset.y -= 1;
                    correctionOffset.y += 0.5f;
                }
                filter.localScale = offset;
                filter.position = (new Vector2(limits[1], limits[3]) + new Vector2(limits[0], limits[2])) / 2 + currPos + correctionOffset;

                break;
            }
            else
            {
                // A failed try wipes the carved floor and walls before the next attempt.
                tiles.ClearAllTiles();
                minimap.ClearAllTiles();
            }
        }
        // With no room placed, the doorway is walled off, the filter goes INACTIVE and spawned
        // stays false.
        if (!spawning)
        {
            this.setBarrier();
            activator.changeState("INACTIVE");
            this.despawnUnknown();
        }
        else
        {
            spawned = true;
        }
    }
    
    /// <summary>
    /// Puts a wall on the cell one step behind the corridor origin, against startDir (startDir 0
    /// walls cell x 1). It marks that cell on the parent room's minimap and destroys the first Door
    /// child of the parent within 3 units.
    /// </summary>
    private void setBarrier()
    {
        Vector3Int tilePos = new Vector3Int(0, 0, 0);
        if (startDir == 0)
        {
            tilePos.x += 1;
        }
        else if (startDir == 1)
        {
            tilePos.y -= 1;
        }
        else if (startDir == 2)
        {
            tilePos.x += -1;
        }
        else
        {
            tilePos.y += 1;
        }
        tiles.SetTile(tilePos, wall);
        Tilemap roomMinitilemap = transform.parent.Find("Minimap").GetComponent<Tilemap>();
        roomMinitilemap.SetTile(roomMinitilemap.WorldToCell(tiles.CellToWorld(tilePos)), minimapTile);

        foreach (Transform child in transform.parent)
        {
            if (child.gameObject.tag == "Door")
            {
                if ((child.transform.position - transform.position).magnitude < 3)
                {
                    Destroy(child.gameObject);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Destroys this corridor and returns false when any collider tagged Corridor lies within 5
    /// units.
    /// </summary>
    private bool checkArea()
    {
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, 5f);
        foreach (var col in colliders)
        {
            if (col != null && col.gameObject.tag == "Corridor")
            {
                Destroy(this.gameObject);
                return false;
            }
        }
        return true;
    }

    public void spawnUnknown() 
    {
        // After despawnUnknown, the destroyed marker compares equal to null, so it is never shown
        // again.
        if (unknownMinimap == null)
        {
            return;
        }
        unknownMinimap.SetActive(true);
        // The marker's offset depends on startDir, and it stays at z 100 like the minimap layer.
        if (startDir == 0)
        {
            unknownMinimap.transform.localPosition = new Vector3(-1.5f, 0.5f, 100f);
        }
        else if (startDir == 1)
        {
            unknownMinimap.transform.localPosition = new Vector3(0.5f, 2.5f, 100f);
        }
        else if (startDir == 2)
        {
            unknownMinimap.transform.localPosition = new Vector3(2f, 0.5f, 100f);
        }
        else
        {
            unknownMinimap.transform.localPosition = new Vector3(0.5f, -2.5f, 100f);
        }
    }

    public void despawnUnknown() 
    {
        Destroy(unknownMinimap);
    }

    /// <summary>
    /// RoomManager.getCorridorOffset compares this value with a direction to find the opposite
    /// corridor.
    /// </summary>
    public int getDirection() { return startDir; }
}
