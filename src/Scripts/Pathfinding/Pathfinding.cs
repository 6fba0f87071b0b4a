using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// To do pathfinding in 2D
/// </summary>
public class Pathfinding : MonoBehaviour
{
    // singleton of pathfinding object
    public static Pathfinding Instance;

    // used for fcost computations
    private const int STRAIGHT_COST = 10;
    /// <summary>
    /// The costs approximate 1 and √2, scaled by 10 so that integers can be used.
    /// </summary>
    private const int DIAG_COST = 14;

    // array of nodes to traverse
    private Node[,] array;

    // current tilemap being used to generate grid
    Tilemap tiles;

    // open and closed lists per A* algorithm
    private List<Node> open;
    private List<Node> closed;

    // Used to convert between grid indexes and real indexes
    int xAdj;
    int yAdj;

    

    /// <summary>
    /// Singleton method
    /// </summary>
    void Awake () {
        // The last instance to wake becomes the shared one.
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Use tiles in tilemap 
    /// </summary>
    /// <param name="newTiles">tilemap to use to generate array</param>
    public void generateArray(Tilemap newTiles){
        // reset tilemap
        tiles = newTiles;
        // get bounds 
        BoundsInt bounds = tiles.cellBounds;

        // create array
        array = new Node[bounds.size.x, bounds.size.y];
        // set adjusting amounts
        xAdj = Mathf.FloorToInt(bounds.center.x);
        // xAdj and yAdj are the cell coordinates of array index 0. For example, xMin -5 and size
        // 10 give center 0, so xAdj = 0 - 5 = -5. With size 11, center 0.5 floors to 0, which
        // again gives -5.
        yAdj = Mathf.FloorToInt(bounds.center.y);

        xAdj -= bounds.size.x / 2;
        yAdj -= bounds.size.y / 2;
        
        // fill array
        for(int x = 0; x < array.GetLength(0); x++){
            for(int y = 0; y < array.GetLength(1); y++){
                array[x, y] = new Node(array, x, y);
                // Only cells holding exactly the minimap tile block movement. Empty cells remain
                // walkable.
                if(tiles.GetTile<Tile>(new Vector3Int(x + xAdj, y + yAdj, 0)) == LevelInfo.Instance.minimapTile){
                    array[x, y].isWalkable = false;
                }
            }
        }
        
    }

    /// <summary>
    /// Find best path between 2 points in global coordinates, ignore start if needed
    /// </summary>
    /// <returns>List of vector2 path in global coordinate</returns>
    /// <param name="startPos">Start position.</param>
    /// <param name="endPos">End position.</param>
    /// <param name="ignoreStart">If set to <c>true</c> ignore start.</param>
    public List<Vector2> findVectorPath(Vector2 startPos, Vector2 endPos, bool ignoreStart){
        // Returns null when no path exists.
        List<Node> ret = findPath(startPos, endPos);

        if(ret == null){
            return null;
        }

        // convert from grid to global coordinates
        List<Vector2> retList = new List<Vector2>();
        foreach(Node node in ret){
            // CellToWorld gives the cell's origin corner, not its centre.
            Vector3 cellToWorld = tiles.CellToWorld(new Vector3Int(node.x + xAdj, node.y + yAdj, 0));
            retList.Add(cellToWorld);
        }

        // remove start cell
        if(ignoreStart){
            // With start equal to end the list had one node, so this leaves it empty.
            retList.RemoveAt(0);
        }
        return retList;
    }

    // If we can travel diagonally without encountering a wall
    private bool diagAllowed = true;

    /// <summary>
    /// Changes start and end positions to nodes and uses A* to generate path from start to end
    /// </summary>
    /// <param name="startPos">Start position in global form.</param>
    /// <param name="endPos">End position in global form.</param>
    public List<Node> findPath(Vector2 startPos, Vector2 endPos){
        // the floor for the tilemap
        Vector3Int startFloor = tiles.WorldToCell(new Vector3(startPos.x, startPos.y, 0));
        Vector3Int endFloor = tiles.WorldToCell(new Vector3(endPos.x, endPos.y, 0));

        // get local grid locations based on adjustments
        int xStart = startFloor.x - xAdj;
        int yStart = startFloor.y - yAdj;
        int xEnd = endFloor.x - xAdj;
        int yEnd = endFloor.y - yAdj;

        // set open and closed lists
        Node start = array[xStart, yStart];
        Node end = array[xEnd, yEnd];
        
        open = new List<Node>(){start};
        closed = new List<Node>();

        // checks to see if the robot can fit diagonally based on wall proximity
        diagAllowed = true;
        foreach(Node node in getNeighbours(start)){
            if(!node.isWalkable){
                diagAllowed = false;
                break;
            }
        }

        // set initial values to default
        for(int i = 0; i < array.GetLength(0); i++){
            for(int j = 0; j < array.GetLength(1); j++){
                Node node = array[i, j];
                // Every node is reset because the array is reused between searches.
                node.g = int.MaxValue;
                node.calculateF();
                node.prevNode = null;
            }
        }

        // set initial values to start
        start.g = 0;
        start.h = calculateDis(start, end);
        start.calculateF();

        // to hold temp node
        Node currNode;

        // go until no open nodes (no path)
        while(open.Count > 0){
            // check if end node
            currNode = getLowestCost(open);
            // Nodes are compared by reference; each cell has exactly one Node.
            if(currNode == end){
                return calculatePath(end);
            }
            // transfer to closed
            open.Remove(currNode);
            closed.Add(currNode);

            // get node's neighbours
            foreach(Node neighbour in getNeighbours(currNode)){
                // skip nodes already closed
                if(closed.Contains(neighbour)){
                    continue;
                }
                // if neighbour is wall, add to close
                if(!neighbour.isWalkable){
                    // Walls are closed so they are checked only once.
                    closed.Add(neighbour);
                    continue;
                }

                // calculate path of new neighbour
                int tentativeGCost = currNode.g + calculateDis(currNode, neighbour);
                // if the total cost is better than the current g cost, recalculate
                if(tentativeGCost < neighbour.g){
                    // set g value to cur val
                    neighbour.g = tentativeGCost;
                    // get new h val and f val
                    neighbour.h = calculateDis(neighbour, end);
                    neighbour.calculateF();
                    // set previous to current path
                    neighbour.prevNode = currNode;
                    
                    // add to open list
                    if(!open.Contains(neighbour)){
                        open.Add(neighbour);
                    }
                }
            }
        }
        // there is no path
        return null;
    }

    /// <summary>
    /// Get the neighbouring nodes, diagonals only when allowed
    /// </summary>
    private List<Node> getNeighbours(Node currNode){
        List<Node> neighbours = new List<Node>(); 

        // can go west
        if(currNode.x > 0){
            neighbours.Add(array[currNode.x - 1, currNode.y]);
            // we can check SW direction
            if(currNode.y > 0 && diagAllowed){
                neighbours.Add(array[currNode.x - 1, currNode.y - 1]);
            }
            // we can check NW direction
            if(currNode.y < array.GetLength(1) - 1 && diagAllowed){
                neighbours.Add(array[currNode.x - 1, currNode.y + 1]);
            }
        }
        // can go east
        if(currNode.x < array.GetLength(0) - 1){
            neighbours.Add(array[currNode.x + 1, currNode.y]);
            // we can check SE direction
            if(currNode.y > 0 && diagAllowed){
                neighbours.Add(array[currNode.x + 1, currNode.y - 1]);
            }
            // we can check NE direction
            if(currNode.y < array.GetLength(1) - 1 && diagAllowed){
                neighbours.Add(array[currNode.x + 1, currNode.y + 1]);
            }
        }
        // can go south
        if(currNode.y > 0){
            neighbours.Add(array[currNode.x, currNode.y - 1]);
        }
        // can go north
        if(currNode.y < array.GetLength(1) - 1){
            neighbours.Add(array[currNode.x, currNode.y + 1]);
        }

        return neighbours;
    }

    /// <summary>
    /// Get the path going backwards from an end node to calculate path
    /// </summary>
    private List<Node> calculatePath(Node endNode){
        List<Node> path = new List<Node>();
        // The start node's prevNode is null after the reset, so the walk stops there. The result
        // includes both ends.
        path.Add(endNode);
        Node currNode = endNode;
        while(currNode.prevNode != null){
            path.Add(currNode.prevNode);
            currNode = currNode.prevNode;
        }
        // reverse to start -> end
        path.Reverse();

        return path;
    }

    /// <summary>
    /// Calculates diagonal approach distance
    /// </summary>
    private int calculateDis(Node a, Node b){
        // distance in x and y, and the difference in those distances
        int xDis = Mathf.Abs(a.x - b.x);
        int yDis = Mathf.Abs(a.y - b.y);
        int diff = Mathf.Abs(xDis - yDis);

        // Octile distance. For example, dx 3 and dy 1 give 10 × 2 + 14 × 1 = 34.
        return STRAIGHT_COST * diff + DIAG_COST * Mathf.Min(xDis, yDis);
    }

    /// <summary>
    /// Get the least expensive node in a nodelist
    /// </summary>
    private Node getLowestCost(List<Node> nodeList){
        // Linear scan. On ties the earliest node in the list wins.
        Node retNode = nodeList[0];
        foreach(Node node in nodeList){
            if(node.f < retNode.f){
                retNode = node;
            }
        }
        return retNode;
    }


    public void updateArray(){
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        
        Vector3Int grid = tiles.WorldToCell(player.transform.position);

        printArray(array);
    }

    private void printArrayWalkable(Node[,] array){
        // Rows are printed from the highest y down, so north is on top: 0 means walkable, 1 means
        // wall.
        for(int i = array.GetLength(1) - 1; i >= 0; i--){
            string print = "";
            for(int j = 0; j < array.GetLength(0); j++){
                if(array[j, i].isWalkable){
                    print += "0 ";
                }
                else{
                    print += "1 ";
                }
            }
            Debug.Log(print);
        }
    }

    private void printArrayFCost(Node[,] array){
        for(int i = array.GetLength(1) - 1; i >= 0; i--){
            string print = "";
            for(int j = 0; j < array.GetLength(0); j++){
                print += "[" + array[j, i].f + "] ";
            }
            Debug.Log(print);
        }
    }

    private void printArray(Node[,] array){
        for(int i = array.GetLength(1) - 1; i >= 0; i--){
            string print = "";
            for(int j = 0; j < array.GetLength(0); j++){
                print += " " + array[j, i];
            }
            Debug.Log(print);
        }
    }
}

/// <summary>
/// Node to represent one cell in a grid
/// </summary>
public class Node{
    // array accessible by pathfinder
    private Node[,] arr;

    // position
    public int x {get; private set;}
    public int y {get; private set;}

    // whether we can travel on this square
    public bool isWalkable = true;
    

    /// <summary>
    /// g is the cost from the start and h the estimate to the end, both in tenths of a straight
    /// step. f = g + h.
    /// </summary>
    public int g;
    public int h;
    public int f;

    public Node prevNode;

    /// <summary>
    /// Sets initial variables
    /// </summary>
    public Node(Node[,] arr, int x, int y){
        this.arr = arr;
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// Sets f value based on G and H
    /// </summary>
    public void calculateF(){
        f = g + h;
    }

    public override string ToString(){
        return "(" + x + ", " + y + ")";
    }
}
