using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Basic enemy class
/// </summary>
public abstract class Enemy : MonoBehaviour
{
    // Bullet pool for shooting things
    protected BulletPool bulletPool;

    // Get player
    protected Transform player;

    // Get game stuff
    protected LevelInfo levelInfo;

    // enemy's rigidbody
    protected Rigidbody2D enemy;

    // Blaster effect prefab
    public GameObject blasterEffectPrefab;

    // Alert effect prefab
    public GameObject alertEffectPrefab;

    // time enemy stays in ALERT before going to CHASE
    protected float alertTime = 1f;

    // position of player
    protected Vector2 playerPos;

    // player location vs. enemy location
    protected Vector2 lookDir;

    // Object that will indicate which way enemy is facing for shooting
    protected Transform aimObject;

    // rotation of that object
    protected float angle;

    // blaster animator
    protected Animator blasterAnimator;

    // Animates the enemy
    protected Animator animator;

    // how many pixels out in any direction he sees
    protected float enemySight;

    // current health that was set to the enemies initial health
    protected int health;

    // enemy's fire rate cooldown
    protected float nextFireTime;

    // time the enemy goes from ALERT to CHASE
    protected float nextAlertTime;

    // time until enemy can move
    protected float nextMobile;

    // can enemy move or not
    protected bool mobile = true; 

    // sprite direction
    protected float faceDir;

    // state of the enemy AI
    protected string state;

    // enemy's patrol direction
    protected Vector2 patrolDir;

    // enemy's patrol time
    protected float patrolTime;

    // individual sight variable
    protected float indSight;

    // individual fire rate variable
    protected float indFireRate;

    // individual bullet speed variable
    protected float indBulletSpeed;

    // individual speed variable
    protected float indSpeed;

    // individual max health variable
    protected int indHealth;

    // individual spread variable
    protected float indSpread;

    // individual weapon name for animator
    protected string weaponName;

    // sets the individual enemy's variables based on subclasses
    protected abstract void setIndValues();

    // enemy's difficulty rating from 1 - 10
    [SerializeField]
    protected float difficulty;

    // so that enemy doesn't shoot while dying
    protected bool dying;

    public float Difficulty
    {
        get { return difficulty; }
        set { difficulty = value; }
    }

    /// <summary>
    /// Sets instance variables
    /// </summary>
    void Start()
    {
        // so that raycasts don't detect themselves
        Physics2D.queriesStartInColliders = false;

        // get bullet pool
        bulletPool = BulletPool.Instance;

        // get levelInfo
        levelInfo = LevelInfo.Instance;

        // get rigidbody
        enemy = GetComponent<Rigidbody2D>();

        // rotation for faceObject
        aimObject = enemy.transform.Find("FireObject");

        // get player object
        player = GameObject.FindGameObjectWithTag("Player").transform;

        // set sight based on level information
        enemySight = levelInfo.getEnemySight();

        // set individual values
        setIndValues();
        // Must come after setIndValues(), because the subclass fills indHealth there.
        health = indHealth;

        // animator
        animator = GetComponent<Animator>();

        // face horizontal
        faceDir = 3;

        // changefacedir
        changeFaceDir(90);

        // no patrol direction yet
        patrolDir = new Vector2(0, 0);

        // set initial state
        state = "PATROL";

        // The prefab needs a child path FireObject/Weapon with an Animator. Transform.Find returns
        // null when a child is missing, and the chained call then throws.
        blasterAnimator = transform.Find("FireObject").Find("Weapon").GetComponent<Animator>();

        // initialize speedhistory
        for(int i = 0; i < speedHistory.Length; i++){
            // -1 marks a slot that has never held a real speed. move() will not treat the enemy as
            // stuck until every slot in the history has been filled.
            speedHistory[i] = -1;
        }

        // Turns the 10 s duration into an absolute time. For example, spawning at Time.time 3
        // gives 13, after which a still-patrolling enemy turns ALERT on its own.
        timeUntilAlert += Time.time;
    }

