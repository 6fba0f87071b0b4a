using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cinemachine;
using UnityEngine.SceneManagement;

//Manages the tutorial level.
public class TutorialManager : LevelInfo
{
	//SINGLETON
	public static TutorialManager TutInstance;

	//OTHER OBJECTS
	public GameObject cameraPos;
	private CameraTarget cameraTarget;
	public GameObject player;
	public GameObject forceBarUI;

	//LISTS OF OBJECTS
	public List<GameObject> doors; //list of all the doors in the level
	public List<GameObject> enemies; //list of all enemies in the level
	public List<GameObject> barrels;
	public List<GameObject> rooms; //rooms and corridors
	public GameObject explosiveBarrel; //explosive barrel in level
	public List<GameObject> unknowns; //unknown icons

	//FOR PLAYER INPUT CONTROL
	private bool playerMobile = false;
	private bool canShoot = false;
	private bool canDrag = false;
	private bool canTeleport = false;
	private bool canRecall = false;
	private bool canWeaponAbility = false;
	private bool canUseAll = false;
	private bool canLookWhileImmobile = false;

	//MISC OTHER VARIABLES
	private int phase = -1;
    private bool firstTime = true;
    public Vector3 exitPos;
    private bool enteredCorridor = false;
    private float waitTime;

	//Make the manager a singleton
	private void Awake()
	{
		// Registers this object as both LevelInfo.Instance and TutInstance. A second copy destroys
		// itself, so only the first manager to wake drives the tutorial.
		if (LevelInfo.Instance == null)
		{
			LevelInfo.Instance = this;
			DontDestroyOnLoad(this);
		}
		else if (LevelInfo.Instance != this)
		{
			Destroy(gameObject);
		}
		if (TutInstance == null)
		{
			TutInstance = this;
			DontDestroyOnLoad(this);
		}
		else if (TutInstance != this)
		{
			Destroy(gameObject);
		}
	}

	//Initialize variables
	private void Start()
	{
		playerHealth = maxHealth;
        forceBar = maxForceBar;
        SoundManager.Instance.playMusic(SoundManager.Music.dungeon2);

        cameraTarget = cameraPos.GetComponent<CameraTarget>();
        cameraTarget.setMovement(false);

        //Initialize doors
		foreach (GameObject door in doors)
        {
        	door.GetComponent<Door>().changeState("NEVER");
        }
        // Every door starts as NEVER and is switched on as the player reaches it. Door 4 alone
        // stays ACTIVE from the start until phase 26 sets it IDLE, so the list needs at least five
        // doors.
        doors[4].GetComponent<Door>().changeState("ACTIVE");

        //Initialize enemies
        foreach (GameObject enemy in enemies)
        {
        	enemy.SetActive(false);
        }

        //Intialize rooms
        foreach (GameObject room in rooms)
        {
        	room.SetActive(false);
        }
        // Only the first room starts active. Its Filter stays hidden until startTutorial turns it
        // back on.
        rooms[0].SetActive(true);
        rooms[0].transform.Find("Filter").gameObject.SetActive(false);

        //Start level
        loadFloor();
        // Invoke looks the method up by name, so renaming startTutorial silently stops the
        // tutorial from starting.
        Invoke("startTutorial", 0.4f); //ensures the game has loaded in
	}

	//Start the tutorial by messaging the player
	private void startTutorial()
	{
		changePhase(0);
		rooms[0].transform.Find("Filter").gameObject.SetActive(true);
	}

