/*
 * Tracks a room's fight. changeState ACTIVE runs spawnEnemies and marks the fight started. Once
 * started with numEnemies at zero, Update tells the RoomManager to go IDLE, and cleared keeps that
 * to one call.
 */
using System.Collections.Generic;
using UnityEngine;

public class Enemies : MonoBehaviour
{
    [SerializeField]
	public RoomManager roomManager;

	private List<GameObject> enemies;
	private int numEnemies;
	private bool cleared;
	private bool started;
	
	void Awake()
    {
		cleared = false;
		started = false;
		enemies = new List<GameObject>();

	    numEnemies = enemies.Count;
    }

    void Start()
    {
    }

    void Update()
    {
		if ((!(cleared)) && started && numEnemies == 0)
        {
			cleared = true;
			
			roomManager.changeState("IDLE");
		}
    }

    public void changeState(string newState)
    {
		if (newState == "ACTIVE")
        {
			spawnEnemies();
			started = true;
		}
    }

	private void spawnEnemies()
    {

    }
}
