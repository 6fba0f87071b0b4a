using UnityEngine;

/// <summary>
/// Basic miniboss class. Overwrites enemy class
/// </summary>
public abstract class Miniboss : Enemy
{
    // array of times bewteen action changes
    protected float[] actionChangeLimits = { 5f, 10f};

    // time to try to change action
    protected float nextActionChange;

    // change action to certain state
    protected abstract void changeAction(string newState);

    /// <summary>
    /// Empty on purpose so concrete bosses must supply indHealth and the rest. Without them health
    /// starts at 0.
    /// </summary>
    protected override void setIndValues(){ }

    /// <summary>
    /// Sets instance variables (like enemy but starting in ALERT)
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

        // animator
        animator = GetComponent<Animator>();

        // face horizontal
        faceDir = 3;

        // changefacedir
        changeFaceDir(90f);

        // no patrol direction
        patrolDir = new Vector2(0f, 0f);

        // set initial state
        state = "ALERT";

        blasterAnimator = transform.Find("FireObject").Find("Weapon").GetComponent<Animator>();

        // Set after setIndValues() for the same reason as in Enemy. timeUntilAlert is never
        // adjusted here, which has no effect because bosses never enter PATROL.
        health = indHealth;

        // initialize speedhistory
        for(int i = 0; i < speedHistory.Length; i++){
            speedHistory[i] = -1;
        }
    }

    /// <summary>
    /// Default state of boss: shoot at and move toward player
    /// </summary>
    protected virtual void defaultAction(RaycastHit2D sight){
        // shoot at player
        if(Time.time >= nextFireTime && sight.collider.gameObject.tag == "Player"){
            // Same cooldown formula as Enemy.chaseAction.
            shoot();
            // set next time they can fire
            nextFireTime = Time.time + 1f/(indFireRate * levelInfo.getEnemyFireRate());
        }

        // move toward player
        move();
    }

    /// <summary>
    /// Boss cannot shoot when alert
    /// </summary>
    protected override void alertAction(RaycastHit2D sight)
    {
        changeFaceDir(angle);

        enemy.velocity = new Vector2 (0f, 0f);

        if (Time.time > nextAlertTime)
        {
            // Bosses leave ALERT into DEFAULT, never into CHASE.
            state = "DEFAULT";
        }
    }

    /// <summary>
    /// Control enemy behavior
    /// </summary>
    void FixedUpdate()
    {
        // don't do anything if its paused or dying or immobilized
        if(levelInfo.getPaused() || dying || !mobile){
            return;
        }

        // if game didn't start, return
        if(!transform.parent.GetComponent<BattleGround>().getStarted()){
            return;
        }

        // get position of ours and player
        playerPos = player.position;

        // look at direction
        lookDir = playerPos - enemy.position;

        // angle of between them
        angle = Mathf.Atan2(lookDir.y, lookDir.x) * Mathf.Rad2Deg - 90f;

        // set sight direction
        RaycastHit2D sight = Physics2D.Raycast(enemy.transform.position, lookDir);

        // perform state behavior
        doBehaviour(sight);
    }

    /// <summary>
    /// Handles only ALERT and DEFAULT. Any other state does nothing until a subclass overrides
    /// this.
    /// </summary>
    protected virtual void doBehaviour(RaycastHit2D sight){
        // if ALERT state, don't move, and wait to go into chase mode
        if (state == "ALERT"){
            alertAction(sight);
        }
        // if DEFAULT state, shoot and move
        else if(state == "DEFAULT"){
            defaultAction(sight);
        }
    }

    /// <summary>
    /// Bosses cannot lose aggro from player
    /// </summary>
    public override void dropAggro(){}
}
