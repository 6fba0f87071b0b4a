/*
 * Keeps one game-state object alive across scene loads. The first instance registers itself in
 * Instance and survives loads. Every later copy destroys itself, but its Awake still calls
 * loadFloor on the survivor, so each scene load re-runs the floor setup. The object holds tuning
 * values read through getters, plus player health and the force bar. nextFloor, loadFloor and die
 * freeze time and start a FadeScreen fade, while the actually* methods unfreeze time or change the
 * scene. activateSense slows the world and starts deactivateSense, which eases the values back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.SceneManagement;

public class LevelInfo : MonoBehaviour
{
    /// <summary>
    /// Assigned by the first Awake and cleared only when that object is destroyed; other scripts
    /// reach the shared state through it.
    /// </summary>
    public static LevelInfo Instance;

    /// <summary>
    /// Raised by actuallyNextFloor and not by actuallyLoadMiniboss, so a miniboss scene keeps the
    /// floor number it was entered from.
    /// </summary>
    public int floor = 1;

    [SerializeField] public Font font;

    [SerializeField] public Tile floorTile;
    [SerializeField] public Tile wallTile;

    [SerializeField] public Tile minimapTile;
    [SerializeField] public Tile exitMinimapTile;

    [SerializeField] public Tile exitTile;

    // Spawning Properties
    [SerializeField] public GameObject[] enemyPrefabs;
    [SerializeField] public GameObject[] barrelPrefabs;
    public GameObject currWeapon;

	public GameObject spawnEffectPrefab;

    /// <summary>
    /// Chances in the 0..1 range; actuallyLoadFloor multiplies enemySpawnFactor by 1.2 each floor
    /// and clamps it back into this range.
    /// </summary>
    [Range(0, 1)] public float barrelSpawnFactor;
    [Range(0, 1)] public float explBarrelSpawnFactor;
    [Range(0, 1)] public float enemySpawnFactor;
    [Range(0, 1)] public float enemySpread;

    // Enemy Properties
    [SerializeField] public float enemyFireRate;
    [SerializeField] public float bulletSpeed;
    [SerializeField] public float enemyBulletSpeed;
    [SerializeField] public float enemySight;
    [SerializeField] public int maxHealth;
    [SerializeField] public int maxForceBar;
    [SerializeField] public float enemySpeed;
    [SerializeField] public float playerSpeed;
    [SerializeField] public float playerFireRate;
    [SerializeField] public float playerReloadSpeed;

    [SerializeField] public int maxRooms;
    [SerializeField] public int bossFloor;

    /// <summary>
    /// onMinibossFloor is set by actuallyLoadMiniboss and cleared by actuallyNextFloor; while it is
    /// set, loadFloor and actuallyLoadFloor neither pause nor unpause the game.
    /// </summary>
    public bool onMinibossFloor;
    public bool onBossFloor;

    protected bool maxRoomsReached;
    /// <summary>
    /// Filled only in Start, which Unity runs once per component, so health and force carry over
    /// from floor to floor on the persistent instance.
    /// </summary>
    protected int playerHealth;
    protected float forceBar;
    protected bool isInvinc;

    /// <summary>
    /// Mirrors Time.timeScale; pause() applies it, so callers set this flag before calling pause().
    /// </summary>
    protected bool paused;

    private void Awake() {
        if (Instance == null) {
            Instance = this;
            DontDestroyOnLoad(this);
        } else if (Instance != this) {
            // Destroy is deferred to the end of the frame, so the loadFloor call below still runs
            // in the duplicate's Awake and acts on the surviving Instance.
            Destroy(gameObject);
        }
        
        Instance.loadFloor();
        
        
    }

    private void Start() {
        // Runs once per LevelInfo, so these reset only when a new instance is created, for example
        // after actuallyDie or MenuNav.quitToMenu destroys the old one.
        playerHealth = maxHealth;
        forceBar = maxForceBar;
        SoundManager.Instance.playMusic(SoundManager.Music.dungeon2);
    }

    private void quitGame() {
        Application.Quit();
    }

    private void Update() {}

    /// <summary>
    /// Time.timeScale 0 freezes scaled time, physics and WaitForSeconds, while 1 resumes normal
    /// speed.
    /// </summary>
    protected void pause() {
        if (paused) {
            Time.timeScale = 0.0f;   
        } else {
            Time.timeScale = 1.0f;
        }
    }

    public void pauseGame() {
        paused = !paused;
        if (paused) {
            Time.timeScale = 0.0f;
            // GameObject.Find returns only active objects, so the hidden menu is reached through
            // Canvas with transform.Find; once shown it is active, and the plain Find on the other
            // branch can locate it.
            GameObject.Find("Canvas").transform.Find("PauseMenu").gameObject.SetActive(true);
            SoundManager.Instance.pauseMusic();
        } else {
            Time.timeScale = 1.0f;
            GameObject.Find("PauseMenu").SetActive(false);
            SoundManager.Instance.unpauseMusic();
        }
    }

    public bool getPaused() {
        return paused;
    }

    public void setPaused(bool p) {
        paused = p;
    }

    /// <summary>
    /// With factor 2, enemy speed, enemy bullet speed and enemy fire rate are halved. Player values
    /// are divided by factor/3, about 0.667, so they grow 1.5 times. At factor 3 player values stay
    /// unchanged. Bullets already in flight have their velocities rescaled the same way.
    /// </summary>
    public void activateSense(float factor, float time) {
        float playerEffect = 1.0f / 3.0f;

        // Snapshot taken before the change; deactivateSense uses it to measure how far to ease
        // back and to snap back at the end.
        float[] origValues = new float[] { enemySpeed, enemyBulletSpeed, bulletSpeed, enemyFireRate, playerSpeed, playerFireRate, 1.0f };
        
        enemySpeed /= factor;
        enemyBulletSpeed /= factor;
        bulletSpeed /= factor * playerEffect;
        enemyFireRate /= factor;
        playerSpeed /= factor * playerEffect;
        playerFireRate /= factor * playerEffect;
        SoundManager.Instance.Pitch /= factor;

        GameObject[] enemyBullets = GameObject.FindGameObjectsWithTag("EnemyProjectile");
        GameObject[] playerBullets = GameObject.FindGameObjectsWithTag("Projectile");

        foreach (GameObject e in enemyBullets) {
            e.GetComponent<Rigidbody2D>().velocity /= factor;
        }

        foreach (GameObject p in playerBullets) {
            p.GetComponent<Rigidbody2D>().velocity /= factor * playerEffect;
        }

        StartCoroutine(deactivateSense(factor, playerEffect, time, origValues));
    }

    /// <summary>
    /// Waits two thirds of time in scaled seconds, then spends time*20 frames adding 1/(time*20) of
    /// each gap per frame. factor/factorFull and playerFactor/playerFactorFull both reduce to that
    /// fraction. For example, time 3 waits 2 s, then adds 1/60 of the gap on each of 60 frames. The
    /// easing is counted in frames, so its length in seconds depends on frame rate.
    /// </summary>
    protected IEnumerator deactivateSense(float factorFull, float playerEffect, float time, float[] origValues) {
        yield return new WaitForSeconds(time * 2.0f / 3.0f);
        // Each gap is the snapshot minus the current slowed value. The pitch gap is 1 - 1/factor,
        // which returns pitch to 1 when it started at 1 and was divided by factor.
        float[] changeValues = new float[] { origValues[0] - enemySpeed, origValues[1] - enemyBulletSpeed, origValues[2] - bulletSpeed, 
            origValues[3] - enemyFireRate, origValues[4] - playerSpeed, origValues[5] - playerFireRate, 1.0f - (1.0f / factorFull) };
        
        float playerFactorFull = factorFull * playerEffect;
        float factor, playerFactor = 0;
        
        // A non-integer time*20 rounds the pass count up; for example, time 0.525 gives 10.5 and
        // therefore 11 passes. The assignments after the loop remove any overshoot or rounding.
        for (int i = 0; i < time * 20; i++) {
            factor = factorFull / (time * 20.0f);
            playerFactor = factor * playerEffect;
            
            enemySpeed += changeValues[0] * factor / factorFull;
            enemyBulletSpeed += changeValues[1] * factor / factorFull;
            bulletSpeed += changeValues[2] * playerFactor / playerFactorFull;
            enemyFireRate += changeValues[3] * factor / factorFull;
            playerSpeed += changeValues[4] * playerFactor / playerFactorFull;
            playerFireRate += changeValues[5] * playerFactor / playerFactorFull;
            SoundManager.Instance.Pitch += changeValues[6] * factor / factorFull;
        
            // Bullets are searched again every frame, so ones fired during the slowdown also get
            // the per-frame speed increments.
            GameObject[] enemyBullets = GameObject.FindGameObjectsWithTag("EnemyProjectile");
            GameObject[] playerBullets = GameObject.FindGameObjectsWithTag("Projectile");
        
            foreach (GameObject e in enemyBullets) {
                Vector2 direction = e.GetComponent<Rigidbody2D>().velocity.normalized;
                // Adds the per-frame share of the enemy bullet speed gap along each bullet's
                // current direction, keeping its heading.
                e.GetComponent<Rigidbody2D>().velocity += direction * changeValues[1] * factor / factorFull;
            }
        
            foreach (GameObject p in playerBullets) {
                Vector2 direction = p.GetComponent<Rigidbody2D>().velocity.normalized;
                p.GetComponent<Rigidbody2D>().velocity += direction * changeValues[2] * playerFactor / playerFactorFull;
            }        
        
            yield return null;
        }
        
        // Snaps every value to the exact snapshot and pitch to 1, whatever rounding the stepwise
        // increments left.
        enemySpeed = origValues[0];
        enemyBulletSpeed = origValues[1];
        bulletSpeed = origValues[2];
        enemyFireRate = origValues[3];
        playerSpeed = origValues[4];
        playerFireRate = origValues[5];
        SoundManager.Instance.Pitch = 1.0f;
    }

    public GameObject[] getEnemyPrefabs() {
        return enemyPrefabs;
    }

    public float getBarrelSpawnFactor() {
        return barrelSpawnFactor;
    }

    public float getEnemySpawnFactor() {
        return enemySpawnFactor;
    }

    public float getEnemySpread() {
        return enemySpread;
    }

    public float getEnemyFireRate() {
        return enemyFireRate;
    }

    public float getBulletSpeed() {
        return bulletSpeed;
    }

    public float getEnemyBulletSpeed() {
        return enemyBulletSpeed;
    }

    public float getEnemySight() {
        return enemySight;
    }

    public float getEnemySpeed() {
        return enemySpeed;
    }

    public float getPlayerSpeed() {
        return playerSpeed;
    }

    public float getPlayerFireRate() {
        return playerFireRate;
    }

    public int getPlayerHealth() {
        return playerHealth;
    }

    public int getMaxPlayerHealth() {
        return maxHealth;
    }

    public float getForceBar() {
        return forceBar;
    }

    public float getMaxForceBar() {
        return maxForceBar;
    }

    public float getFloor() {
        return floor;
    }

	public Tile getExitTile() {
        return exitTile;
    }

    public Tile getFloorTile() {
        return floorTile;
    }

    public Tile getWallTile() {
        return wallTile;
    }

    public Tile getMinimapTile() {
        return minimapTile;
    }

    public Tile getExitMinimapTile() {
        return exitMinimapTile;
    }

    public Font getFont() {
        return font;
    }

    public int getMaxRooms() {
        return maxRooms;
    }

    public void setMaxRoomsReached(bool newBool) {
        maxRoomsReached = newBool;
    }

    public bool getMaxRoomsReached() {
        return maxRoomsReached;
    }

    /// <summary>
    /// With forceBar 5, a request of 8 returns false, leaves the bar at 5 and flashes the ForceBar;
    /// a request of 3 leaves 2 and returns true.
    /// </summary>
    public bool useForce(float amount) {
        if (forceBar < amount) {
            blinkBar();
            return false;
        } else {
            forceBar -= amount;
            return true;
        }
    }

    /// <summary>
    /// Clamped so restoring never pushes the bar above maxForceBar.
    /// </summary>
    public void restoreForce(float amount) {
        forceBar += amount;
        if (forceBar > maxForceBar) {
            forceBar = maxForceBar;
        }
    }

    public void setGodMode() {
        maxHealth = 9999;
        playerHealth = 9999;
        maxForceBar = 9999;
        forceBar = 9999;
    }

    protected void blinkBar() {
        GameObject.Find("ForceBar").GetComponent<ForceBar>().flashRed();
    }

    public void takeDamage() {
        // Hits during the invincibility window are ignored entirely, with no sound and no health
        // loss.
        if (!isInvinc) {
            playerHealth--;
            SoundManager.Instance.playSound(SoundManager.Sound.playerHit, GameObject.Find("hero1").transform.position);
            // Only the hit that lands health exactly on 0 calls die; every other hit shakes the
            // screen and grants 1.5 seconds of invincibility.
            if (playerHealth == 0) {
                die();
            } else {
                ScreenShake.Instance.shake(3.0f, .3f);
                StartCoroutine(invincible(1.5f));
            }
        }
    }

    public void getHealed(int amount) {
        playerHealth += amount;
        if (playerHealth > maxHealth) {
            playerHealth = maxHealth;
        }
    }

    /// <summary>
    /// Toggles the player's sprite alpha every 0.1 s of scaled time until time has passed, and
    /// isInvinc blocks damage throughout. Alpha goes back to 1 only while the player is not
    /// vanished. At the end alpha is forced to 1 and the flag is cleared.
    /// </summary>
    protected IEnumerator invincible(float time) {
        float currTime = 0.0f;
        isInvinc = true;
        float interval = 0.1f;
        SpriteRenderer player = GameObject.Find("hero1").GetComponent<SpriteRenderer>();
        Color newColor = player.color;
        float nextInterval = 0;
        while (currTime < time) {
            currTime += Time.deltaTime;
            if (currTime > nextInterval) {
                nextInterval = currTime + interval;
                if (newColor.a == 0 && !GameObject.Find("hero1").GetComponent<PlayerController>().isVanished()) {
                    newColor.a = 1;
                } else {
                    newColor.a = 0;
                }
                player.color = newColor;
            }
            yield return null;
        }

        newColor.a = 1;
        player.color = newColor;
        isInvinc = false;
    }

    public void nextFloor() {
        paused = true;
        pause();

        // Uses integer division: with bossFloor 7 the miniboss comes on floor 3. After the
        // miniboss scene, onMinibossFloor is still true, so the next call takes the NEXT fade.
        if (floor == bossFloor / 2 && !onMinibossFloor) {
            GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(1.0f, 1.0f, "MINIBOSS");
        } else {
            GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(1.0f, .5f, "NEXT");
        }
    }

    /// <summary>
    /// Unfreezes time and clears both floor flags before loading, because timeScale and this
    /// object's state carry into the next scene.
    /// </summary>
    public virtual void actuallyNextFloor() {
        paused = false;
        pause();
        floor++;
        isInvinc = false;

        onMinibossFloor = false;
        onBossFloor = false;

        string sceneName = SceneManager.GetActiveScene().name;
        int spaceIndex = sceneName.IndexOf(" ");
        
        // The active scene name must contain a space, because Substring with IndexOf's -1 throws.
        // The text before the first space picks the scene, so a name like "Cave Miniboss" loads
        // "Cave Dungeon".
        string sceneNameTempl = sceneName.Substring(0, spaceIndex);
        SceneManager.LoadScene(sceneNameTempl + " Dungeon");
    }

    public virtual void actuallyLoadMiniboss() {
        paused = false;
        pause();
        isInvinc = false;

        onMinibossFloor = true;

        string sceneName = SceneManager.GetActiveScene().name;
        int spaceIndex = sceneName.IndexOf(" ");
        
        string sceneNameTempl = sceneName.Substring(0, spaceIndex);
        SceneManager.LoadScene(sceneNameTempl + " Miniboss");
    }

    protected void loadFloor() {
        // On a miniboss floor the fade starts without pausing, and actuallyLoadFloor returns
        // early, so time keeps running.
        if (onMinibossFloor) {
            GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(0.0f, 2.0f, "LOAD");
            return;
        }

        if (floor == 1) {
            // Floor 1 also plays the player's spawn-in effect alongside the fade.
            StartCoroutine(spawnIn());
        }
        
        paused = true;
        pause();
        GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(0.0f, 2.0f, "LOAD");
    }

	/// <summary>
	/// Hides the player and its child sprites and disables Shooting, then shows a spawn effect
	/// after 1.4 s. After a further 0.5 s it removes the effect and restores the player.
	/// </summary>
	private IEnumerator spawnIn() {
        SpriteRenderer player = GameObject.Find("hero1").GetComponent<SpriteRenderer>();
        player.GetComponent<Shooting>().enabled = false;

        Color color = player.color;
        color.a = 0.0f;
        player.color = color;
        // GetComponentsInChildren also returns the component on the player object itself, so the
        // player sprite is set again here along with its children.
        foreach (SpriteRenderer item in player.gameObject.GetComponentsInChildren(typeof(SpriteRenderer))) {
            Color itemColor = item.color;
            itemColor.a = 0.0f;
            item.color = itemColor;
        }

        // Realtime wait, because loadFloor has set timeScale to 0; a scaled WaitForSeconds would
        // not finish until the game unpaused.
        yield return new WaitForSecondsRealtime(1.4f);

        GameObject spawnEffect = Instantiate(spawnEffectPrefab, player.transform.position, Quaternion.identity);
        SoundManager.Instance.playSound(SoundManager.Sound.blink);

        yield return new WaitForSecondsRealtime(0.5f);
        
        Destroy(spawnEffect);

        player.GetComponent<Shooting>().enabled = true;
        
        color.a = 1.0f;
        player.color = color;
        foreach (SpriteRenderer item in player.gameObject.GetComponentsInChildren(typeof(SpriteRenderer))) {
            Color itemColor = item.color;
            itemColor.a = 1.0f;
            item.color = itemColor;
        }
    }

    public void actuallyLoadFloor() {
        if (onMinibossFloor) {
            return;
        }

        paused = false;
        pause();
        enemySpawnFactor = Mathf.Clamp01(enemySpawnFactor * 1.2f);
        // Grows the room limit by 20% plus one, truncated: 5 becomes 7, then 7 becomes 9, since
        // 8.4 truncates to 8.
        maxRooms = (int) (maxRooms * 1.2f) + 1;
    }

    protected void die() {
        paused = true;
        pause();
        GameObject.Find("FadeScreen").GetComponent<FadeScreen>().fadeScreen(1.0f, 1.5f, "DEATH");
    }

    /// <summary>
    /// Resets timeScale to 1, because it persists into the loaded scene. It then destroys the
    /// persistent object so the next run starts from a new LevelInfo whose Start refills health and
    /// force.
    /// </summary>
    public void actuallyDie() {
        paused = false;
        pause();

        Destroy(Instance.gameObject);
        Destroy(this.gameObject);
        SceneManager.LoadScene("Death");
        SoundManager.Instance.stopMusic();
    }
}