    /// <summary>
    /// Action to perform when in PATROL state
    /// </summary>
    protected virtual void patrolAction(RaycastHit2D sight){
        // if theyve gone long enough on a path
        if(Time.time  >  patrolTime){
            // set the next time they will choose a new patrol direction
            float rand = Random.Range(4f, 10f);
            // patrolTime is an absolute time, 4 to 10 s from now. The integer Random.Range below
            // excludes its upper bound, so each axis is -1, 0 or 1.
            patrolTime = Time.time + rand;
            // set new direction
            // choose from among -1, 0, or 1 for x and y
            patrolDir = new Vector2(Random.Range(-1, 2), Random.Range(-1, 2));
            // Normalizing makes a diagonal such as (1,1) become (0.707, 0.707), so it moves at the
            // same speed as a straight direction. A (0,0) pick stays zero.
            patrolDir.Normalize();
            // set angle of sight
            angle = Mathf.Atan2(patrolDir.y, patrolDir.x) * Mathf.Rad2Deg - 90f;
            // The -90 offset makes 0 mean "up": right gives -90, down -180, and left 90 or -270.
            changeFaceDir(angle);
            // set velocity
            enemy.velocity = new Vector2(patrolDir.x * levelInfo.getEnemySpeed(), patrolDir.y * levelInfo.getEnemySpeed()) * indSpeed
                * Time.deltaTime;
        }
        // Velocity below 20% of the patrol speed means the enemy is blocked or drew (0,0). Zeroing
        // patrolTime forces a new direction on the next step.
        if(enemy.velocity.magnitude < levelInfo.getEnemySpeed() * 0.2f * indSpeed * Time.deltaTime){
            patrolTime = 0;
        }
        else{
            enemy.velocity = new Vector2(patrolDir.x * levelInfo.getEnemySpeed(), patrolDir.y * levelInfo.getEnemySpeed()) * indSpeed
                * Time.deltaTime;
            }

        
        // if the player is seen
        if(sight.collider != null && sight.collider.gameObject.tag == "Player" && sight.distance <= enemySight * indSight){
            // change state to ALERT
            state = "ALERT";
            // Absolute time when alertAction hands over to CHASE.
            nextAlertTime = alertTime + Time.time;

            // instantiate alert effect
            GameObject alert = Instantiate(alertEffectPrefab, enemy.position, Quaternion.identity);
            // Parenting makes the effect follow the enemy. It sits 1 unit above the enemy and is
            // removed after 1 s.
            alert.transform.SetParent(gameObject.transform);
            alert.transform.position += new Vector3(0f, 1f, 0f);
            Destroy(alert, 1f);
        }
    }

    // time until a patrolling enemy becomes alert on its own
    protected float timeUntilAlert = 10f;

    /// <summary>
    /// Action to perform when in CHASE state
    /// </summary>
    protected virtual void chaseAction(RaycastHit2D sight){
        // change face direction
        changeFaceDir(angle);
        // shoot at player
        if(Time.time >= nextFireTime && sight.collider.gameObject.tag == "Player"){
            // Cooldown example: indFireRate 8 with a level fire rate of 1 gives 1/8 = 0.125 s
            // between shots.
            shoot();
            // set next time they can fire
            nextFireTime = Time.time + 1f/(indFireRate * levelInfo.getEnemyFireRate());
        }
        // move toward player
        move();
    }

    /// <summary>
    /// Needs to be overwritten in children classes- what it should dO
    /// when its in ALERT state because sight will be defferent (like minigun trooper)
    /// </summary>
    protected virtual void alertAction(RaycastHit2D sight)
    {
        changeFaceDir(angle);

        // Velocity is zeroed on every step, so the enemy stands still for the whole alert delay.
        enemy.velocity = new Vector2 (0f, 0f);

        if (Time.time > nextAlertTime)
        {
            state = "CHASE";
        }
    }

    /// <summary>
    /// Control enemy behavior
    /// </summary>
    void FixedUpdate()
    {
        // don't do anything if its paused or dying or immobilized
        if(levelInfo.getPaused() || dying || !mobile){
            // Immobilized enemies skip AI here. Update() is what sets mobile back to true.
            return;
        }

        // if game didn't start, return
        if(!transform.parent.GetComponent<BattleGround>().getStarted()){
            // The parent must carry a BattleGround. No AI runs until that BattleGround reports
            // started.
            return;
        }

        // get position of ours and player
        playerPos = player.position;

        // look at direction
        lookDir = playerPos - enemy.position;

        // angle of between them
        angle = Mathf.Atan2(lookDir.y, lookDir.x) * Mathf.Rad2Deg - 90f;

        // set sight direction
        RaycastHit2D sight = Physics2D.Raycast(enemy.transform.position, lookDir, Mathf.Infinity, ~(1 << 2));

        // perform state behavior
        // if PATROL state, traverse the level and look for player
        if (state == "PATROL"){
            // The ray uses mask ~(1 << 2), which excludes layer 2, Unity's built-in Ignore Raycast
            // layer.
            patrolAction(sight);
        }
        // if CHASE, move toward player
        else if (state == "CHASE"){
            chaseAction(sight);
        }
        // if ALERT state, don't move, and wait to go into chase mode
        else if (state == "ALERT")
        {
            alertAction(sight);
        }
    }

