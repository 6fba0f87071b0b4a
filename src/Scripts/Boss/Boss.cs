using UnityEngine;

// A generic boss script
// An enemy that has a lot of health and has different methods
public abstract class Boss : Enemy
{
    // every boss will have a limit for the time it takes to change behaviour
    protected float[] actionChangeLimits = {10f, 15f};
    protected float nextActionChange; // time when behaviour should change

    // abstract because behaviour changes differ for subclasses
    // changes state and behaviour
    protected abstract void changeAction(string newState);

    // inherited abstract, but no different stats for boss enemies
    // the bosses will have the stats set in LevelInfo
    protected override void setIndValues()
    {
    }

    /// <summary>
    /// setIndValues runs after enemy is assigned because subclasses find child objects through it.
    /// queriesStartInColliders is a global Physics2D setting, so it affects every query in the
    /// scene, not only this boss's sight ray.
    /// </summary>
    private void Start()
    {
        // turn off raycast from within collider
        Physics2D.queriesStartInColliders = false;

        // find pools for bullets and handler for level info, like stats
        bulletPool = BulletPool.Instance;
        levelInfo = LevelInfo.Instance;

        enemy = GetComponent<Rigidbody2D>(); // find enemy

        // find objects needed for enemy function
        aimObject = enemy.transform.Find("FireObject");
        // A Player-tagged object must exist when the boss starts.
        player = GameObject.FindGameObjectWithTag("Player").transform;

        enemySight = levelInfo.getEnemySight();

        setIndValues();

        animator = GetComponent<Animator>(); // find animator
        faceDir = 3f; // default force enemies to face the player
        changeFaceDir(90f); // default force enemies to face the player
        patrolDir = new Vector2(0, 0);

        // Bosses start in ALERT, standing still and facing the player until nextAlertTime passes,
        // then they switch to DEFAULT.
        state = "ALERT";

        blasterAnimator = transform.Find("FireObject").Find("Weapon").GetComponent<Animator>(); // get animator for the weapon animation
        
        // initialize speed history to -1
        // a value less than 0 means it hasn't been initialized
        // see description for speedHistory in Enemy.cs
        for (int i = 0; i < speedHistory.Length; i++)
        {
            speedHistory[i] = -1f;
        }
    }

    // sets basic behaviour for boss
    protected virtual void defaultAction(RaycastHit2D sight)
    {
        // if time interval has passed and player in sight
        if (Time.time >= nextFireTime && sight.collider.gameObject.tag == "Player")
        {
            shoot(); // shoot
            // The delay is 1 / (indFireRate × level fire rate); for example 2 and 1.5 give one
            // third of a second.
            nextFireTime = Time.time + 1 / (indFireRate * levelInfo.getEnemyFireRate()); // reset fire delay
        }
        // It moves whether or not the player is visible.
        move(); // move to position
    }

    protected override void alertAction(RaycastHit2D sight)
    {
        changeFaceDir(angle); // enemy looks at player
        // Velocity is zeroed every physics step while alert, so nothing else can move it during
        // this state.
        enemy.velocity = new Vector2(0f, 0f); // enemy stays still
        
        if (Time.time > nextAlertTime) // if enemy should stop being alert
        {
            // Bosses leave ALERT for DEFAULT, not for a chase state.
            state = "DEFAULT";                                         // let enemy go back to their function 
        }
    }

    // Update is called once per frame
    void Update()
    {
        // the boss shouldn't do anything if the game is paused or the boss is dying
        if (levelInfo.getPaused() || dying)
            return;
        
        // wait until boss is "alive"
        // this is just to let the player get into position for the boss fight after the dialogue
        if (!mobile)
        {
            // when it's time, get active
            if (Time.time > nextMobile)
            {
                // The path is computed once, at the moment the boss becomes mobile.
                mobile = true;
                // update its path so it heads toward the player
                nextPathUpdate = Time.time + 1f / pathUpdateSpeed;
                path = Pathfinding.Instance.findVectorPath(transform.position, playerPos, true);
                currNode = 0;
            }
            else
            {
                // as long as boss isn't alive, don't move
                animator.SetFloat("speed", 0f); // do NOT MOVE
                // Returning here also skips the animator updates below, so the boss stays idle.
                return;
            }
        }

        // This is checked after the mobile timer, so the boss can become mobile during dialogue
        // but does nothing until the dialogue has ended.
        if (!MinibossManager.Instance.started) // if dialogue hasn't ended
            return; // enemy doesn't do anything

        // if boss has been in patrol mode too long, let it go ALERT!!
        if (Time.time > timeUntilAlert && state == "PATROL")
        {
            state = "ALERT";
            // ALERT lasts alertTime seconds from this point.
            nextAlertTime = alertTime + Time.time;
            GameObject alertParticle = Instantiate(alertEffectPrefab, enemy.position, Quaternion.identity); // Paint bang on enemy to show they go ALERT!!
            // Parented so the mark follows the boss; it sits 1 unit above and is removed after 1
            // s.
            alertParticle.transform.SetParent(this.transform);
            alertParticle.transform.position += new Vector3(0f, 1f, 0f);
            Destroy(alertParticle, 1f);
        }

        // send velocity direction to animations
        // let the animator handle the facing direction stuff

        // mostly vertical movement, no horizontal direction
        if (Mathf.Abs(enemy.velocity.normalized.x) <= 0.5)
            animator.SetFloat("moveX", 0f);

        // moving right
        else if (enemy.velocity.normalized.x > 0)
            animator.SetFloat("moveX", 1f);

        // moving left
        else if (enemy.velocity.normalized.x < 0)
            animator.SetFloat("moveX", -1);

        // mostly horizontal movement, no vertical direction
        if (Mathf.Abs(enemy.velocity.normalized.y) <= 0.1)
            animator.SetFloat("moveY", 0f);

        // moving up
        else if (enemy.velocity.normalized.y > 0)
            animator.SetFloat("moveY", 1f);

        // moving down
        else if (enemy.velocity.normalized.y < 0)
            animator.SetFloat("moveY", -1);

        // send faceDir to animation base state
        animator.SetFloat("faceDir", faceDir);

        // send average speed to animation base state
        animator.SetFloat("speed", Mathf.Abs(enemy.velocity.magnitude));
    }