	//Check for phase progression
	private void Update()
	{
		// Each phase polls one condition per frame and calls changePhase when it holds. The text
		// phases just wait for TextManager to stop texting.
		if (phase == 0) // Wait for player to finish first message
		{
			if (!TextManager.Instance.texting)
			{
				changePhase(1);
			}
		}
		else if (phase == 1) // Wait for player to start move into first room
		{
			// Thresholds are checked from the largest down, so the phase change wins over the
			// one-off door and enemy setup once the player is far enough right.
			if (player.transform.position.x > 11.5f)
			{
				changePhase(2);
			}
			else if (player.transform.position.x > 10f)
			{
				// changePhase resets firstTime, so this block runs once per phase.
				if (firstTime)
				{
					doors[0].GetComponent<Door>().changeState("ACTIVE");
					doors[1].GetComponent<Door>().changeState("ACTIVE");
					enemies[0].SetActive(true);
					firstTime = false;
				}
			}
			else if (player.transform.position.x > 5.67f && !enteredCorridor)
			{
				rooms[1].SetActive(true);
				enteredCorridor = true;
			}
		}
		else if (phase == 2) // Wait for player to finish info text
		{
			if (!TextManager.Instance.texting)
			{
				changePhase(3);
			}
		}
		else if (phase == 3) // Wait for player to enter corridor
		{
			// Phases 3 and 4 form a loop: dropping below y -2.5 shows a warning, phase 4 lifts the
			// player back to -2.25, and the loop returns to 3.
			if (player.transform.position.x > 25.85f)
			{
				if (!enteredCorridor)
				{
					rooms[2].SetActive(true);
					enteredCorridor = true;
				}
				changePhase(5);
			}
			else if (player.transform.position.y < -2.5f)
			{
				changePhase(4);
			}
		}
		else if (phase == 4) // Wait for player to finish info text
		{
			if (!TextManager.Instance.texting)
			{
				changePhase(3);
			}
		}
		else if (phase == 5) // Wait for player to finish info text
		{
			if (!TextManager.Instance.texting)
			{
				changePhase(6);
			}
		}
		else if (phase == 6) // Wait for player to have killed the enemy
		{
			// Unity makes a destroyed object compare equal to null, so this fires once enemy 0 has
			// been destroyed.
			if (enemies[0] == null)
			{
				changePhase(7);
			}
		}
		else if (phase == 7) // Wait for player to finish info text
		{
			if (!TextManager.Instance.texting)
			{
				changePhase(8);
			}
		}
		else if (phase == 8) // Wait for player to enter second room
		{
			if (player.transform.position.x > 32f)
			{
				changePhase(9);
			}
			else if (player.transform.position.x > 30.5f)
			{
				if (firstTime)
				{
					doors[2].GetComponent<Door>().changeState("ACTIVE");
					enemies[1].SetActive(true);
					enemies[2].SetActive(true);
					enemies[3].SetActive(true);
					firstTime = false;
				}
			}
		}
		else if (phase == 9) // Wait for player to finish info text
		{
			if (!TextManager.Instance.texting)
			{
				changePhase(10);
			}
		}
		else if (phase == 10) // Wait for player to cross barrels
		{
			// Phases 10 and 11 loop the same way: crossing x 33.5 shows text, and phase 11 puts
			// the player back at 33.25.
			if (player.transform.position.x > 33.5f)
			{
				changePhase(11);
			}

			//Check if barrels are in configuration
			bool goal = true;
			// Every barrel must be within 0.75 of x 35 and within 1.5 of y -0.5. For example,
			// (35.5, 0.8) passes at distances 0.5 and 1.3. An empty list passes at once. If this
			// and the x check both hold in one frame, phase 12 overrides 11.
			foreach (GameObject barrel in barrels)
			{
				if (Mathf.Abs(barrel.transform.position.x - 35f) > 0.75f || Mathf.Abs(barrel.transform.position.y + 0.5f) > 1.5f)
				{
					goal = false;
				}
			}
			if (goal)
			{
				changePhase(12);
			}
		}
		else if (phase == 11) // Wait for player to finish info text
		{
			if (!TextManager.Instance.texting)
			{
				changePhase(10);
			}
		}
		else if (phase == 12) // Wait for player to finish info text
		{
			if (!TextManager.Instance.texting)
			{
				changePhase(13);
			}
		}
		else if (phase == 13) // Wait for enemies to get where they're going
		{
			bool goal = true;
			// Enemies 1 to 3 are the three activated in phase 8.
			for (int i = 1; i < 4; i++)
			{
				if (!enemies[i].GetComponent<TutorialEnemy>().finishedMoving)
				{
					goal = false;
				}
			}
			if (goal)
			{
				changePhase(14);
			}
		}
		else if (phase == 14) // Wait for player to finish info text
		{
			if (!TextManager.Instance.texting)
			{
				changePhase(15);
			}
		}
		else if (phase == 15) // Wait for player to drag barrel
		{
			// The test has no absolute value, so any x below 38.5 with y below 1.0 passes.
			if (explosiveBarrel.transform.position.x - 38f < 0.5f && explosiveBarrel.transform.position.y + 0.5f < 1.5f)
			{
				//Destroy barrel
				ExplBarrel barr = explosiveBarrel.GetComponent<ExplBarrel>();
				// Invincibility must be off first, or the hit would not destroy the barrel.
				barr.setInvincibility(false);
				barr.getHit(1);
				for (int i = 1; i < 4; i++)
				{
					// Enemies already killed are null and are skipped.
					if (enemies[i] != null)
						enemies[i].GetComponent<Enemy>().getHit(10, true);
				}

				//Destroy barrel
				barrels[1].SetActive(false);

				changePhase(16);
			}
		}
		else if (phase == 16) // Wait for explosion to end
		{
			// waitTime is set 1.5 s ahead in changePhase(16), in scaled time.
			if (Time.time > waitTime)
			{
				changePhase(17);
			}
		}
		else if (phase == 17) // Wait for player to finish info text
		{
			if (!TextManager.Instance.texting)
			{
				changePhase(18);
			}
		}
		else if (phase == 18) // Wait for player to reach corridor
		{
			if (player.transform.position.x > 37f)
			{
				changePhase(19);
			}
		}
		else if (phase == 19) // Wait for player to finish info text
		{
			if (!TextManager.Instance.texting)
			{
				changePhase(20);
			}
		}
		else if (phase == 20) // Wait for player to move through final corridor and open lockdown door
		{
			if (player.transform.position.x > 75f)
			{
				changePhase(21);
			}
			else if (player.transform.position.x > 74f)
			{
				if (firstTime)
				{
					doors[3].GetComponent<Door>().changeState("ACTIVE");
					enemies[4].SetActive(true);
					enemies[5].SetActive(true);
					enemies[6].SetActive(true);
					firstTime = false;
				}
			}
			else if (player.transform.position.x > 68.75f && !enteredCorridor)
			{
				rooms[3].SetActive(true);
				enteredCorridor = true;
			}
		}
		else if (phase == 21) // Wait for player to finish info text
		{
			if (!TextManager.Instance.texting)
			{
				changePhase(22);
			}
		}
		else if (phase == 22) // Wait for player to kill all three enemies
		{
			bool isDead = true;
			// Enemies 4 to 6 are the three activated in phase 20.
			for (int i = 4; i < 7; i++)
			{
				if (enemies[i] != null)
				{
					isDead = false;
				}
			}
			// Killing all three takes priority over the x 76 check. Phase 23 nudges the player
			// 0.25 left before returning to 22.
			if (isDead)
			{
				changePhase(24);
			}
			else if (player.transform.position.x > 76f)
			{
				changePhase(23);
			}
		}
		else if (phase == 23) // Wait for player to finish info text
		{
			if (!TextManager.Instance.texting)
			{
				changePhase(22);
			}
		}
		else if (phase == 24) // Wait for player to move through final stretchs
		{
			if (player.transform.position.x > 80f)
			{
				changePhase(25);
			}
		}
		else if (phase == 25) // Wait for player to finish info text
		{
			if (!TextManager.Instance.texting)
			{
				changePhase(26);
			}
		}
		else if (phase == 26) // Wait for player to repair weapon
		{
			// Passes for |x| between 0.5 and 5, on either side of the origin.
			if (Mathf.Abs(player.transform.position.x) > 0.5f && Mathf.Abs(player.transform.position.x) < 5f)
			{
				changePhase(27);
			}
		}
		else if (phase == 27) // Wait for player to finish info text
		{
			if (!TextManager.Instance.texting)
			{
				changePhase(28);
			}
		}
		else if (phase == 28) //Wait for player to go into office
		{
			if (player.transform.position.x < -12f)
			{
				changePhase(29);
			}
			else if (player.transform.position.x < -5.67f && !enteredCorridor)
			{
				rooms[4].SetActive(true);
				enteredCorridor = true;
			}
		}
		else if (phase == 29) // Wait for player to finish info text
		{
			if (!TextManager.Instance.texting)
			{
				changePhase(30);
			}
		}
		else if (phase == 30) // Wait for player to interact with computer
		{
			// The target point is exitPos shifted by (0.5, 0.5). For example, exitPos (-15, 2)
			// gives a 1-unit circle around (-14.5, 2.5).
			if ((player.transform.position - exitPos + new Vector3(-0.5f, -0.5f, 0f)).magnitude < 1.0f)
			{
				paused = true;
				pause();
				GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(1f, 0.5f, "NEXT");
			}
		}
	}

