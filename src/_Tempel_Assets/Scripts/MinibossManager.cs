/*
 * Runs a boss room: Start builds the pathfinding grid from the room's Minimap tilemap, hides the
 * boss weapon and plays an opening cutscene in which the game is paused, the health bar fills and
 * the camera pans from the boss toward the player. setEnemyHealth and setDefeated are the entry
 * points for the boss's health and defeat; on defeat the game pauses again, the camera pans back
 * to the player, rewards are granted and play resumes. After that, Update watches the player's
 * position to open the exit room, show the closing dialogue through TextManager and advance
 * LevelInfo to the next floor once. Both cutscenes use unscaled time and real-time waits, so they
 * do not depend on Time.timeScale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cinemachine;

public class MinibossManager : MonoBehaviour
{
    public static MinibossManager Instance;
    public GameObject bossRoom;
    public GameObject door;
    public GameObject unknown;
    public GameObject player;
    public GameObject exitRoom;
    public Vector3 exitPos;
    public Slider bossHealth;
    public GameObject boss;
    public GameObject bossWeapon;
    public GameObject cameraTarget;
    public GameObject upgrade;
    public GameObject upgradeEffectPrefab;
    public GameObject playerWhite;
    /// <summary>
    /// Turns true only when the opening camera pan ends, the point where the fight itself begins.
    /// </summary>
    public bool started;
    private bool defeated;
    private bool inCorridor;
    private bool goingNext;
    private bool textScened;
    /// <summary>
    /// Flags for Update's steps after defeat; each turns true once and is never reset, so each step
    /// runs a single time.
    /// </summary>
    private bool textEnded;

    private void Awake()
    {
        Instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        //Pathfind stuff
        Pathfinding.Instance.generateArray(bossRoom.transform.Find("Minimap").GetComponent<UnityEngine.Tilemaps.Tilemap>());

        //Setup Boss
        boss.GetComponent<Boss>().setHealth((int)bossHealth.maxValue);
        boss.GetComponent<Animator>().SetFloat("faceDir", 1f);
        // The weapon child must be named FireObject; it stays inactive until cameraPan finishes,
        // so the boss cannot fire during the intro.
        bossWeapon = boss.transform.Find("FireObject").gameObject;
        bossWeapon.SetActive(false);
        //SCENE START
        openingSequence();

        //Dark Room
        bossRoom.transform.Find("Filter").gameObject.SetActive(false);


        SoundManager.Instance.playMusic(SoundManager.Music.boss);
        player.GetComponent<Abilities>().canUseRecall = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (defeated)
        {
            // Measures distance to exitPos shifted by (0.5, 0.5), e.g. exitPos (10, 20) gives a
            // trigger circle of radius 1 around (10.5, 20.5).
            if ((player.transform.position - exitPos + new Vector3(-0.5f, -0.5f, 0)).magnitude < 1)
            {
                if (!goingNext) // Run once to increment floors
                {
                    LevelInfo.Instance.nextFloor();
                    goingNext = true;
                    SoundManager.Instance.playMusic(SoundManager.Music.dungeon2);
                }
            }
            else if (!inCorridor)
            {
                // Crossing y = 13 activates the exit room; this branch is skipped while the player
                // is inside the radius-1 trigger.
                if (player.transform.position.y > 13)
                {
                    inCorridor = true;
                    exitRoom.SetActive(true);
                }
            }
            else // Dialogue after defeating boss and entering exit corridor
            {
                // The dialogue starts within 3 units of exitPos, a wider circle than the floor
                // trigger; the player is immobilized and the camera frozen until TextManager
                // clears texting.
                if ((player.transform.position - exitPos).magnitude < 3 && !textScened)
                {
                    textScened = true;
                    player.GetComponent<PlayerController>().immobilize(-1);
                    TextManager.Instance.setSentences(TextRepository.DevText[0]);
                    TextManager.Instance.startText();
                    cameraTarget.GetComponent<CameraTarget>().setMovement(false);
                }
            }
            // Checked every frame after defeat whichever branch ran, returning control once
            // TextManager reports the dialogue finished.
            if (textScened && !textEnded && !TextManager.Instance.texting)
            {
                textEnded = true;
                player.GetComponent<PlayerController>().mobilize();
                cameraTarget.GetComponent<CameraTarget>().setMovement(true);
            }
        }
    }
    public void openingSequence() // Cutscene at start of boss fight
    {
        // Pauses, detaches the camera follow and empties the bar; healthIncrease then drives the
        // rest of the intro, including starting cameraPan.
        LevelInfo.Instance.setPaused(true);
        cameraTarget.GetComponent<CameraTarget>().enabled = false;
        bossHealth.value = 0;
        cameraTarget.transform.position = boss.transform.position;
        StartCoroutine(healthIncrease());
    }
    private IEnumerator cameraPan()
    {
        CinemachineVirtualCamera vcam = GameObject.Find("Virtual Camera").GetComponent<CinemachineVirtualCamera>();
        for (float i = 0; i < 3; i += Time.unscaledDeltaTime) // Camera pans from boss to player
        {
            // t is i / 4.5 while i stops just below 3, so the target gets about two thirds of the
            // way to the player before CameraTarget takes over again.
            cameraTarget.transform.position = Vector3.Lerp(boss.transform.position, player.transform.position, i / 4.5f);
            // Zoom is clamped to at least 2.5: at i = 0 the lerp gives 2, so 2.5 is used; at i =
            // 1.5 it is 3, it nears 4 at the end, and afterwards it is set to exactly 4.
            vcam.m_Lens.OrthographicSize = Mathf.Max(2.5f, Mathf.Lerp(2, 4f, i / 3f));
            yield return null;
        }
        started = true;
        LevelInfo.Instance.setPaused(false);
        vcam.m_Lens.OrthographicSize = 4;
        cameraTarget.GetComponent<CameraTarget>().enabled = true;
        bossWeapon.SetActive(true);

        boss.GetComponent<Animator>().Play("idle");
    }

    private IEnumerator healthIncrease()
    {
        yield return new WaitForSecondsRealtime(1.5f);
        bool panStarted = false;
        boss.GetComponent<Animator>().Play("mb_open");
        // The fill takes 3 real seconds after a 1.5-second wait, and the pan starts halfway
        // through, so the whole intro lasts about 6 seconds.
        for (float i = 0; i < 3; i += Time.unscaledDeltaTime) // Health bar increases
        {
            // Truncated to int, e.g. maxValue 100 at i = 1.5 gives 50.
            bossHealth.value = (int)Mathf.Lerp(0, bossHealth.maxValue, i / 3f);
            if (!panStarted && i > 1.5f)
            {
                panStarted = true;
                StartCoroutine(cameraPan());
            }
            yield return null;
        }
        // The loop stops just short of i = 3, so the full value is set explicitly.
        bossHealth.value = bossHealth.maxValue;

    }
    public void setDefeated(bool b) // Once boss is defeated
    {
        defeated = b;
        if (defeated)
        {
            // setDefeated(false) only clears the flag; the ending runs on each call with true.
            LevelInfo.Instance.setPaused(true);
            player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            SoundManager.Instance.stopMusic();
            cameraTarget.GetComponent<CameraTarget>().enabled = false;
            cameraTarget.transform.position = boss.transform.position;
            StartCoroutine(endingPan());
        }
    }
    private IEnumerator endingPan() // Camera pans to player after beating boss
    {
        // The door is set to IDLE and every EnemyBullet in the pool is deactivated, which needs
        // that tag to exist in BulletPool.
        door.GetComponent<Door>().changeState("IDLE");
        BulletPool.Instance.despawnAll("EnemyBullet");
        Vector3 orig = cameraTarget.transform.position;
        // A 2-second pan from the boss to the player's position, re-read every frame.
        for (float i = 0; i < 2; i += Time.unscaledDeltaTime)
        {
            cameraTarget.transform.position = Vector3.Lerp(orig, player.transform.position, i / 2);
            yield return null;
        }
        if (upgrade != null)
        {
            player.GetComponent<Shooting>().swapWeapon(upgrade);
        }

        // Reward: the upgrade weapon when one is set, two more max health and a heal of the new
        // maximum.
        LevelInfo.Instance.maxHealth += 2;
        LevelInfo.Instance.getHealed(LevelInfo.Instance.maxHealth);

        SoundManager.Instance.playSound(SoundManager.Sound.newGun);
        GameObject effect = Instantiate(upgradeEffectPrefab, player.transform.position, Quaternion.identity);
        effect.transform.SetParent(player.transform);
        effect.transform.position += new Vector3(0f, 1f, 0);
        Destroy(effect, 0.5f);
        GameObject effect2 = Instantiate(playerWhite, player.transform.position, Quaternion.identity);
        effect2.transform.SetParent(player.transform);
        Destroy(effect2, 0.5f);

        // Waits 0.8 real seconds before unpausing and restoring the camera follow and the room's
        // Filter.
        yield return new WaitForSecondsRealtime(0.8f);
        LevelInfo.Instance.setPaused(false);
        unknown.SetActive(true);
        bossRoom.transform.Find("Filter").gameObject.SetActive(true);
        cameraTarget.GetComponent<CameraTarget>().enabled = true;
    }
    public void setEnemyHealth(int health) // For boss health bar
    {
        bossHealth.value = health;
        // At zero or below, the bar is hidden.
        if (health <= 0)
        {
            bossHealth.gameObject.SetActive(false);
        }
    }
    public void setMaxEnemyHealth(int health)
    {
        // Refills the bar as well as changing its range.
        bossHealth.maxValue = health;
        bossHealth.value = health;
    }
}
