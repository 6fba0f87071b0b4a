using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Tilemaps;


public class TutorialAbilities : Abilities
{
    TutorialController tutController;
    // initial set up..
    void Start()
    {
        dragging = new List<Rigidbody2D>();
        levelInfo = LevelInfo.Instance;
        // grabbing all ability icons UI
        tutController = GetComponent<TutorialController>();
        recallAbility = abilityIcons.transform.Find("Recall Ability").GetComponent<Animator>();
        blinkAbility = abilityIcons.transform.Find("Blink Ability").GetComponent<Animator>();
        holdAbility = abilityIcons.transform.Find("Hold Ability").GetComponent<Animator>();
        weaponAbility =  abilityIcons.transform.Find("Weapon Ability").GetComponent<Animator>();

        weaponCooldown = weaponAbility.transform.Find("Cooldown").gameObject;
        weaponCooldownFill = weaponAbility.transform.Find("CooldownFill").gameObject;

        blinkCooldown = blinkAbility.transform.Find("Cooldown").gameObject;
        blinkCooldownFill = blinkAbility.transform.Find("CooldownFill").gameObject;

        blinkCD = 3.0f;
    }

    // update is called once every frame
    void Update()
    {

        // if the screen is paused, the player shouldn't have any control
        if (levelInfo.getPaused()){
            return;
        }

        // if weapon ability is under cooldown, update cooldown
        if (Time.time < nextWeaponAbilityUse) {   
            // Whole seconds left are shown rounded, so 2.4 s reads "2"; the fill drops from 1 to 0
            // over weaponAbilityCD.
            weaponCooldown.GetComponent<Text>().text = Mathf.RoundToInt(nextWeaponAbilityUse - Time.time).ToString();
            weaponCooldownFill.GetComponent<Image>().fillAmount = (nextWeaponAbilityUse - Time.time) / weaponAbilityCD;

        // enable the Weapon Ability
        } else if (!canUseWeaponAbility) {     
            // Runs only once the cooldown has passed and the ability is still locked, so
            // activation happens a single time per cooldown.
            activateWeaponAbility();
        } 

        // if blink ability is under cooldown, update cooldown
        if (Time.time < nextBlinkUse) {
            blinkCooldown.GetComponent<Text>().text = Mathf.RoundToInt(nextBlinkUse - Time.time).ToString();
            blinkCooldownFill.GetComponent<Image>().fillAmount = (nextBlinkUse - Time.time)/blinkCD;

        // enable the Blink Ability
        } else if (!canUseBlink && TutorialManager.TutInstance.canPlayerTeleport()) {     
            activateBlink();
        }

        
        // see the position of the cursor
        mousePos = cam.ScreenToWorldPoint(Input.mousePosition);

        // when the right click is released, the player isn't dragging anything
        if (Input.GetButtonUp("Fire2")){
            // Cleared before the drag block below, so nothing is pushed on the frame the button is
            // released.
            dragging.Clear();
        }


        // dragging action
        if (Input.GetButton("Fire2") && TutorialManager.TutInstance.canPlayerDrag()) {

            // drag every stored enemy
            for (int i = 0; i < dragging.Count; i++) {

                // store the mouse direction
                Vector2 mouseDir = new Vector2(0,0);

                // A destroyed body throws on access; it is skipped here but stays in the list
                // until the button is released.
                try {
                    mouseDir = mousePos - dragging[i].position;
                }
                catch (MissingReferenceException) {
                    continue;
                }

                // stop dragging enemies
                Rigidbody2D body = dragging[i];
                // Enemies get this frame's push and are then dropped from the list; i-- keeps the
                // next entry from being skipped.
                if (body.tag == "Enemy") {
                    dragging.RemoveAt(i--);
                }

                // store the distance and normalize the direction
                float magni = mouseDir.magnitude;
                mouseDir.Normalize();

                // calculate the amount of force to push an enemy based on distance, the amount of force stored in holding, and the weight of the enemy
                float xForce = Mathf.Clamp(0.3f * mouseDir.x * Mathf.Pow(1,(1/forceStrength)) * Mathf.Pow(forceStrength,1.2f) / body.mass * Mathf.Clamp(magni*magni, 0, 3), -40, 40);
                float yForce = Mathf.Clamp(0.3f * mouseDir.y * Mathf.Pow(1,(1/forceStrength)) * Mathf.Pow(forceStrength,1.2f) / body.mass * Mathf.Clamp(magni*magni, 0, 3), -40, 40);

                // move enemies to the mouse position
                body.velocity = new Vector2(xForce, yForce);
            }


            // play the ability holding sound and animation as long as you're holding something
            if (dragging.Count > 0) {
                // The animation restarts at most once every abilityAnimationTimer seconds, but the
                // hold sound is requested every frame.
                if (Time.time > nextAbilityAnimation) {
                    nextAbilityAnimation = Time.time + abilityAnimationTimer;
                    holdAbility.Play("abilityUse");
                }
                SoundManager.Instance.playSound(SoundManager.Sound.hold, mousePos);
            }
        }


        // based on input and cooldowns, allow the player to do the corresponding ability
        if (Input.GetKeyDown(KeyCode.Alpha1) && TutorialManager.TutInstance.canPlayerTeleport() && canUseRecall) {
            // The else-if chain fires at most one of recall, blink or weapon per frame.
            echo();
        } else if (Input.GetKeyDown(KeyCode.F) && TutorialManager.TutInstance.canPlayerTeleport() && canUseBlink) {
            blink();
        } else if (Input.GetKeyDown(KeyCode.Q) && TutorialManager.TutInstance.canPlayerWeaponAbility() && canUseWeaponAbility){
            useWeaponAbility();
        }
        // on right click, find an enemy and store it in dragging
        if (Input.GetButtonDown("Fire2") && TutorialManager.TutInstance.canPlayerDrag()) {
            // Runs after the drag block, so bodies picked here are first pushed on the next frame.
            hold(mousePos);
        }
    }

