using System.Collections;
using UnityEngine;

// movement responsiveness control script
public class TutorialController : PlayerController {
    private float xMove;
    private float yMove;
    private Vector2 mousePos;
    private Vector2 movement;
    private bool mobile = true; // flag for whether the player can move or not
    private float nextMobileTime;
    private bool vanished;
    private bool isFighting;        // keeps track of whether the player is fighting an enemy

    public Rigidbody2D player;  // the player
    public Camera cam;
    private Animator animator;
    private TutorialManager levelInfo;

    // initial set up
    void Start () {
        player = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        levelInfo = TutorialManager.TutInstance;
    }

    // update is called once every frame
    void Update () {

        // Read before the pause check, so the pause keys still work while paused.
        if (Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Escape)) {
            levelInfo.pauseGame();
        }
        if (levelInfo.getPaused()) {
            return;
        }

        // see the mouse position, so the character knows where to aim
        mousePos = cam.ScreenToWorldPoint(Input.mousePosition);

        // if the player isn't allowed to move, he shouldn't walk
        if (!levelInfo.isPlayerMobile()) {
            // The manager's lock and the local immobilize timer both stop walking by zeroing
            // movement.
            movement = Vector2.zero;
            animator.SetFloat("speed", movement.magnitude);
            return;
        } else if (!mobile){
            if (Time.time > nextMobileTime) {
                mobile = true;
            } else {
                movement = Vector2.zero;
                animator.SetFloat("speed", movement.magnitude);
                return;
            }
        }
        
        // set the animator values for actual movement
        if (Mathf.Abs(movement.normalized.x) <= 0.5) {
            animator.SetFloat("moveX", 0);
        } else if (movement.normalized.x > 0) {
            animator.SetFloat("moveX", 1);
        }  else if (movement.normalized.x < 0) {
            animator.SetFloat("moveX", -1);
        }

        // set the animator values for actual movement
        if (Mathf.Abs(movement.normalized.y) <= 0.1) {
            animator.SetFloat("moveY", 0);
        } else if (movement.normalized.y > 0) {
            animator.SetFloat("moveY", 1);
        } else if (movement.normalized.y < 0) {
            animator.SetFloat("moveY", -1);
        }

        animator.SetFloat("speed", movement.magnitude);

        // get the keys that the user inputs
        if ((Input.GetKey(KeyCode.RightArrow)) || (Input.GetKey(KeyCode.D))) {
            xMove = 1f;
        }
        else if ((Input.GetKey(KeyCode.LeftArrow)) || (Input.GetKey(KeyCode.A))) {
            xMove = -1f;
        } else {
            xMove = 0;
        }

        if ((Input.GetKey(KeyCode.UpArrow)) || (Input.GetKey(KeyCode.W))) {
            yMove = 1f;
        } else if ((Input.GetKey(KeyCode.DownArrow)) || (Input.GetKey(KeyCode.S))) {
            yMove = -1f;
        } else {
            yMove = 0;
        }

