/*
 * Runs the player's active abilities (recall, blink, hold-and-drag, push and the equipped weapon's
 * special) and keeps their HUD icons and cooldown counters in step. Each frame Update reads the
 * mouse in world space and ticks the blink and weapon cooldown displays. Then, if the player can
 * move, it handles dragging and takes at most one ability key press. The abilities charge the
 * LevelInfo force bar, and blink and recall run in two stages: an immediate vanish on the
 * PlayerController, then a coroutine that moves the player once the delay ends. Start must run
 * first, since it resolves the LevelInfo, PlayerController and icon children the other methods
 * use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Tilemaps;

public class Abilities : MonoBehaviour
{
    public Camera cam;
    protected Vector2 mousePos;
    /// <summary>
    /// Upper bound, in world units, on how far reBlink places the player from where they stood; it
    /// also sets the number of fallback steps, three per unit.
    /// </summary>
    protected int maxBlinkDist = 4;
    protected LevelInfo levelInfo;
    /// <summary>
    /// Base force price: blink pays it once, push and the weapon special pay twice it, and hold
    /// pays twice it per second (20 per second at the value 10).
    /// </summary>
    protected float forceCost = 10;
    private PlayerController playerController;

    [SerializeField]
    protected GameObject blinkEffectPrefab;

    [SerializeField]
    protected GameObject echoEffectPrefab;

    [SerializeField]
    protected GameObject reEchoEffectPrefab;

    [SerializeField]
    protected GameObject reverseBlinkEffectPrefab;

    [SerializeField]
    public float forceStrength;

    /// <summary>
    /// Minimum gap in seconds between replays of the hold icon animation while dragging continues.
    /// </summary>
    protected float abilityAnimationTimer = 0.5f;

    // For hold
    protected List<Rigidbody2D> dragging;

    [SerializeField]
    protected GameObject abilityIcons;

    // Animations
    protected Animator recallAbility;
    protected Animator blinkAbility;
    protected Animator holdAbility;
    protected Animator weaponAbility;

    // Animation
    protected float nextAbilityAnimation = 0;

    // Weapon Ability
    protected float nextWeaponAbilityUse = 0f;
    /// <summary>
    /// Copied from the current weapon on each use so the fill ratio in Update divides by that
    /// weapon's cooldown.
    /// </summary>
    protected float weaponAbilityCD;
    protected bool canUseWeaponAbility = true;
    protected GameObject weaponCooldown;
    protected GameObject weaponCooldownFill;

    // Blink
    protected float nextBlinkUse = 0f;
    protected float blinkCD = 5f;
    protected bool canUseBlink = true;
    protected GameObject blinkCooldown;
    protected GameObject blinkCooldownFill;

    // used in weapon ordering system
    public bool canUseRecall = true;
    public bool canUseHold = true;

    /// <summary>
    /// Icon children are found by exact name, so the hierarchy under abilityIcons must keep the
    /// names Recall/Blink/Hold/Weapon Ability, Cooldown and CooldownFill.
    /// </summary>
    void Start()
    {
        playerController = GetComponent<PlayerController>();
        dragging = new List<Rigidbody2D>();

        levelInfo = GameObject.FindGameObjectWithTag("LevelInfo").GetComponent<LevelInfo>();

        recallAbility = abilityIcons.transform.Find("Recall Ability").GetComponent<Animator>();
        blinkAbility = abilityIcons.transform.Find("Blink Ability").GetComponent<Animator>();
        holdAbility = abilityIcons.transform.Find("Hold Ability").GetComponent<Animator>();
        weaponAbility = abilityIcons.transform.Find("Weapon Ability").GetComponent<Animator>();

        weaponCooldown = weaponAbility.transform.Find("Cooldown").gameObject;
        weaponCooldownFill = weaponAbility.transform.Find("CooldownFill").gameObject;

        blinkCooldown = blinkAbility.transform.Find("Cooldown").gameObject;
        blinkCooldownFill = blinkAbility.transform.Find("CooldownFill").gameObject;
    }

    void Update()
    {
        if (levelInfo.getPaused())
        {
            return;
        }
        mousePos = cam.ScreenToWorldPoint(Input.mousePosition);

        // The counter shows remaining seconds rounded and the fill shrinks toward 0; e.g. 3.4 s
        // left of a 5 s cooldown shows "3" and a fill of 0.68. When time is up the else branch
        // re-enables the ability once, because activation sets the flag back to true.
        if (Time.time < nextWeaponAbilityUse)
        {
            weaponCooldown.GetComponent<UnityEngine.UI.Text>().text = Mathf.RoundToInt(nextWeaponAbilityUse - Time.time).ToString();
            weaponCooldownFill.GetComponent<UnityEngine.UI.Image>().fillAmount = (nextWeaponAbilityUse - Time.time) / weaponAbilityCD;
        } 
        else if (!canUseWeaponAbility)
        {
            activateWeaponAbility();
        }

        if (Time.time < nextBlinkUse)
        {
            blinkCooldown.GetComponent<UnityEngine.UI.Text>().text = Mathf.RoundToInt(nextBlinkUse - Time.time).ToString();
            blinkCooldownFill.GetComponent<UnityEngine.UI.Image>().fillAmount = (nextBlinkUse - Time.time) / blinkCD;
        } 
        else if (!canUseBlink)
        {
            activateBlink();
        }

        // Cooldowns above keep ticking while the player is frozen by blink or recall, but dragging
        // and ability keys are ignored.
        if (!playerController.isMobile())
        {
            return;
        }

        // World Manip
        if (Input.GetButtonUp("Fire2"))
        {
            // Releasing the button lets go of every held body; each keeps the last velocity it was
            // given.
            dragging.Clear();
        }

        if (Input.GetButton("Fire2"))
        {
            // DRAGGING
            for (int i = 0; i < dragging.Count; i++)
            {
                Vector2 moveDir = new Vector2(0, 0);

                try
                {
                    moveDir = mousePos - dragging[i].position;
                }
                catch (MissingReferenceException) // has been picked up and destroyed 
                {
                    // The entry stays in the list and is skipped again each frame until the list
                    // is cleared.
                    continue;
                }

                if (dragging[i].tag == "Enemy")
                {
                    // Every dragging frame re-immobilizes an enemy for forceStrength/1000 seconds
                    // (0.1 s at strength 100), so it stays pinned only while held.
                    dragging[i].GetComponent<Enemy>().immobilize(forceStrength / 1000);
                }

                float magnitude = moveDir.magnitude;
                moveDir.Normalize();
                // Pow(1, ...) is always 1, so each axis gets 0.3 * forceStrength^1.2 / mass *
                // min(distance², 3), clamped to ±40; at strength 100, mass 1 and distance 1 that
                // is about 75.4, clamped to 40, while distance 0.2 gives about 3.0, so bodies slow
                // as they reach the cursor.
                float dirX = Mathf.Clamp(0.3f * moveDir.x * Mathf.Pow(1, 1 / forceStrength) * Mathf.Pow(forceStrength, 1.2f) / 
                    dragging[i].mass * Mathf.Clamp(magnitude * magnitude, 0f, 3f), -40, 40);

                float dirY = Mathf.Clamp(0.3f * moveDir.y * Mathf.Pow(1, 1 / forceStrength) * Mathf.Pow(forceStrength, 1.2f) / 
                    dragging[i].mass * Mathf.Clamp(magnitude * magnitude, 0f, 3f), -40, 40);

                // Move
                dragging[i].velocity = new Vector2(dirX, dirY);
            }

            // Hold costs forceCost/0.5 per second scaled by frame time, about 0.32 per frame at 60
            // fps with forceCost 10; if the bar can't cover this frame, every held body is
            // dropped.
            if (levelInfo.getForceBar() < forceCost / 0.5f * Time.deltaTime)
            {
                dragging.Clear();
            }
            else if (dragging.Count > 0)
            {
                if (Time.time > nextAbilityAnimation)
                {
                    nextAbilityAnimation = Time.time + abilityAnimationTimer;
                    holdAbility.Play("abilityUse");
                }

                levelInfo.useForce(forceCost / 0.5f * Time.deltaTime);
                SoundManager.Instance.playSound(SoundManager.Sound.hold, mousePos);
            }

        }
        if(Input.GetKeyDown(KeyCode.I))
        {
            levelInfo.setGodMode();
        }

        // The else-if chain accepts one ability per frame, in the priority recall, weapon special,
        // hold, blink. Hold starts on the press frame after the drag loop above has already run,
        // so grabbed bodies first move on the next frame.
        if (Input.GetKeyDown(KeyCode.Alpha1) && canUseRecall)
        {
            echo();
        }
        else if (Input.GetKeyDown(KeyCode.Q) && canUseWeaponAbility)
        {
            useWeaponAbility();
        }
        else if (Input.GetButtonDown("Fire2") && canUseHold)
        {
            hold(mousePos);
        }
        else if (Input.GetKeyDown(KeyCode.F) && canUseBlink)
        {
            blink();
        }
    }

    /// <summary>
    /// Called from Update once the blink cooldown has elapsed; hides the counter and replays the
    /// icon animation as a ready cue.
    /// </summary>
    protected void activateBlink()
    {
        canUseBlink = true;
        blinkCooldown.SetActive(false);
        blinkCooldownFill.SetActive(false);
        blinkAbility.Play("abilityUse");
    }

    protected void activateWeaponAbility()
    {
        canUseWeaponAbility = true;
        weaponCooldown.SetActive(false);
        weaponCooldownFill.SetActive(false);
        weaponAbility.Play("abilityUse");
    }

    /// <summary>
    /// The weapon is re-read from FireObject's first child on each call, so it follows swaps made
    /// by Shooting.swapWeapon. If the 2*forceCost payment fails, nothing fires and no cooldown
    /// starts. The weapon's own cooldown is mirrored into nextWeaponAbilityUse and weaponAbilityCD
    /// so Update can draw it.
    /// </summary>
    protected void useWeaponAbility()
    {
        Weapon weapon = transform.Find("FireObject").GetChild(0).GetComponent<Weapon>();

        if(!canUseWeaponAbility)
        {
            return;
        }

        if (!levelInfo.useForce(forceCost * 2))
        {
            return;
        }

        weaponAbility.Play("abilityUse");
        weapon.uniqueAbility();
        weapon.nextUniqueAbilityUse = Time.time + weapon.uniqueAbilityCD;

        nextWeaponAbilityUse = weapon.nextUniqueAbilityUse;
        weaponAbilityCD = weapon.uniqueAbilityCD;
        weaponCooldown.SetActive(true);
        weaponCooldownFill.SetActive(true);
        canUseWeaponAbility = false;
    }

    /// <summary>
    /// Resetting nextWeaponAbilityUse to 0 ends any running countdown; if the previous weapon was
    /// still cooling down, the next Update sees canUseWeaponAbility false and re-enables the
    /// ability.
    /// </summary>
    public virtual void updateWeaponAbility(Sprite icon)
    {
        weaponAbility.transform.Find("Icon").GetComponent<UnityEngine.UI.Image>().sprite = icon;
        nextWeaponAbilityUse = 0;
    }

    /// <summary>
    /// Sends each Object or Enemy within forceStrength/300 of the cursor along the player-to-cursor
    /// direction at forceStrength/15, about radius 0.33 and speed 6.7 at strength 100. Force is
    /// charged once whenever the circle holds any collider, whatever its tag, and any current hold
    /// is released.
    /// </summary>
    private void push()
    {
        Collider2D[] colliders = Physics2D.OverlapCircleAll(mousePos, forceStrength/300);

        if(colliders.Length == 0)
        {
            return;
        }

        if (!levelInfo.useForce(forceCost * 2))
        {
            return;
        }

        foreach (Collider2D c in colliders)
        {
            if (c.gameObject.tag == "Object" || c.gameObject.tag == "Enemy")
            {
                SoundManager.Instance.playSound(SoundManager.Sound.hold, mousePos);
                Vector2 dir = mousePos - playerController.getPlayerPos();
                dir.Normalize();
                c.GetComponent<Rigidbody2D>().velocity = dir * forceStrength/15;
                
                if (c.tag == "Enemy")
                {
                    c.GetComponent<Enemy>().immobilize(forceStrength / 1000);
                }
            }
        }

        dragging.Clear();
    }

    private void heal() // Not Used
    {
        // Returns at full health before any force is spent; otherwise 5*forceCost buys 1 health.
        if (levelInfo.getPlayerHealth() == levelInfo.getMaxPlayerHealth())
        {
            return;
        }

        if (!levelInfo.useForce(forceCost * 5))
        {
            return;
        }

        SoundManager.Instance.playSound(SoundManager.Sound.heal, playerController.getPlayerPos());
        playerController.getHealed(1);
    }

    /// <summary>
    /// Charges one frame of hold cost up front, then adds the Rigidbody2D of each Object or Enemy
    /// collider within forceStrength/1000 of the cursor (0.1 units at strength 100). Update keeps
    /// charging and moving them while Fire2 stays down.
    /// </summary>
    protected void hold(Vector2 mousePos)
    {
        if(!levelInfo.useForce(forceCost / 0.5f * Time.deltaTime))
        {
            return;
        }

        Collider2D[] colliders = Physics2D.OverlapCircleAll(mousePos, forceStrength/1000);
        foreach (Collider2D c in colliders)
        {
            if (c.gameObject.tag == "Object" || c.gameObject.tag == "Enemy")
            {
                dragging.Add(c.gameObject.GetComponent<Rigidbody2D>());
            }
        }
    }

    /// <summary>
    /// Blocked during a fight. The player is frozen for 3 s and hidden for 2.6 s. reEcho moves them
    /// at 1 s and plays the arrival effect at 2.2 s, so they reappear 0.4 s after it. pos is (0,0),
    /// so the destination is the world origin.
    /// </summary>
    protected virtual void echo()
    {
        if (playerController.getIsFighting())
        {
            return;
        }

        recallAbility.Play("abilityUse");
        Vector2 pos = new Vector2(0, 0);
        playerController.immobilize(3);
        playerController.vanish(2.6f);
        Destroy(Instantiate(echoEffectPrefab, playerController.getPlayerPos() + new Vector2(0, 0.5f), Quaternion.identity), 1.2f);
        SoundManager.Instance.playSound(SoundManager.Sound.blink, playerController.getPlayerPos());
        StartCoroutine(reEcho(pos, 1f, 1.2f));
    }

    /// <summary>
    /// The camera threshold is saved and set to 0 for the time seconds after the jump, then
    /// restored. The arrival effect and sound are placed at fixed points near the origin.
    /// </summary>
    protected virtual IEnumerator reEcho(Vector2 pos, float delay, float time)
    {
        yield return new WaitForSeconds(delay);
        CameraTarget cam = GameObject.Find("CameraPos").GetComponent<CameraTarget>();
        float threshold = cam.threshold;
        cam.setThreshold(0);
        playerController.changePos(pos);
        yield return new WaitForSeconds(time);
        cam.setThreshold(threshold);
        GameObject effect = Instantiate(reEchoEffectPrefab, new Vector2(0, 0.3f), Quaternion.identity);

        SoundManager.Instance.playSound(SoundManager.Sound.blink, new Vector2(0, 0));
        Destroy(effect, 0.6f);
    }

    /// <summary>
    /// Pays forceCost and starts the 5 s cooldown before the jump is known to land, so a failed
    /// landing still costs both. The player is frozen for 1.3 s and hidden for 1 s, nearby combat
    /// is dropped, and reBlink picks the destination when hiding ends.
    /// </summary>
    protected virtual void blink()
    {
        if (!levelInfo.useForce(forceCost))
        {
            return;
        }

        blinkAbility.Play("abilityUse");
        nextBlinkUse = Time.time + blinkCD;
        blinkCooldown.SetActive(true);
        blinkCooldownFill.SetActive(true);
        canUseBlink = false;

        Vector2 originBackup = playerController.getPlayerPos();
        float delay = 1f;
        SoundManager.Instance.playSound(SoundManager.Sound.blink, originBackup);
        playerController.immobilize(delay + 0.3f);
        playerController.vanish(delay);
        dropAggro();
        Destroy(Instantiate(blinkEffectPrefab, originBackup + new Vector2(0, 0.25f), Quaternion.identity), 0.6f);
        StartCoroutine(reBlink(delay));
    }

    protected virtual IEnumerator reBlink(float time)
    {
        yield return new WaitForSeconds(time);

        // The target is read from the mouse at landing time rather than when F was pressed, so the
        // player can steer while hidden.
        Vector2 pos = cam.ScreenToWorldPoint(Input.mousePosition);
        Vector2 posBackup = playerController.getPlayerPos();
        Vector2 dir = pos - posBackup;

        Vector2 currPos = pos;

        // Example: a cursor 10 units right of the player gives a first candidate 4 units right.
        if(dir.magnitude > maxBlinkDist)
        {
            currPos = dir.normalized * maxBlinkDist + posBackup;
        }

        bool canBlink = false;
        bool corridor = false;

        // Up to maxBlinkDist*3 = 12 candidates, each 1/3 unit closer along dir; starting 4 units
        // out, the last one tried is about 0.33 units out. If none is accepted, the player stays
        // put.
        int count = maxBlinkDist * 3;

        while (!canBlink && count > 0)
        {
            foreach (Transform tilemap in GameObject.Find("Grid").transform)
            {
                Tilemap map = tilemap.GetComponent<Tilemap>();
                Tile tile = map.GetTile<Tile>(map.WorldToCell(currPos));

                if(tile == null)
                {
                    continue;
                }

                // A candidate is accepted by a floor tile, any tile whose name starts with
                // "floor", or the exit tile on any tilemap under Grid.
                if (tile.name == levelInfo.getFloorTile().name || tile.name.Substring(0, 5) == "floor" || tile.name == levelInfo.getExitTile().name)
                {
                    canBlink = true;
                    break;
                }
                else
                {
                    // Otherwise, child tilemaps tagged Corridor are checked. They accept floor
                    // tiles but not the exit, and mark the landing as a corridor.
                    foreach (Transform tilemap2 in tilemap)
                    {
                        if (tilemap2.tag == "Corridor")
                        {
                            Tilemap map2 = tilemap2.GetComponent<Tilemap>();
                            Tile tile2 = map2.GetTile<Tile>(map2.WorldToCell(currPos));

                            if (tile2 == null)
                            {
                                continue;
                            }

                            if (tile2.name == levelInfo.getFloorTile().name || tile2.name.Substring(0, 5) == "floor")
                            {
                                canBlink = true;
                                corridor = true;
                                break;
                            }
                        }
                    }
                }
            }
            count--;
            if (!canBlink)
            {
                currPos = currPos - dir.normalized/3;
            }
        }

        // A corridor landing is refused during a fight; the effect and sound below still play at
        // the refused spot.
        if(corridor && playerController.getIsFighting())
        {
            canBlink = false;
        }

        if (canBlink)
        {
            playerController.changePos(currPos);
        }
        Destroy(Instantiate(reverseBlinkEffectPrefab, currPos + new Vector2(0, 0.25f), Quaternion.identity), 0.3f);
        SoundManager.Instance.playSound(SoundManager.Sound.blink, currPos);
    }

    /// <summary>
    /// Finds the first collider named BattleGround within 1 unit of the player and calls its
    /// dropAggro; with none in range nothing changes.
    /// </summary>
    protected void dropAggro()
    {
        // if he is in combat, finish combat
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, 1f);

        foreach (Collider2D c in colliders)
        {
            if(c.name == "BattleGround")
            {
                c.GetComponent<BattleGround>().dropAggro();
                break;
            }
        }
    }
}