    // mobility setting
    protected float pathUpdateSpeed = 1f; 

    // storage of previous speeds to determine if object is stuck
    protected float[] speedHistory = new float[10];

    /// <summary>
    /// Control what sprite enemy is using based on speed (animation) and location/danger
    /// </summary>
    void Update()
    {
        // don't do anything if its paused or dying or immobilized
        if(levelInfo.getPaused() || dying){
            return;
        }

        // check to see if they are within area or in map
        checkLocation();

        // set object animator variable
        if(!mobile){
            if(Time.time > nextMobile){
                mobile = true;
                // When immobilization ends, the path is rebuilt at once and the periodic refresh
                // is pushed a full interval out.
                nextPathUpdate = Time.time + 1f / pathUpdateSpeed;
                path = Pathfinding.Instance.findVectorPath(transform.position, playerPos, true);
                currNode = 0;
            }
            else{
                // stand still while immobilized
                animator.SetFloat("speed", 0f);
                // Returning here also skips the auto-alert timer and the movement animation
                // values.
                return;
            }
        }

        // if game didn't start, return
        if(!transform.parent.GetComponent<BattleGround>().getStarted()){
            return;
        }

        // if they've gone long enough without being aggressive
        if(Time.time > timeUntilAlert && state == "PATROL"){
            // change state to ALERT
            state = "ALERT";
            // Same alert sequence as spotting the player, but triggered by time alone.
            nextAlertTime = alertTime + Time.time;

            // instantiate alert effect
            GameObject alert = Instantiate(alertEffectPrefab, enemy.position, Quaternion.identity);
            alert.transform.SetParent(gameObject.transform);
            alert.transform.position += new Vector3(0f, 1f, 0f);
            Destroy(alert, 1f);
        }
        
        // Animation string sets moveX and moveY- anything absurdly low won't be considered moving
        if(Mathf.Abs(enemy.velocity.normalized.x) <= 0.5){
            // The horizontal dead zone (0.5) is wider than the vertical one (0.1). For example, a
            // direction at 60 degrees has x = 0.5, which gives moveX 0 and moveY 1.
            animator.SetFloat("moveX", 0);
        }
        else if(enemy.velocity.normalized.x > 0){
            animator.SetFloat("moveX", 1);
        }
        else if(enemy.velocity.normalized.x < 0){
            animator.SetFloat("moveX", -1);
        }

        if(Mathf.Abs(enemy.velocity.normalized.y) <= 0.1){
            animator.SetFloat("moveY", 0);
        }
        else if(enemy.velocity.normalized.y > 0){
            animator.SetFloat("moveY", 1);
        }
        else if(enemy.velocity.normalized.y < 0){
            animator.SetFloat("moveY", -1);
        }
        // magnitude of velocity to allow them to idle
        animator.SetFloat("faceDir", faceDir);
        animator.SetFloat("speed", Mathf.Abs(enemy.velocity.magnitude));

    }

    /// <summary>
    /// change where gun and sprite are facing based on angle
    /// </summary>
    /// <param name="angle">Angle of which enemy is facing</param>
    protected virtual void changeFaceDir(float angle){
        // flip faceObject
        if(Mathf.Abs(angle) < 90){
            // Only z changes here: 1 while |angle| < 90 (aiming upward), otherwise -1.
            aimObject.position = new Vector3(aimObject.position.x, aimObject.position.y, 1f);
        }
        else{
            aimObject.position = new Vector3(aimObject.position.x, aimObject.position.y, -1f);
        }

        // flip gun around
        if(angle < 0 && angle > -180){
            // An angle in (-180, 0) is the right half, so the gun keeps its normal scale. Aiming
            // left mirrors it on x.
            aimObject.localScale = new Vector3(1f, 1f, 1f);
        }
        else{
            aimObject.localScale = new Vector3(-1f, 1f, 1f);
        }

        // direction of face to set animation
        if(angle > 30){
            // Buckets over the (-270, 90] range this class produces: above 30 gives 0.5, within 30
            // of up gives 1, down to -90 gives 1.5, down to -150 gives 2, down to -210 gives 3,
            // and the rest gives 0.
            faceDir = 0.5f;
        }
        else if(Mathf.Abs(angle) <= 30){
            faceDir = 1;
        }
        else if(angle > -90){
            faceDir = 1.5f;
        }
        else if(angle > -150){
            faceDir = 2;
        }
        else if(angle > -210){
            faceDir = 3;
        }
        else{
            faceDir = 0;
        }

        // set fireobject orientation
        aimObject.RotateAround(enemy.transform.position, Vector3.forward, angle - aimObject.eulerAngles.z);

    }