	//Changes to a new phase and does appropirate things that come along with it
	private void changePhase(int newPhase)
	{
		// firstTime and enteredCorridor are reset on every change, so each phase's one-off
		// triggers start fresh.
		phase = newPhase;
		firstTime = true;
		enteredCorridor = false;
		if (phase == 0)
		{
			setToTextScene(0);
		}
		else if (phase == 1)
		{
			cameraTarget.setMovement(true);
			playerMobile = true;
		}
		else if (phase == 2)
		{
			setToTextScene(1);
			unknowns[1].SetActive(true);
		}
		else if (phase == 3)
		{
			cameraTarget.setMovement(true);
			playerMobile = true;
		}
		else if (phase == 4)
		{
			setToTextScene(2);
			// Moves the player back above the -2.5 line so phase 3 does not fire again straight
			// away.
			player.transform.position = new Vector3(player.transform.position.x, -2.25f, 0f);
		}
		else if (phase == 5)
		{
			setToTextScene(3);
		}
		else if (phase == 6)
		{
			cameraTarget.setMovement(true);
			playerMobile = true;
			// canShoot turns true 0.2 s after the phase starts, not immediately.
			Invoke("allowShooting", 0.2f);
			player.GetComponent<TutorialShooting>().allowShooting();
		}
		else if (phase == 7)
		{
			setToTextScene(4);
		}
		else if (phase == 8)
		{
			cameraTarget.setMovement(true);
			playerMobile = true;
			Invoke("allowShooting", 0.2f);
			doors[0].GetComponent<Door>().changeState("IDLE");
			doors[1].GetComponent<Door>().changeState("IDLE");
		}
		else if (phase == 9)
		{
			setToTextScene(5);
		}
		else if (phase == 10)
		{
			cameraTarget.setMovement(true);
			playerMobile = true;
			canDrag = true;
			enableAbilities();
			player.GetComponent<TutorialAbilities>().allowDragging();
		}
		else if (phase == 11)
		{
			setToTextScene(6);
			// Puts the player left of the 33.5 line so phase 10 does not fire again at once.
			player.transform.position = new Vector3(33.25f, player.transform.position.y, 0f);
		}
		else if (phase == 12)
		{
			setToTextScene(7);
			// Snaps the barrels into the goal layout. FreezeAll holds them until phase 18 restores
			// FreezeRotation.
			barrels[0].transform.position = new Vector3(34.5f, 0.25f, 0f);
            barrels[1].transform.position = new Vector3(35.25f, -0.5f, 0f);
            barrels[2].transform.position = new Vector3(34.5f, -1.25f, 0f);
            foreach (GameObject barrel in barrels)
            {
            	barrel.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            	barrel.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
            }
		}
		else if (phase == 13)
		{
			cameraTarget.setMovement(true);
			for (int i = 1; i < 4; i ++)
			{
				enemies[i].GetComponent<TutorialEnemy>().turnedOn = true;
				// Unfreezes position but not rotation, so the enemies can move while staying
				// upright.
				enemies[i].GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
			}
			canLookWhileImmobile = true;
		}
		else if (phase == 14)
		{
			setToTextScene(8);
		}
		else if (phase == 15)
		{
			cameraTarget.setMovement(true);
			canDrag = true;
			explosiveBarrel.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
		}
		else if (phase == 16)
		{
			waitTime = Time.time + 1.5f;
		}
		else if (phase == 17)
		{
			setToTextScene(9);
			canLookWhileImmobile = false;
		}
		else if (phase == 18)
		{
			cameraTarget.setMovement(true);
			playerMobile = true;
			Invoke("allowShooting", 0.2f);
			canDrag = true;
			doors[2].GetComponent<Door>().changeState("IDLE");
			foreach (GameObject barrel in barrels)
			{
				barrel.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
			}
			unknowns[2].SetActive(true);
		}
		else if (phase == 19)
		{
			setToTextScene(10);
		}
		else if (phase == 20)
		{
			cameraTarget.setMovement(true);
			playerMobile = true;
			Invoke("allowShooting", 0.2f);
			canDrag = true;
			canTeleport = true;
			player.GetComponent<TutorialAbilities>().allowTeleporting();
		}
		else if (phase == 21)
		{
			setToTextScene(11);
		}
		else if (phase == 22)
		{
			cameraTarget.setMovement(true);
			playerMobile = true;
			Invoke("allowShooting", 0.2f);
			canDrag = true;
			canTeleport = true;
			canWeaponAbility = true;
			player.GetComponent<TutorialAbilities>().allowWeaponAbility();
		}
		else if (phase == 23)
		{
			setToTextScene(12);
			player.transform.position -= new Vector3(0.25f, 0f, 0f);
		}
		else if (phase == 24)
		{
			cameraTarget.setMovement(true);
			playerMobile = true;
			Invoke("allowShooting", 0.2f);
			canDrag = true;
			canTeleport = true;
			canWeaponAbility = true;
		}
		else if (phase == 25)
		{
			doors[3].GetComponent<Door>().changeState("IDLE");
			setToTextScene(13);
		}
		else if (phase == 26)
		{
			cameraTarget.setMovement(true);
			playerMobile = true;
			Invoke("allowShooting", 0.2f);
			canDrag = true;
			canTeleport = true;
			canWeaponAbility = true;
			canRecall = true;
			player.GetComponent<TutorialAbilities>().allowRecalling();
			doors[4].GetComponent<Door>().changeState("IDLE");
			unknowns[3].SetActive(true);
		}
		else if (phase == 27)
		{
			setToTextScene(14);
		}
		else if (phase == 28)
		{
			cameraTarget.setMovement(true);
			playerMobile = true;
			Invoke("allowShooting", 0.2f);
			canDrag = true;
			canTeleport = true;
			canWeaponAbility = true;
			canRecall = true;
		}
		else if (phase == 29)
		{
			setToTextScene(15);
		}
		else if (phase == 30)
		{
			cameraTarget.setMovement(true);
			playerMobile = true;
			Invoke("allowShooting", 0.2f);
			canDrag = true;
			canTeleport = true;
			canWeaponAbility = true;
			canRecall = true;
		}
	}

