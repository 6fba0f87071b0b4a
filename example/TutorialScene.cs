/*
 * Builds the tutorial scene in code. Each room and corridor comes from area, which makes a walled
 * tilemap with its filter and records its doors in a shared list. Enemies, crates and the
 * exploding barrel are made from prefabs inside their rooms, and every enemy starts inactive. The
 * TutorialManager, made last, is handed lists of enemies, crates, doors, rooms and unknown
 * markers. Moving an area call changes which door each index of doors picks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The "Tutorial" builder, laid out for TutorialManager's phase checks: the start room around x = 0,
// the first corridor from x = 5.67 with room 1's west door in it, room 1 from x = 10 to 28, room 2
// from x = 29 to 43 with its crates near x = 35 and the exploding barrel up top, the long corridor
// with a wall to blink through, room 3 from x = 72 to 83, and west of the start room the office with
// the exit.
public static class TutorialScene
{
    /// <summary>
    /// area fills this list in call order and build reads it by index, so it is static and is
    /// cleared at the start of each build.
    /// </summary>
    private static readonly List<GameObject> doors = new List<GameObject>();

    // a room or corridor of the Grid: its tiles, "Filter", "Minimap"; a door at each opening given one
    private static GameObject area(Transform grid, string name, int x0, int y0, int x1, int y1, int dir, Vector3Int[] open, params Vector3Int[] doorCells)
    {
        GameObject area = Art.make(name, grid);
        // Any name starting with "Cor" is tagged Corridor; the rooms and the office get Map.
        area.tag = name.StartsWith("Cor") ? "Corridor" : "Map";
        DungeonScene.walled(area, x0, y0, x1, y1, open);
        // The filter covers the whole area. For Room 1, x 10..27 gives centre (10 + 27 + 1) / 2 =
        // 19 and width 18, and y -6..5 gives centre 0 and height 12.
        GameObject filter = DungeonScene.filter(area.transform, (x0 + x1 + 1) / 2f, (y0 + y1 + 1) / 2f, x1 - x0 + 1, y1 - y0 + 1, typeof(TutorialFilter));
        filter.GetComponent<TutorialFilter>().dir = dir;
        foreach (Vector3Int cell in doorCells)
        {
            // Doors sit at cell centres, and a door cell may lie outside its area: Room 1's door
            // at (8, 0) is inside Corridor 1.
            GameObject door = Art.at(Art.make("Door", area.transform, typeof(Door), typeof(SpriteRenderer), typeof(BoxCollider2D)), cell.x + 0.5f, cell.y + 0.5f);
            door.tag = "Door";
            doors.Add(door);
        }
        return area;
    }

    private static Vector3Int cell(int x, int y)
    {
        return new Vector3Int(x, y, 0);
    }

    private static GameObject enemy(GameObject prefab, Transform room, int roomNum, float x, float y)
    {
        GameObject enemy = Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity, room);
        enemy.GetComponent<TutorialEnemy>().roomNum = roomNum;
        if (roomNum == 2)
        {
            // Room 2's enemies cannot move at all.
            enemy.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        }
        // Every enemy starts inactive.
        enemy.SetActive(false);
        return enemy;
    }

    private static GameObject still(GameObject prefab, Transform room, float x, float y)
    {
        GameObject go = Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.identity, room);
        go.GetComponent<Object>().setInvincibility(true);
        return go;
    }

    public static void build()
    {
        doors.Clear();
        GameObject hero = DungeonScene.common(typeof(TutorialController), typeof(TutorialAbilities), typeof(TutorialShooting), out GameObject grid);
        GameObject canvas = GameObject.Find("Canvas");
        // The force bar is found here, before it is hidden below, because GameObject.Find does not
        // return inactive objects.
        GameObject forceBar = GameObject.Find("ForceBar");
        GameObject.Find("WeaponUI").SetActive(false);
        foreach (Transform icon in GameObject.Find("Ability Icons").transform)
        {
            icon.gameObject.SetActive(false);
        }
        DungeonScene.textManager(canvas.transform);

        Transform g = grid.transform;
        GameObject start = area(g, "Start Room", -5, -4, 4, 3, -1, new[] { cell(4, 0), cell(-5, 0) }, cell(-5, 0));
        area(g, "Corridor 1", 5, -1, 9, 1, 2, new[] { cell(5, 0), cell(9, 0) });
        GameObject room1 = area(g, "Room 1", 10, -6, 27, 5, -1, new[] { cell(10, 0), cell(27, 0) }, cell(8, 0), cell(27, 0));
        area(g, "Corridor 2", 28, -1, 28, 1, 2, new[] { cell(28, 0) });
        GameObject room2 = area(g, "Room 2", 29, -5, 42, 5, -1, new[] { cell(29, 0), cell(42, 0) }, cell(29, 0));
        GameObject corridor3 = area(g, "Corridor 3", 43, -1, 71, 1, 2, new[] { cell(43, 0), cell(71, 0) });
        // This wall tile closes Corridor 3 at x = 60, between its two open ends.
        corridor3.GetComponent<UnityEngine.Tilemaps.Tilemap>().SetTile(cell(60, 0), DungeonScene.wallTile);
        GameObject room3 = area(g, "Room 3", 72, -5, 83, 5, -1, new[] { cell(72, 0) }, cell(72, 0));
        area(g, "Corridor 4", -9, -1, -6, 1, 0, new[] { cell(-9, 0), cell(-6, 0) });
        GameObject office = area(g, "Office", -19, -4, -10, 3, -1, new[] { cell(-10, 0) });
        office.GetComponent<UnityEngine.Tilemaps.Tilemap>().SetTile(cell(-16, 0), DungeonScene.exitTile);
        List<GameObject> unknowns = new List<GameObject>();
        foreach (float x in new[] { 7.5f, 28.5f, 45, -7.5f })
        {
            // There is one marker per corridor: x 7.5, 28.5, 45 and -7.5 fall in Corridors 1, 2, 3
            // and 4, and all are parented to the Start Room.
            unknowns.Add(Art.at(Art.make("Unknown", g.Find("Start Room"), typeof(SpriteRenderer)), x, 0.5f));
            unknowns[unknowns.Count - 1].SetActive(false);
        }

        GameObject[] enemyPrefabs = { DungeonScene.enemyPrefab("TutorialEnemy", typeof(TutorialEnemy), 3) };
        TutorialManager manager = Art.make("TutorialManager", null, typeof(TutorialManager)).GetComponent<TutorialManager>();
        manager.tag = "LevelInfo";
        DungeonScene.values(manager);
        manager.enemies = new List<GameObject>
        {
            enemy(enemyPrefabs[0], room1.transform, 1, 18.5f, -4.5f),
            enemy(enemyPrefabs[0], room2.transform, 2, 40.5f, 2.5f), enemy(enemyPrefabs[0], room2.transform, 2, 40.5f, -0.5f), enemy(enemyPrefabs[0], room2.transform, 2, 40.5f, -3.5f),
            enemy(enemyPrefabs[0], room3.transform, 3, 78.5f, 1.5f), enemy(enemyPrefabs[0], room3.transform, 3, 79.5f, 0), enemy(enemyPrefabs[0], room3.transform, 3, 78.5f, -1.5f),
        };
        manager.barrels = new List<GameObject>
        {
            still(DungeonScene.crate(), room2.transform, 33.5f, 3.5f), still(DungeonScene.crate(), room2.transform, 36.5f, 3.5f), still(DungeonScene.crate(), room2.transform, 36.5f, -3.5f),
        };
        manager.explosiveBarrel = still(DungeonScene.explBarrel(typeof(TutorialExplBarrel)), room2.transform, 37.5f, 3.5f);
        manager.explosiveBarrel.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
        // In creation order, doors holds the Start Room's west door, Room 1's two doors, Room 2's
        // door and Room 3's door; this list puts the room doors first and the Start Room's door
        // last.
        manager.doors = new List<GameObject> { doors[1], doors[2], doors[3], doors[4], doors[0] };
        manager.rooms = new List<GameObject> { start, room1, room2, room3, office };
        manager.unknowns = unknowns;
        // This matches the exit tile set at cell (-16, 0).
        manager.exitPos = new Vector3(-16, 0, 0);
        manager.cameraPos = GameObject.Find("CameraPos");
        manager.player = hero;
        manager.forceBarUI = forceBar;
        forceBar.SetActive(false);
    }
}