    /// <summary>
    /// Generate bullet using bulletPool, patter depends on subclass
    /// </summary>
    protected virtual void shoot(){

        // How much more inaccuracy from level information
        float randAmount = Mathf.Clamp(levelInfo.getEnemySpread(), 0f, 1f) * indSpread;
        // Random spread bullets
        float randomRotate = (Random.value - 0.5f) * randAmount * 90; // 0 if perfect

        // Quaternion multiplication acts similar to angle addition
        Quaternion rotation = new Quaternion();
        // The offset lies within ±45 × randAmount degrees. For example, a level spread of 1 and
        // indSpread 2 allow up to ±90.
        rotation.eulerAngles = aimObject.eulerAngles + new Vector3(0, 0, randomRotate);

        // spawn bullet
        bulletPool.spawnFromPool("EnemyBullet", aimObject.position, levelInfo.getEnemyBulletSpeed() * indBulletSpeed, rotation);

        // instantiate blaster effect
        GameObject blast = Instantiate(blasterEffectPrefab, aimObject.position, aimObject.rotation);
        blast.transform.Rotate(new Vector3(0f, 0f, 90f));
        // The effect is turned 90 degrees and nudged off the muzzle. It only lives for 0.15 s.
        blast.transform.position += blast.transform.up * -0.1f + blast.transform.right * 0.2f;
        Destroy(blast, 0.15f);

        // play blaster animation
        blasterAnimator.Play(weaponName);

        // play shoot sound
        SoundManager.Instance.playSound(SoundManager.Sound.enemyLaser, transform.position);
    }

    // to calculate enemy's next step
    protected List<Vector2> path;

    // current node for path
    protected int currNode;

    // next update to pathfinding
    protected float nextPathUpdate;

    /// <summary>
    /// Move object toward player based on pathfinding
    /// </summary>
    protected virtual void move(){
        // The path is refreshed every 1/pathUpdateSpeed seconds (1 s by default), whether or not
        // the old one is finished.
        if(Time.time >= nextPathUpdate){
            nextPathUpdate = Time.time + 1f / pathUpdateSpeed;
            path = Pathfinding.Instance.findVectorPath(transform.position, playerPos, true);
            currNode = 0;
        }
        
        // if we finish the path, just have the next path ready
        if(path != null && currNode == path.Count){
            path = Pathfinding.Instance.findVectorPath(transform.position, playerPos, true);
            currNode = 0;

        }
        
        // go toward player based on pathfinding
        if(path != null){
            // An empty list happens when start and end share a cell and ignoreStart removed the
            // only node.
            if(path.Count < 1){
                return;
            }
            // to check if player disappeared? Just to be safe
            if(path == null){
                return;
            }
            // findVectorPath gives cell corners from CellToWorld. The +0.5 below aims at the
            // centre only for unit-sized cells.
            Vector2 targetPos = path[currNode];

            // make it roughly the center based on grid asset
            targetPos += new Vector2(0.5f, 0.5f);
            Vector2 distance = enemy.position - targetPos;
            // Snap when closer than 1/60 of one step's travel, then advance to the next node.
            if(distance.magnitude <= levelInfo.getEnemySpeed() * indSpeed * Time.deltaTime / 60){
                enemy.position = targetPos;
                currNode++;
                return;
            }
            else{
                // set recent speeds
                speedHistory[0] = enemy.velocity.magnitude;
                enemy.velocity = ((targetPos) - enemy.position).normalized * levelInfo.getEnemySpeed() * indSpeed * Time.deltaTime;
            }
            
            // calculate speed
            float speed = speedHistory[0];
            bool haveNegative = false;
            // shift speed history
            for(int i = speedHistory.Length - 1; i >= 1; i--){
                speed += speedHistory[i];
                if(speedHistory[i] == -1){
                    haveNegative = true;
                }
                speedHistory[i] = speedHistory[i-1];
            }

            // A total under 1 across 10 filled slots is treated as stuck. The replan keeps the
            // start cell (false), so the enemy first heads back to its own cell centre.
            if(speed > -1 && speed < 1 && !haveNegative){
                path = Pathfinding.Instance.findVectorPath(transform.position, playerPos, false);
                nextPathUpdate = Time.time + 1f / pathUpdateSpeed;
                currNode = 0;
            }
        }
    }