	//Allows player to shoot
	private void allowShooting()
	{
		canShoot = true;
	}

	//Brings up the dialogue box with the specified text
	private void setToTextScene(int ind)
	{
		// Every text scene revokes all abilities. This is why each later phase grants the whole
		// list again.
		cameraTarget.setMovement(false);
		playerMobile = false;
		canShoot = false;
		canDrag = false;
		canTeleport = false;
		canWeaponAbility = false;
		canRecall = false;
		player.GetComponent<TutorialController>().changeFaceDir(-180f);
		// The index must exist in TutorialText. Indices 0 to 15 are used.
		TextManager.Instance.setSentences(TextRepository.TutorialText[ind]);
		TextManager.Instance.startText();
	}

	//Enables the force bar, force costs, and player's granted abilities
	private void enableAbilities()
	{
		forceBarUI.SetActive(true);
		// Granting abilities also refills the force bar.
		forceBar = maxForceBar;
	}

	/////////////////////////
	// ACCESSOR METHODS
	/////////////////////////

	public bool isPlayerMobile() { return playerMobile; }
	public bool canPlayerShoot() { return canShoot; }
	public bool canPlayerDrag() { return canDrag; }
	public bool canPlayerTeleport() { return canTeleport; }
	public bool canPlayerRecall() { return canRecall; }
	public bool canPlayerUseAll() { return canUseAll; }
	public bool canPlayerWeaponAbility() { return canWeaponAbility; }
	public bool canPlayerLookWhileImmobile () { return canLookWhileImmobile; }

	//Loads next floor but also destroys the tutorial objects
	public override void actuallyNextFloor()
	{
		// The managers were kept with DontDestroyOnLoad, so they would carry into the next scene
		// unless destroyed here.
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
		Destroy(TutInstance);
		Destroy(LevelInfo.Instance);
		Destroy(TextManager.Instance);
		Destroy(gameObject);
	}
}
