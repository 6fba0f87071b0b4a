// Part of the plain stand-in of Unity (see README): tiles and tilemaps, cells of size 1 from the
// tilemap's world position.
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public class Tile : Object
    {
        public enum ColliderType
        {
            None, Sprite, Grid
        }

        public ColliderType colliderType;
    }

    public class Tilemap : Behaviour
    {
        public Color color = Color.white;
        private Dictionary<Vector3Int, Tile> tiles = new Dictionary<Vector3Int, Tile>();
        [System.NonSerialized] private BoundsInt? bounds;

        public void SetTile(Vector3Int position, Tile tile)
        {
            // Unlike Unity, which keeps tiles at different z in separate cells, this stub sets z
            // to 0, so every layer shares one cell.
            position.z = 0;
            bounds = null;
            if (tile == null)
            {
                tiles.Remove(position);
            }
            else
            {
                tiles[position] = tile;
            }
        }

        public T GetTile<T>(Vector3Int position) where T : Tile
        {
            position.z = 0;
            return tiles.TryGetValue(position, out Tile tile) ? tile as T : null;
        }

        public void ClearAllTiles()
        {
            tiles.Clear();
            bounds = null;
        }

        public Vector3Int WorldToCell(Vector3 position)
        {
            // Cells here are always 1 unit wide and follow only the tilemap's position, ignoring
            // its rotation and scale; Unity uses the cell size and layout of the parent Grid.
            Vector3 origin = transform.position;
            return new Vector3Int(Mathf.FloorToInt(position.x - origin.x), Mathf.FloorToInt(position.y - origin.y), 0);
        }

        public Vector3 CellToWorld(Vector3Int position)
        {
            Vector3 origin = transform.position;
            return new Vector3(origin.x + position.x, origin.y + position.y, origin.z);
        }

        // the cells that hold a tile
        public BoundsInt cellBounds
        {
            get
            {
                if (bounds.HasValue)
                {
                    return bounds.Value;
                }
                if (tiles.Count == 0)
                {
                    return new BoundsInt(new Vector3Int(0, 0, 0), new Vector3Int(0, 0, 1));
                }
                int xMin = int.MaxValue, yMin = int.MaxValue, xMax = int.MinValue, yMax = int.MinValue;
                foreach (Vector3Int p in tiles.Keys)
                {
                    xMin = Mathf.Min(xMin, p.x);
                    yMin = Mathf.Min(yMin, p.y);
                    xMax = Mathf.Max(xMax, p.x);
                    yMax = Mathf.Max(yMax, p.y);
                }
                // The bounds are recomputed from the tiles held, so they shrink when tiles are
                // removed; Unity's cellBounds shrinks only after CompressBounds.
                bounds = new BoundsInt(new Vector3Int(xMin, yMin, 0), new Vector3Int(xMax - xMin + 1, yMax - yMin + 1, 1));
                return bounds.Value;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.sceneName(Engine.activeSceneIndex), buildIndex = Engine.activeSceneIndex };
        }

        // loads at the start of the next frame
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.requestScene(sceneBuildIndex);
        }

        public static void LoadScene(string sceneName)
        {
            Engine.requestScene(sceneName);
        }
    }
}
