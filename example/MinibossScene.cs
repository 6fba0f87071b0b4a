/*
 * Builds the miniboss scene in code. DungeonScene.common makes the hero and the Grid, and the boss
 * room, corridor and exit room are laid under that Grid as walled tilemaps. The boss and its fire
 * point are placed inside the room. The objects that appear later, the exit room and the "Unknown"
 * marker, start inactive. Everything is then wired into one MinibossManager, made last so that
 * every reference it is given already exists.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

// The "Tempel Miniboss" builder: the boss room around the origin, its door north onto a corridor
// that runs past y = 13, and the exit room beyond it, which shows once the player is in the corridor.
public static class MinibossScene
{
    public static void build()
    {
        GameObject hero = DungeonScene.common(typeof(PlayerController), typeof(Abilities), typeof(Shooting), out GameObject grid);
        // The hero starts 6.5 below the origin, inside the boss room, which spans -10 to 9 on both
        // axes.
        hero.transform.position = new Vector3(0.5f, -6.5f, 0);
        GameObject info = Art.make("LevelInfo", null, typeof(LevelInfo));
        info.tag = "LevelInfo";
        DungeonScene.values(info.GetComponent<LevelInfo>());

        GameObject canvas = GameObject.Find("Canvas");
        DungeonScene.textManager(canvas.transform);
        Slider health = Art.make("Boss Health", canvas.transform, typeof(Slider)).GetComponent<Slider>();
        health.maxValue = 50;

        GameObject room = Art.make("Boss Room", grid.transform);
        room.tag = "Map";
        // The open cell (0, 9) in the north wall is where the door goes just below, at 0.5, 9.5,
        // the centre of that cell.
        DungeonScene.walled(room, -10, -10, 9, 9, new Vector3Int(0, 9, 0));
        // A scale of 20 matches the room's 20 cells, from -10 to 9.
        Art.make("Filter", room.transform, typeof(SpriteRenderer)).transform.localScale = new Vector3(20, 20, 1);
        GameObject door = Art.at(Art.make("Door", room.transform, typeof(Door), typeof(SpriteRenderer), typeof(BoxCollider2D)), 0.5f, 9.5f);
        door.tag = "Door";
        GameObject corridor = Art.make("Corridor", grid.transform);
        corridor.tag = "Corridor";
        // The corridor is open at both ends: (0, 10) meets the door, and (0, 17) meets the exit
        // room, whose wall starts at y = 18 with its own opening at (0, 18).
        DungeonScene.walled(corridor, -1, 10, 1, 17, new Vector3Int(0, 10, 0), new Vector3Int(0, 17, 0));
        // The marker is parented to the boss room, though it stands in the corridor at y = 12.
        GameObject unknown = Art.at(Art.make("Unknown", room.transform, typeof(SpriteRenderer)), 0.5f, 12);
        unknown.SetActive(false);
        GameObject exitRoom = Art.make("Exit Room", grid.transform);
        exitRoom.tag = "Map";
        Tilemap exitMap = DungeonScene.walled(exitRoom, -5, 18, 4, 25, new Vector3Int(0, 18, 0));
        exitMap.SetTile(new Vector3Int(0, 22, 0), DungeonScene.exitTile);
        exitRoom.SetActive(false);

        GameObject boss = Art.at(Art.make("RifleBoss", room.transform, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(Animator), typeof(RifleBoss)), 0.5f, 4.5f);
        boss.tag = "Boss";
        boss.GetComponent<CircleCollider2D>().radius = 0.35f;
        boss.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.6f);
        RifleBoss rifleBoss = boss.GetComponent<RifleBoss>();
        rifleBoss.alertEffectPrefab = DungeonScene.effect("AlertEffect");
        rifleBoss.blasterEffectPrefab = DungeonScene.effect("BlasterEffect");
        GameObject fire = Art.at(Art.make("FireObject", boss.transform), 0, 0.6f);
        Art.make("Weapon", fire.transform, typeof(Animator), typeof(SpriteRenderer));

        MinibossManager manager = Art.make("MinibossManager", null, typeof(MinibossManager)).GetComponent<MinibossManager>();
        manager.bossRoom = room;
        manager.door = door;
        manager.unknown = unknown;
        manager.player = hero;
        manager.exitRoom = exitRoom;
        // This is the same cell as the exit tile set at (0, 22).
        manager.exitPos = new Vector3(0, 22, 0);
        manager.bossHealth = health;
        manager.boss = boss;
        manager.cameraTarget = GameObject.Find("CameraPos");
        manager.upgrade = DungeonScene.weapon("Rifle", "AUTO", 30, 2, false);
        manager.upgradeEffectPrefab = DungeonScene.effect("UpgradeEffect");
        manager.playerWhite = DungeonScene.effect("PlayerWhite");
    }
}