    // start the UI buttons
    public void allowDragging() {
        holdAbility.gameObject.SetActive(true);
    }
    public void allowTeleporting() {
        blinkAbility.gameObject.SetActive(true);
    }
    public void allowRecalling() {
        recallAbility.gameObject.SetActive(true);
    }
    public void allowWeaponAbility() {
        weaponAbility.gameObject.SetActive(true);
    }

    // change the weapon ability
    public override void updateWeaponAbility(Sprite sp) {
        // if youren't allowed to use the weapon ability, quit
        if (!TutorialManager.TutInstance.canPlayerWeaponAbility()) {
            return;
        }
        // update the icon
        weaponAbility.transform.Find("Icon").GetComponent<Image>().sprite = sp;
        // don't allow cooldown
        nextWeaponAbilityUse = 0;
    }

    // create the clone whilst the player vanishes
    protected override void echo() {
        // play animation
        recallAbility.Play("abilityUse");

        // Never changed, so recall always sends the player to the world origin.
        Vector2 clonePos = new Vector2(0,0);

        // immobilize player, vanish player for 2.6s, reappear at the static position with delay of 1 second
        tutController.immobilize(3.0f);
        tutController.vanish(2.6f);

        // create a pouring back effect, then destroy that effect 1.2s later
        Object.Destroy(Object.Instantiate(echoEffectPrefab, this.transform.position + new Vector3(0,0.5f,0), Quaternion.identity), 1.2f);
        // play teleport sound
        SoundManager.Instance.playSound(SoundManager.Sound.blink, this.transform.position);

        // start the co-routine
        StartCoroutine(reEcho(clonePos, 1.0f, 1.2f));
    }

    // the co-routine for echo
    protected override IEnumerator reEcho(Vector2 pos, float delay, float time) {

        // delay the reappear of the clone
        yield return new WaitForSeconds(delay);
        CameraTarget cam = GameObject.Find("CameraPos").GetComponent<CameraTarget>();
        // The current threshold is saved so it can be restored once the reappear wait ends.
        float threshold = cam.threshold;
        cam.setThreshold(0);
        // move the player to the clone position
        tutController.changePos(pos);

        // wait for the player to reappear
        yield return new WaitForSeconds(time);
        cam.setThreshold(threshold);
        // create a cloning pouring effect for the cloning
        GameObject goCreate = Object.Instantiate(reEchoEffectPrefab, new Vector2(0,0.3f), Quaternion.identity);
        // play the sound of teleport
        SoundManager.Instance.playSound(SoundManager.Sound.blink, new Vector2(0,0));

        // destroy pouring effect
        Object.Destroy(goCreate, 0.6f);
    }