    void FixedUpdate()
    {
        // do nothing if paused or dying
        if (levelInfo.getPaused() || dying || !mobile)
            return;

        if (!MinibossManager.Instance.started) // if dialogue hasn't ended
            return; // enemy doesn't do anything

        // The angle below is 0 when the player is straight up, -90 to the right, 90 to the left
        // and -180 below, so it spans -270..90.
        playerPos = player.position;

        // direction from enemy to player
        lookDir = playerPos - enemy.position;

        // angle of look
        angle = Mathf.Atan2(lookDir.y, lookDir.x) * Mathf.Rad2Deg - 90f;

        // The range is unlimited, so walls count as hits too; turning off queriesStartInColliders
        // keeps the boss's own colliders from being hit.
        RaycastHit2D sight = Physics2D.Raycast(enemy.transform.position, lookDir, Mathf.Infinity); // raycast sight for attack purpose

        doBehaviour(sight); // act on raycast
    }

    /// <summary>
    /// States other than ALERT and DEFAULT do nothing here; subclasses override this to add their
    /// own.
    /// </summary>
    protected virtual void doBehaviour(RaycastHit2D sight)
    {
        if (state == "ALERT")
        {
            alertAction(sight);
        }
        else if (state == "DEFAULT")
        {
            defaultAction(sight);
        }
    }

    // same functionality as dropping aggro for Enemy, but as the bosses have diffent movement options, it overrides dropAggro
    public override void dropAggro()
    {
        state = "ALERT"; // go to alert state
        // Unlike the normal ALERT entry, this always lasts a fixed 2 s.
        nextAlertTime = Time.time + 2f; // stays in alert and stops moving for only 2 seconds
    }

    // set health on minibossmanager load
    public void setHealth(int newHealth)
    {
        // Only sets the value; the health GUI is not updated here.
        health = newHealth;
    }

    // bosses cannot be knockedback. This prevents player from hitting boss into a wall
    public override void knockback(Vector2 force)
    {

    }

    // bosses can't an have additional added damage due to the health bar GUI
    public override void getHit(int amount = 1, bool byPlayer = true)
    {
        // Health changes for any amount, but a zero or negative amount skips the GUI update, the
        // sounds and the death check.
        health -= amount;
        if (amount > 0)
        {
            MinibossManager.Instance.setEnemyHealth(health); // update miniboss health GUI

            if (byPlayer)
            {
                // get angry when player hits
                levelInfo.restoreForce(1f);
                // A hit by the player forces a path refresh toward the last known playerPos.
                nextPathUpdate = Time.time + 1f / pathUpdateSpeed;
                path = Pathfinding.Instance.findVectorPath(transform.position, playerPos, true);
                currNode = 0;
            }

            if (health <= 0)
            {
                dying = true; // trigger animation
                SoundManager.Instance.playSound(SoundManager.Sound.dying, transform.position); // trigger sound

                if (byPlayer)
                {
                    // A kill by the player restores 100 on top of the 1 from the hit.
                    levelInfo.restoreForce(100f);
                }

                // turn off colliders
                // the reason why the boss has two colliders is to fix some problems
                // involving the box collider not wanting to slide past the map collider
                // and the circle collider preventing this issue
                foreach (CircleCollider2D cc in GetComponents<CircleCollider2D>())
                    cc.enabled = false;
                // With colliders off, the dying boss neither blocks anything nor takes more hits
                // during the 0.8 s before destruction.
                foreach (BoxCollider2D bc in GetComponents<BoxCollider2D>())
                    bc.enabled = false;

                MinibossManager.Instance.setDefeated(true); // set to defeated in MinibossManager
                // CancelInvoke only stops Invoke calls on this component; running coroutines keep
                // going.
                CancelInvoke(); // cancel whatever it was doing (heavily recommended)
                // Destruction waits 0.8 s so the dying animation can play.
                Destroy(gameObject, 0.8f);
                animator.Play("st_dying"); // trigger animation
            }
            else
                SoundManager.Instance.playSound(SoundManager.Sound.hit, transform.position); // hurt sound if not dead yet
        }
    }
}
