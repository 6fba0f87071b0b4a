/*
 * Moves the player from keyboard input, aims the FireObject child at the mouse and feeds the
 * animator movement and facing values. Update gathers input and stops early when the player is
 * frozen or the game is paused. FixedUpdate turns the stored movement into velocity and rotates
 * the weapon. Other scripts drive the mobile, vanished and isFighting state through immobilize,
 * vanish and setIsFighting.
 */
using System.Collections;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    private float xMove, yMove;
    private Vector2 mousePos;
    private Vector2 movement;
    public Rigidbody2D player;

    //Camera
    public Camera cam;

    private LevelInfo levelInfo;
    private Animator animator;

    private bool mobile = true;
    private bool vanished = false;
    /// <summary>
    /// Time.time at which the player may move again; -1 means frozen until mobilize is called.
    /// </summary>
    private float nextMobileTime = 0;
    private bool isFighting = false;


    // Use this for initialization
    void Start()
    {
        player = GetComponent<Rigidbody2D>();
        levelInfo = GameObject.FindGameObjectWithTag("LevelInfo").GetComponent<LevelInfo>();
        animator = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // The pause key is read before the mobility check, so pausing works while frozen.
        if (Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Escape))
        {
            levelInfo.pauseGame();
        }

        if (!mobile)
        {
            if(nextMobileTime == -1)
            {
                movement = Vector2.zero;
                animator.SetFloat("speed", movement.magnitude);
                return;
            }

            if(Time.time > nextMobileTime)
            {
                mobile = true;
            }
            else
            {
                movement = Vector2.zero;
                animator.SetFloat("speed", movement.magnitude);
                return;
            }
        }

        if (levelInfo.getPaused())
        {
            animator.SetFloat("speed", 0f);
            // -209 falls in the (-210, -150] band of changeFaceDir, so a paused player is set to
            // faceDir 3.
            changeFaceDir(-209f);
            return;
        }

        // Right wins over left, and up over down, when both keys are held.
        if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
        {
            xMove = 1;
        }
        else if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
        {
            xMove = -1;
        }
        else
        {
            xMove = 0f;
        }
        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
        {
            yMove = 1;
        }
        else if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
        {
            yMove = -1;
        }
        else
        {
            yMove = 0f;
        }

        mousePos = cam.ScreenToWorldPoint(Input.mousePosition);
        // A diagonal normalizes to about 0.707 per axis, which passes both the 0.5 horizontal and
        // 0.1 vertical thresholds, so moveX and moveY are both set.
        movement = new Vector2(xMove, yMove);

        //Animator
        if (Mathf.Abs(movement.normalized.x) <= 0.5)
        {
            animator.SetFloat("moveX", 0);
        }
        else if (movement.normalized.x > 0)
        {
            animator.SetFloat("moveX", 1);
        }
        else if (movement.normalized.x < 0)
        {
            animator.SetFloat("moveX", -1);
        }
        if (Mathf.Abs(movement.normalized.y) <= 0.1)
        {
            animator.SetFloat("moveY", 0);
        }
        else if (movement.normalized.y > 0)
        {
            animator.SetFloat("moveY", 1);
        }
        else if (movement.normalized.y < 0)
        {
            animator.SetFloat("moveY", -1);
        }
        animator.SetFloat("speed", movement.magnitude);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        
    }

    /// <summary>
    /// Damage is ignored while vanished.
    /// </summary>
    public virtual void getHit()
    {
        if (!vanished)
        {
            levelInfo.takeDamage();
        }
    }

    public void getHealed(int amount)
    {
        levelInfo.getHealed(amount);
    }

    public Vector2 getPlayerPos()
    {
        return player.transform.position;
    }

    public void changePos(Vector2 pos)
    {
        player.transform.position = pos;
    }

    /// <summary>
    /// -1 freezes indefinitely; any other value freezes until now + time. A later call overwrites
    /// an earlier one, even a shorter one.
    /// </summary>
    public void immobilize(float time)
    {
        mobile = false;
        if(time == -1)
        {
            nextMobileTime = -1;
            return;
        }
        nextMobileTime = Time.time + time;
    }

    public void mobilize()
    {
        mobile = true;
        nextMobileTime = 0;
    }

    public bool isVanished()
    {
        return vanished;
    }

    public bool getIsFighting()
    {
        return isFighting;
    }

    public void setIsFighting(bool fight)
    {
        isFighting = fight;
    }

    /// <summary>
    /// Hides the player by moving it to the Ignore Raycast layer, disabling its circle colliders
    /// and zeroing alpha on its own and child sprites. Each call starts its own reappear, so with
    /// overlapping calls the first timer to finish restores visibility.
    /// </summary>
    public void vanish(float time)
    {
        vanished = true;
        SpriteRenderer r = GetComponent<SpriteRenderer>();
        gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        foreach(CircleCollider2D c in GetComponents<CircleCollider2D>())
        {
            c.enabled = false;
        }
        Color tmp = r.color;
        tmp.a = 0f;
        r.color = tmp;
        foreach (SpriteRenderer sp in GetComponentsInChildren(typeof(SpriteRenderer)))
        {
            Color tmp2 = sp.color;
            tmp2.a = 0f;
            sp.color = tmp2;
        }
        StartCoroutine(reappear(time));
    }

    /// <summary>
    /// Reverses vanish after time seconds and puts the object on the Default layer, whatever layer
    /// it had before.
    /// </summary>
    private IEnumerator reappear(float time)
    {
        yield return new WaitForSeconds(time);
        gameObject.SetActive(true);
        gameObject.layer = LayerMask.NameToLayer("Default");
        foreach (CircleCollider2D c in GetComponents<CircleCollider2D>())
        {
            c.enabled = true;
        }
        vanished = false;
        SpriteRenderer r = GetComponent<SpriteRenderer>();
        Color tmp = r.color;
        tmp.a = 1f;
        r.color = tmp;
        foreach (SpriteRenderer sp in GetComponentsInChildren(typeof(SpriteRenderer)))
        {
            Color tmp2 = sp.color;
            tmp2.a = 1f;
            sp.color = tmp2;
        }
    }

    public bool isMobile()
    {
        return mobile;
    }

    // Physics
    void FixedUpdate()
    {
        if (levelInfo.getPaused())
        {
            return;
        }
        /// Normalize movement
        movement.Normalize();

        /// Movement
        player.velocity = new Vector2(movement.x * levelInfo.getPlayerSpeed(), movement.y * levelInfo.getPlayerSpeed()) * Time.deltaTime;

        // Inside FixedUpdate, Time.deltaTime is the fixed step, so speed is playerSpeed times the
        // step, e.g. 300 * 0.02 = 6 units/s; the step sound plays while that exceeds 0.5.
        if (player.velocity.magnitude > 0.5f)
        {
            SoundManager.Instance.playSound(SoundManager.Sound.step1, player.position);
        }

        /// Aim
        Vector2 aimDir = mousePos - player.position;
        // Subtracting 90 makes 0 mean aiming straight up, so angle lies in (-270, 90]: aiming
        // right gives -90 and aiming left gives 90.
        float angle = Mathf.Atan2(aimDir.y, aimDir.x) * Mathf.Rad2Deg - 90f;

        Transform fireObj = player.transform.Find("FireObject");

        // Change Z position of Fire so it will be behind weapon when aiming down
        if (Mathf.Abs(angle) < 90)
            fireObj.position = new Vector3(fireObj.position.x, fireObj.position.y, 1);
        else
            fireObj.position = new Vector3(fireObj.position.x, fireObj.position.y, -1);

        // Flip sprite depending on Aiming Facing direction
        if (angle < 0 && angle > -180)
        {
            // Angles in (-180, 0) aim into the right half and keep normal scale; all others mirror
            // the weapon.
            fireObj.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            fireObj.localScale = new Vector3(-1, 1, 1);
        }

        // Animator
        changeFaceDir(angle);
        
        // Rotate around player the fire object is a child object of the player
        fireObj.RotateAround(player.transform.position, Vector3.forward, angle - fireObj.eulerAngles.z);
        
    }

    /// <summary>
    /// Maps aim angle to faceDir bands: above 30 gives 0.5, within ±30 gives 1, down to -90 gives
    /// 1.5, down to -150 gives 2, down to -210 gives 3, and below that 0; aiming right (-90) lands
    /// in the 2 band.
    /// </summary>
    private void changeFaceDir(float angle)
    {
        float faceDir = 3;
        if (angle > 30)
        {
            faceDir = 0.5f;
        }
        else if (Mathf.Abs(angle) <= 30)
        {
            faceDir = 1f;
        }
        else if (angle > -90)
        {
            faceDir = 1.5f;
        }
        else if (angle > -150)
        {
            faceDir = 2f;
        }
        else if (angle > -210)
        {
            faceDir = 3;
        }
        else
        {
            faceDir = 0;
        }
        animator.SetFloat("faceDir", faceDir);
    }
}