    // blink to the mouse position
    protected override void blink() {
        
        // play animation
        blinkAbility.Play("abilityUse");
        
        // begin cooldown
        nextBlinkUse = Time.time + blinkCD;
        // Both cooldown objects are shown here; Update then refreshes them each frame until
        // nextBlinkUse.
        blinkCooldown.SetActive(true);
        blinkCooldownFill.SetActive(true);
        canUseBlink = false;

        Vector2 nowPos = this.transform.position;
        float delay = 1.0f;

        // play the sound of teleport
        SoundManager.Instance.playSound(SoundManager.Sound.blink, nowPos);

        // make the player vanish from the original position
        tutController.immobilize(delay + 0.3f);
        tutController.vanish(delay);
        
        // spawn a cool effect
        GameObject goCreate = Object.Instantiate(blinkEffectPrefab, nowPos + new Vector2(0, 0.25f), Quaternion.identity);
        Object.Destroy(goCreate, 0.6f);
        // start the co-routine
        StartCoroutine(reBlink(delay));
    }

    // co-routine for the blink
    protected override IEnumerator reBlink(float time) {

        // delay until the vanish time is over
        yield return new WaitForSeconds(time);

        // save the current mouse position
        Vector2 mouse = cam.ScreenToWorldPoint(Input.mousePosition);
        // Read after the wait, so the mouse position at reappear time sets the destination, not
        // the one at key press.
        Vector2 nowPos = tutController.getPlayerPos();

        // calculate the distance from the player's position to the mouse for blink
        Vector2 blinkDir = mouse - nowPos;
        Vector2 newPos = mouse;

        // set the distance to the max
        if (blinkDir.magnitude > maxBlinkDist) {
            // Caps the jump at maxBlinkDist along the same direction.
            newPos = blinkDir.normalized * maxBlinkDist + nowPos;
        }

        // return the player to the mouse side of the wall
        bool destSet = false;
        bool corridor = false;
        // Each step moves back 1/3 unit toward the player, so maxBlinkDist*3 steps cover the whole
        // capped jump (e.g. 5 gives 15 steps).
        int interval = maxBlinkDist*3;
        while(!destSet && interval > 0) {
            foreach (Transform child in GameObject.Find("Grid").transform) {
                Tilemap layer = child.GetComponent<Tilemap>();
                Tile newTile = layer.GetTile<Tile>(layer.WorldToCell(newPos));
                if (newTile != null) {
                    string tileName = newTile.name;
                    // A tile counts as a landing spot if its name starts with "floor" or it is the
                    // tutorial's floor tile.
                    if ((tileName.Substring(0,5) == "floor") || (tileName == TutorialManager.TutInstance.getFloorTile().name)) {
                        destSet = true;
                        break;
                    } else if (child.name.Substring(0,3) == "Cor") {
                        // Any non-floor tile seen on a "Cor" layer during the search cancels the
                        // whole blink below.
                        corridor = true;
                    }
                }
            }
            interval--;
            if (!destSet) {
                // Steps back toward the player until a floor tile is found or the steps run out.
                newPos = newPos - blinkDir.normalized/3;
            }
        }
        if (corridor) {
            destSet = false;
        }
        if (destSet) {
            // Without a valid landing spot the player stays where they vanished, yet the effect
            // and sound still play at newPos.
            tutController.changePos(newPos);
        } 

        // create a reverse cool effect
        GameObject goCreate = Object.Instantiate(reverseBlinkEffectPrefab, newPos + new Vector2(0, 0.25f), Quaternion.identity);
        Object.Destroy(goCreate, 0.3f);
        SoundManager.Instance.playSound(SoundManager.Sound.blink, newPos);
    }
}