    // walls hurt the enemy, the enemy hurts the player
    protected void OnCollisionEnter2D(Collision2D collision){

        // if enemy collides with wall, take some damage
        if(collision.gameObject.tag == "Object" || collision.gameObject.tag == "Map"){
            // Damage is relative speed / 30, truncated. For example, 75 gives 2, and anything
            // under 30 gives 0, which getHit ignores.
            getHit((int)(collision.relativeVelocity.magnitude / 30), true);
        }
        else if(collision.gameObject.tag == "Player" && !dying){
            collision.gameObject.GetComponent<PlayerController>().getHit();
        }
    }

    /// <summary>
    /// Push enemy with a given velocity
    /// </summary>
    public virtual void knockback(Vector2 force){
        enemy.velocity = force;
    }

    /// <summary>
    /// Hit an enemy with a certain amount of damage
    /// </summary>
    public virtual void getHit(int amount = 1, bool byPlayer = true){
        // Only a positive amount triggers effects. A negative amount raises health silently.
        health -= amount;
        if(amount > 0){
            // not allow to shoot during flip
            dying = true;
            if(byPlayer){
                // The player regains 3 force per hit, plus 5 more on a kill.
                levelInfo.restoreForce(3);
                if(state == "PATROL"){
                    state = "CHASE";
                }
                // immediately start after player
                nextPathUpdate = Time.time + 1f / pathUpdateSpeed;
                path = Pathfinding.Instance.findVectorPath(transform.position, playerPos, true);
                currNode = 0;
            }
            // flip sprite back to normal when looking back
            if(faceDir <= 0.5){
                // flipX is set only when faceDir ≤ 0.5. flipBack clears it 0.5 s later.
                enemy.GetComponent<SpriteRenderer>().flipX = true;
            }

            if(health <= 0){
                // death sound
                SoundManager.Instance.playSound(SoundManager.Sound.dying, transform.position);
                if(byPlayer){
                    levelInfo.restoreForce(5);
                }

                // disable spawn area item
                transform.parent.GetComponent<BattleGround>().removeEnemy(gameObject);

                // disable colliders, then destroy
                CircleCollider2D[] circles = GetComponents<CircleCollider2D>();
                BoxCollider2D[] boxes = GetComponents<BoxCollider2D>();

                foreach(CircleCollider2D c in circles){
                    c.enabled = false;
                }

                foreach(BoxCollider2D b in boxes){
                    b.enabled = false;
                }

                // This cancels the pending stopDying and flipBack, so dying stays true until the
                // object is destroyed 0.8 s later.
                CancelInvoke();
                Destroy(gameObject, 0.8f);
                animator.Play("st_dying");
            }
            else{
                // hit sound
                SoundManager.Instance.playSound(SoundManager.Sound.hit, transform.position);
                Invoke("flipBack", 0.5f);
                Invoke("stopDying", 0.2f);
                animator.Play("st_hurt");
            }
        }
    }

    /// <summary>
    /// Reset dying to false
    /// </summary>
    protected void stopDying(){
        dying = false;
    }

    /// <summary>
    /// flip sprite back around
    /// </summary>
    protected void flipBack(){
        GetComponent<SpriteRenderer>().flipX = false;
    }

    /// <summary>
    /// Kills enemy if they are on the wrong tilemap
    /// </summary>
    protected virtual void checkLocation(){
        // The Tilemap sits on the grandparent; the parent is the BattleGround.
        Tilemap tiles = (transform.parent.parent).GetComponent<Tilemap>();

        Tile tile = tiles.GetTile<Tile>(tiles.WorldToCell(enemy.transform.position));

        // health + 1 always drops health to -1 or below, giving a death with byPlayer false: no
        // force is restored and there is no chase.
        if(tile == null){
            getHit(health + 1, false);
            return;
        }
        // destroy if no floor tiles behind
        if(tile.name != levelInfo.getFloorTile().name && tile.name != levelInfo.getExitTile().name 
        && !tile.name.StartsWith("floor", System.StringComparison.Ordinal)){
            getHit(health + 1, false);
            return;
        }
    }

    /// <summary>
    /// Immobilize enemy
    /// </summary>
    public void immobilize(float time = 1f){
        // FixedUpdate stops the AI while mobile is false. Velocity is left as it was.
        mobile = false;
        nextMobile = Time.time + time;
    }

    /// <summary>
    /// Make them patrol until they suddenly see player
    /// </summary>
    public virtual void dropAggro(){
        // Only an aggressive enemy gets the 3 s timer. One already patrolling keeps its existing
        // timer.
        if(state == "CHASE" || state == "ALERT"){
            timeUntilAlert = Time.time + 3f;
        }
        state = "PATROL";
    }
}
