using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class DungeonTests
{
    private static bool walkable(Vector2 point)
    {
        bool floor = false;
        foreach (Tilemap map in Object.FindObjectsOfType<Tilemap>().Where(m => m.name != "Minimap"))
        {
            Tile tile = map.GetTile<Tile>(map.WorldToCell(point));
            if (tile != null && tile.colliderType != Tile.ColliderType.None)
            {
                return false;
            }
            floor |= tile != null;
        }
        return floor;
    }

    [Fact]
    public void generationJoinsRoomsToTheEntryByCorridorsUntilMaxRoomsWithBarriersAndExits()
    {
        Play.start("Tempel Dungeon");
        int maxRooms = LevelInfo.Instance.getMaxRooms();
        Play.input("seed 4", "wait 3");
        List<GameObject> rooms = RoomTemplates.Instance.rooms;
        Assert.Equal(maxRooms, rooms.Count);
        Assert.Equal(Vector2.zero, (Vector2)rooms[0].transform.position);
        Assert.True(rooms[0].GetComponent<RoomManager>().getIsEntry());

        HashSet<Vector2> reached = new HashSet<Vector2> { new Vector2(0.5f, 0.5f) };
        Queue<Vector2> open = new Queue<Vector2>(reached);
        while (open.Count > 0)
        {
            Vector2 cell = open.Dequeue();
            foreach (Vector2 step in new[] { Vector2.zero, new Vector2(1, 0), new Vector2(-1, 0), new Vector2(0, 1), new Vector2(0, -1) })
            {
                Vector2 next = cell + step;
                if (walkable(next) && reached.Add(next))
                {
                    open.Enqueue(next);
                }
            }
        }
        Assert.All(rooms, room => Assert.Contains((Vector2)room.transform.position + new Vector2(0.5f, 0.5f), reached));

        Tile wall = LevelInfo.Instance.getWallTile();
        List<Corridor> barriers = Object.FindObjectsOfType<Corridor>().Where(c => c.GetComponent<Tilemap>().cellBounds.size.x == 1
            && c.GetComponent<Tilemap>().cellBounds.size.y == 1 && c.GetComponent<Tilemap>().GetTile<Tile>(c.GetComponent<Tilemap>().cellBounds.position) == wall).ToList();
        Assert.NotEmpty(barriers);
        Assert.All(barriers, b => Assert.DoesNotContain(b.transform.parent.GetComponentsInChildren(typeof(Door)), d => (d.transform.position - b.transform.position).magnitude < 3));

        Tile exit = LevelInfo.Instance.getExitTile();
        RoomManager exitRoom = rooms.Select(r => r.GetComponent<RoomManager>()).Single(r => Enumerable.Range(-8, 16).Any(x => Enumerable.Range(-8, 16)
            .Any(y => r.GetComponent<Tilemap>().GetTile<Tile>(new Vector3Int(x, y, 0)) == exit)));
        Assert.False(exitRoom.getIsEntry());
        Play.noExceptionLogged();
    }

    [Fact]
    public void playerWalksToTheWallAimsAtTheMouseAndPauses()
    {
        Play.start("Tempel Dungeon");
        Play.input("seed 4", "wait 3", "mouse -3 0", "key D 2");
        Transform player = GameObject.Find("hero1").transform;
        Assert.InRange(player.position.x, 4.6f, 4.71f);
        Assert.Equal(0, player.position.y, 3);
        Transform fire = player.Find("FireObject");
        Assert.Equal(90, fire.eulerAngles.z, 1);
        Assert.Equal(-0.5f, fire.position.x - player.position.x, 2);
        Vector3 cameraPos = GameObject.Find("CameraPos").transform.position;
        Assert.Equal(player.position.x - 2, cameraPos.x, 2);

        Play.input("key P");
        Assert.Equal(0, Time.timeScale);
        Assert.True(LevelInfo.Instance.getPaused());
        Assert.NotNull(GameObject.Find("PauseMenu"));
        Play.input("key D 1");
        Assert.InRange(player.position.x, 4.6f, 4.71f);
        Play.input("press Resume");
        Assert.Equal(1, Time.timeScale);
        Assert.Null(GameObject.Find("PauseMenu"));
        Play.input("key A 0.5");
        Assert.InRange(player.position.x, 2.6f, 2.8f);

        Play.input("key Escape", "press Quit To Menu", "wait 0.1");
        Assert.Equal("Menu", Play.scene);
        Assert.True(LevelInfo.Instance == null);
        Assert.Equal(1, Time.timeScale);
        Play.noExceptionLogged();
    }

    [Fact]
    public void walkingIntoANewRoomLocksItAndSpawnsItsFightUntilItsEnemiesAreGone()
    {
        Play.enterWestRoom();
        RoomManager room = Play.roomAt(-21, 0);
        Assert.Equal("ACTIVE", room.getState());
        Assert.True(GameObject.Find("hero1").GetComponent<PlayerController>().getIsFighting());
        Door[] doors = room.GetComponentsInChildren(typeof(Door)).Cast<Door>().ToArray();
        Assert.All(doors, d => Assert.True(d.GetComponent<BoxCollider2D>().enabled));
        Enemy[] enemies = room.GetComponentsInChildren(typeof(Enemy)).Cast<Enemy>().ToArray();
        Assert.NotEmpty(enemies);
        Assert.NotEmpty(room.GetComponentsInChildren(typeof(Object)));
        Assert.All(room.GetComponentsInChildren(typeof(Rigidbody2D)), body => Assert.InRange(body.transform.position.x, -29, -13));

        Vector3 player = GameObject.Find("hero1").transform.position;
        Play.input("wait 4");
        // the baton trooper patrols until it sees the player
        Assert.All(enemies.Where(e => !(e is BatonTrooper)), e => Assert.True((e.transform.position - player).magnitude < 2.5f));
        foreach (Enemy e in enemies)
        {
            e.getHit(20, true);
        }
        Play.input("wait 1");
        Assert.Equal("ACTIVE", room.getState());
        Play.input("wait 1");
        Assert.Equal("IDLE", room.getState());
        Assert.All(doors, d => Assert.False(d.GetComponent<BoxCollider2D>().enabled));
        Assert.Contains(room.GetComponentsInChildren(typeof(Corridor)), c => c.transform.Find("Unknown") != null && c.transform.Find("Unknown").gameObject.activeSelf);
        Assert.False(GameObject.Find("hero1").GetComponent<PlayerController>().getIsFighting());
        Play.noExceptionLogged();
    }
}
