/*
 * Spawns a corridor prefab at its own position under the Grid, a tenth of a second after Start.
 * The spawner destroys itself after one second, or sooner if it touches a trigger tagged Spawn
 * Point. Spawn instead places a random room template for its direction at the same position.
 */
using UnityEngine;

public class RoomSpawner : MonoBehaviour
{
    public int direction;
    private int rand;
    private float delay;
    private RoomTemplates templates;

    [SerializeField]
    public GameObject corridorPrefab;

    private GameObject grid;

    //Need to spawn all corridors first in case a room is spawned off corridor

    private void Start()
    {
        delay = 1f;
        Destroy(gameObject, delay);
        templates = GameObject.FindGameObjectWithTag("Rooms").GetComponent<RoomTemplates>();
        
        grid = GameObject.Find("Grid");

        // The corridor is created through Invoke after the 0.1 second delay, not inside Start.
        Invoke("spawnCorridor", 0.1f);
    }

    private void spawnCorridor()
    { //Spawns at hallway prefab
        GameObject corridor = Instantiate(corridorPrefab, transform.position, Quaternion.identity);
        corridor.transform.SetParent(grid.transform);
        // Z is forced to 0 so the corridor sits on the same plane as the rooms.
        corridor.transform.position = new Vector3(corridor.transform.position.x, corridor.transform.position.y, 0);
    }

    private void Spawn()
    {
        //Picks a random room depending on the direction of the corridor
        GameObject room;
        // Here direction 2 picks left, 1 right, 4 up, and any other value down.
        if (direction == 2)
        {
            rand = Random.Range(0, templates.left.Length);
            room = Instantiate(templates.left[rand], transform.position, templates.left[rand].transform.rotation);
        }
        else if (direction == 1)
        {
            rand = Random.Range(0, templates.right.Length);
            room = Instantiate(templates.right[rand], transform.position, templates.right[rand].transform.rotation);
        }
        else if (direction == 4)
        {
            rand = Random.Range(0, templates.up.Length);
            room = Instantiate(templates.up[rand], transform.position, templates.up[rand].transform.rotation);
        }
        else
        {
            rand = Random.Range(0, templates.down.Length);
            room = Instantiate(templates.down[rand], transform.position, templates.down[rand].transform.rotation);
        }
        room.transform.SetParent(grid.transform);
        room.transform.position = new Vector3(room.transform.position.x, room.transform.position.y, 0);
    }

    private void OnTriggerEnter2D(Collider2D collision) //Deletes room spawn point after collision
    {
        if (collision.gameObject.tag == "Spawn Point")
        {
            Destroy(gameObject);
        }
    }
}
