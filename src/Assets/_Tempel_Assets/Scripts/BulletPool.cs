/*
 * Keeps a fixed set of inactive copies of each configured prefab, built in Start, and hands them
 * out by tag through the shared Instance. Each spawn takes the object at the front of the queue,
 * activates and places it, then puts it straight back at the end, so the pool works as a ring:
 * once every object is out, the oldest one is moved and reused. despawnAll deactivates every
 * object under a tag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletPool : MonoBehaviour
{
    [System.Serializable]
    public class Pool
    {
        public string tag; //name
        public GameObject prefab; //what to spawn
        public int size; //how many we need
    }

    public static BulletPool Instance;
    [SerializeField]
    public List<Pool> pools; //list of things we want to pool
    public Dictionary<string, Queue<GameObject>> poolDict;

    private void Awake()
    {
        Instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        poolDict = new Dictionary<string, Queue<GameObject>>();

        foreach (Pool pool in pools)
        {
            Queue<GameObject> objectPool = new Queue<GameObject>();
            for (int i = 0; i < pool.size; i++)
            {
                //status of objects is deactivated
                GameObject obj = Instantiate(pool.prefab);
                obj.SetActive(false);
                objectPool.Enqueue(obj);
            }
            // Dictionary.Add throws on a repeated tag, so every Pool entry needs a distinct tag.
            poolDict.Add(pool.tag, objectPool);
        }
    }
    public GameObject spawnFromPool(string tag, Vector2 position, Quaternion rotation) //Spawns object instantly
    {
        // Needs Start to have run and the tag to exist; a pool of size 0 makes Dequeue throw.
        GameObject objToSpawn = poolDict[tag].Dequeue();
        objToSpawn.SetActive(true);
        objToSpawn.transform.position = position;
        objToSpawn.transform.rotation = rotation;

        poolDict[tag].Enqueue(objToSpawn);

        return objToSpawn;
    }
    public GameObject spawnFromPool(string tag, Vector2 position, float velocity, Quaternion rotation) //Spawns object with forward velocity
    {
        GameObject objToSpawn = poolDict[tag].Dequeue();
        objToSpawn.SetActive(true);
        objToSpawn.transform.position = position;
        objToSpawn.transform.rotation = rotation;
        Rigidbody2D rb = objToSpawn.GetComponent<Rigidbody2D>();
        // Velocity follows the object's local up axis after the rotation is applied, e.g. a
        // rotation of 90 degrees about z with velocity 5 gives (-5, 0).
        rb.velocity = rb.transform.up * velocity;

        poolDict[tag].Enqueue(objToSpawn);

        return objToSpawn;
    }
    public void despawnAll(string tag)
    {
        foreach (GameObject objToDespawn in poolDict[tag])
        {
            objToDespawn.SetActive(false);
        }
    }
}