        // store the movement
        movement = new Vector2(xMove, yMove);
    }

    void OnCollisionEnter2D(Collision2D collision) {

    }
    // the rest of these methods handles the teleport and echo abilities
    public override void getHit() {
        if (!vanished) {
            // Damage is ignored while vanished.
            levelInfo.takeDamage();
        }
    }
    public void getHealed(int amount) {
        levelInfo.getHealed(amount);
    }

    // simple get methods
    public Vector2 getPlayerPos() {
        return player.transform.position;
    }
    public void changePos(Vector2 pos) {
        player.transform.position = pos;
    }

    // immobilize function
    public void immobilize(float time) {
        mobile = false;
        nextMobileTime = Time.time + time;
    }

    // get whether the player is vanished or not
    public bool isVanished() {
        return vanished;
    }

    public bool getIsFighting() {
        return isFighting;
    }
    public void setIsFighting(bool fight) {
        isFighting = fight;
    }

    // vanish the player for a set amount of seconds
    public void vanish(float time) {
        // set values
        vanished = true;
        SpriteRenderer sp = GetComponent<SpriteRenderer>();
        // Enemy sight rays skip this layer, so the player can't be seen while vanished.
        gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

        foreach (CircleCollider2D col in GetComponents<CircleCollider2D>()) {
            col.enabled = false;
        }
        
        // go invisible and make the bullet stuff disappear
        Color invi = sp.color;
        invi.a = 0f;
        sp.color = invi;
        // The list includes the player's own renderer along with child sprites such as the weapon.
        foreach (SpriteRenderer child in GetComponentsInChildren(typeof(SpriteRenderer))) {
            Color inv = child.color;
            inv.a = 0f;
            child.color = inv;
        }

        // make it appear soon
        StartCoroutine(reappear(time));
    }
    /// <summary>
    /// Each vanish starts its own coroutine, so with overlapping vanishes the earliest to finish
    /// brings the player back.
    /// </summary>
    IEnumerator reappear(float time) {
        yield return new WaitForSeconds(time);

        // reset the original values
        gameObject.SetActive(true);
        // Sets the layer to Default and alpha to 1 no matter what they were before the vanish.
        gameObject.layer = LayerMask.NameToLayer("Default");

        foreach (CircleCollider2D col in GetComponents<CircleCollider2D>()) {
            col.enabled = true;
        }

        vanished = false;
        SpriteRenderer sp = GetComponent<SpriteRenderer>();
        
        // bring back the sprites
        Color op = sp.color;
        op.a = 1f;
        sp.color = op;
        foreach (SpriteRenderer child in GetComponentsInChildren(typeof(SpriteRenderer))) {
            Color opa = child.color;
            opa.a = 1f;
            child.color = opa;
        }
    }
    // the flag for whether the player is mobile or not
    public bool isMobile() {
        return mobile;
    }

    // every fixed update
    private void FixedUpdate() {

        // proceed based on stuff
        if (levelInfo.getPaused()) {
            return;
        }

        // Unless the manager allows looking while immobile, aiming and movement both stop.
        if (!levelInfo.isPlayerMobile() && !levelInfo.canPlayerLookWhileImmobile()) {
            player.velocity = Vector2.zero;
            return;
        }

        // point the tool attached to the player towards the mouse
        Vector2 difference = mousePos - player.position;
        float faceAngle = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg - 90;
        Transform fireObject = player.transform.Find("FireObject");

        // flip the player position so it is drawn below/above accordingly
        if (Mathf.Abs(faceAngle) < 90) {
            // Pointing into the upper half places the tool at z 1, otherwise at z -1, so it is
            // drawn behind or in front of the player.
            fireObject.position = new Vector3(fireObject.position.x, fireObject.position.y, 1);
        } else {
            fireObject.position = new Vector3(fireObject.position.x, fireObject.position.y, -1);
        }

        // flip the player's gun so it appears above when looking up, below when looking down
        if ((faceAngle < 0) && (faceAngle > -180)) {
            // Angles between -180 and 0 point to the player's right, which keeps the sprite
            // unflipped.
            fireObject.localScale = new Vector3(1, 1, 1);
        } else {
            fireObject.localScale = new Vector3(-1, 1, 1);
        }

        // change values of the faceDirection
        changeFaceDir(faceAngle);

        // rotate the object holding the fire rotation point as if it were around the player
        fireObject.RotateAround(player.transform.position, Vector3.forward, faceAngle - fireObject.eulerAngles.z);



        // if the player is immobile, make sure his velocity is 0
        if (!levelInfo.isPlayerMobile()) {
            player.velocity = Vector2.zero;
            return;
        }

        // move the player
        movement.Normalize();
        // Scaled by the fixed step, so getPlayerSpeed is per second of physics time divided down.
        player.velocity = new Vector2(movement.x * levelInfo.getPlayerSpeed(), movement.y * levelInfo.getPlayerSpeed()) * Time.deltaTime;

        if (player.velocity.magnitude > 0.5f) {
            SoundManager.Instance.playSound(SoundManager.Sound.step1, player.position);
        }
    }

    // used for deciding the direction the player is facing
    public void changeFaceDir(float angle) {
        // Angles here lie in (-270, 90]: up gives 1, right (-90) gives 2, down (-180) gives 3,
        // left (90) gives 0.5.
        float dir = 3;
        if (angle > 30) {
            dir = 0.5f;
        } else if (Mathf.Abs(angle) <= 30) {
            dir = 1;
        } else if (angle > -90) {
            dir = 1.5f;
        } else if (angle > -150) {
            dir = 2;
        } else if (angle > -210) {
            dir = 3;
        } else {
            dir = 0;
        }
        animator.SetFloat("faceDir", dir);
    }
}
