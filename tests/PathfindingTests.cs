/*
 * Unit test of Pathfinding on a tilemap built by hand, with no scene loaded. room resets the
 * engine and lays wall tiles. pathfinder installs a fresh LevelInfo whose minimapTile is the same
 * wall Tile object. After every map edit the test calls generateArray again before findVectorPath,
 * so each query sees the current walls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using Xunit;

public class PathfindingTests
{
    // a 10 x 10 room walled round, with a wall across x = 5 from y = 0 to 7
    private static Tilemap room(Tile wall)
    {
        // The reset comes before building, so no object from an earlier test remains.
        Engine.reset();
        Tilemap map = new GameObject("Minimap").AddComponent<Tilemap>();
        // i runs from -5 to 4, giving 10 cells on each side, and the corners are set by two of the
        // loops.
        for (int i = -5; i < 5; i++)
        {
            map.SetTile(new Vector3Int(i, -5, 0), wall);
            map.SetTile(new Vector3Int(i, 4, 0), wall);
            map.SetTile(new Vector3Int(-5, i, 0), wall);
            map.SetTile(new Vector3Int(4, i, 0), wall);
        }
        // The divider stands at cell x 0 from y -4 to 2, which leaves cell row 3 open below the
        // top wall at 4.
        for (int y = -4; y <= 2; y++)
        {
            map.SetTile(new Vector3Int(0, y, 0), wall);
        }
        return map;
    }

    private static Pathfinding pathfinder(Tile wall)
    {
        GameObject info = new GameObject("LevelInfo");
        Engine.makePrefab(info);
        LevelInfo.Instance = info.AddComponent<LevelInfo>();
        LevelInfo.Instance.minimapTile = wall;
        return new GameObject("Pathfinding").AddComponent<Pathfinding>();
    }

    [Fact]
    public void pathGoesRoundTheWallToTheGoalAndThereIsNoneToAWalledInGoal()
    {
        Tile wall = new Tile { name = "minimap" };
        Tilemap map = room(wall);
        Pathfinding pathfinding = pathfinder(wall);
        Assert.Same(pathfinding, Pathfinding.Instance);

        pathfinding.generateArray(map);
        // The goal point (2.5, -2.5) lies in cell (2, -3), and the last path point is that cell's
        // corner. The path has to pass through row y 3 to get round the divider.
        List<Vector2> path = pathfinding.findVectorPath(new Vector2(-2.5f, -2.5f), new Vector2(2.5f, -2.5f), true);
        Assert.NotNull(path);
        Assert.Equal(new Vector2(2, -3), path[path.Count - 1]);
        Assert.Contains(path, p => p.y >= 3);
        Assert.DoesNotContain(path, p => map.GetTile<Tile>(map.WorldToCell(p)) == wall);

        // These eight tiles enclose cell (2, -3) on every side and corner, so no path reaches it.
        map.SetTile(new Vector3Int(1, -3, 0), wall);
        map.SetTile(new Vector3Int(3, -3, 0), wall);
        map.SetTile(new Vector3Int(2, -2, 0), wall);
        map.SetTile(new Vector3Int(2, -4, 0), wall);
        map.SetTile(new Vector3Int(1, -2, 0), wall);
        map.SetTile(new Vector3Int(3, -2, 0), wall);
        map.SetTile(new Vector3Int(1, -4, 0), wall);
        map.SetTile(new Vector3Int(3, -4, 0), wall);
        pathfinding.generateArray(map);
        Assert.Null(pathfinding.findVectorPath(new Vector2(-2.5f, -2.5f), new Vector2(2.5f, -2.5f), true));

        // 11 wide and centred right of 0: the doorway in the west wall is still on the grid
        map.SetTile(new Vector3Int(5, 0, 0), wall);
        // Clearing cell (-5, -3) opens a doorway. The goal (-4.5, -2.5) lies in that cell, so the
        // path ends at its corner (-5, -3).
        map.SetTile(new Vector3Int(-5, -3, 0), null);
        pathfinding.generateArray(map);
        path = pathfinding.findVectorPath(new Vector2(-2.5f, -2.5f), new Vector2(-4.5f, -2.5f), true);
        Assert.Equal(new Vector2(-5, -3), path[path.Count - 1]);
    }
}
