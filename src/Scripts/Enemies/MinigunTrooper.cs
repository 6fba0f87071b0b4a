using UnityEngine;

/// <summary>
/// Miniboss class; Shoots different ways to cover the entire area
/// </summary>
public class MinigunTrooper : Miniboss
{
    // times to determine the length of spray and reload
    private float reloadTime = 2f;
    /// <summary>
    /// Phase lengths in seconds: a burst lasts 0.7 and a spray lasts 4.
    /// </summary>
    private float burstTime = 0.7f;
    private float fireTime = 4f;

    /// <summary>
    /// Sets up individual values for minigun trooper
    /// </summary>
    protected override void setIndValues(){
        // At a level fire rate of 1, 8 shots per second is one every 0.125 s. BURST raises this to
        // 35 (about 0.029 s), capped at one shot per physics step.
        indFireRate = 8f;
        indSight = 1.5f;
        indSpeed = 0.7f;
        indHealth = 16;
        indSpread = 2f;
        indBulletSpeed = 1f;
        weaponName = "minigun";
    }


    /// <summary>
    /// Change states and times
    /// </summary>
    protected override void changeAction(string newState){
        // RELOAD changes only speed. The fire rate from the last phase stays in place, but
        // reloadAction never shoots.
        state = newState;
        if(newState == "SHOOT"){
            indSpeed = 0.7f;
            indFireRate = 8;
        }
        // move faster while preparing for the next stage
        else if(newState == "RELOAD"){
            indSpeed = 1.2f;
        }
        else if(newState == "BURST"){
            // With speed 0, move() keeps setting velocity to zero, so the trooper stands still
            // while bursting.
            indSpeed = 0f;
            indFireRate = 35f;
        }
    }

    /// <summary>
    /// Reload state action
    /// </summary>
    private void reloadAction(RaycastHit2D sight){
        // time to fire a new pattern
        if(Time.time > nextActionChange && sight.collider.gameObject.tag == "Player"){
            // BURST action
            if(Random.value > 0.6f){
                changeAction("BURST");
                nextActionChange = Time.time + burstTime;
            }
            // spray action
            else{
                changeAction("SHOOT");
                nextActionChange = Time.time + fireTime;
            }
        }

        move();
    }

    /// <summary>
    /// Shoot until it is time to reload
    /// </summary>
    private void shootAction(RaycastHit2D sight){
        // time to reload
        if(Time.time > nextActionChange){
            // Coming out of ALERT, nextActionChange is still 0, so the first DEFAULT step goes
            // straight to a 2 s reload.
            nextActionChange = Time.time + reloadTime;
            changeAction("RELOAD");
        }
        // shoot at player
        else if(Time.time >= nextFireTime){
            shoot();
            // set next time they can fire
            nextFireTime = Time.time + 1f/(indFireRate * levelInfo.getEnemyFireRate());
        }

        // move toward player
        move();
    }

    /// <summary>
    /// Fast action
    /// </summary>
    private void burstAction(RaycastHit2D sight){
        // time to reload
        if(Time.time > nextActionChange){
            nextActionChange = Time.time + reloadTime;
            changeAction("RELOAD");
        }
        // shoot at player
        else if(Time.time >= nextFireTime){
            shoot();
            // set next time they can fire
            nextFireTime = Time.time + 1f/(indFireRate * levelInfo.getEnemyFireRate());
        }

        // stop moving, as the speed is 0 while bursting
        move();
    }

    /// <summary>
    /// Perform action based on what state we are in
    /// </summary>
    protected override void doBehaviour(RaycastHit2D sight){
        // change face direction
        changeFaceDir(angle);
        // if ALERT state, don't move, and wait to go into chase mode
        if (state == "ALERT"){
            alertAction(sight);
        }
        else if (state == "DEFAULT" || state == "SHOOT"){
            // DEFAULT is treated as SHOOT.
            shootAction(sight);
        }
        else if(state == "RELOAD"){
            reloadAction(sight);
        }
        else if(state == "BURST"){
            burstAction(sight);
        }

    }

    /// <summary>
    /// Hit an enemy with a certain amount of damage
    /// </summary>
    public override void getHit(int amount = 1, bool byPlayer = true){
        health -= amount;
        if(amount > 0){

            // Unlike Enemy.getHit, a non-fatal hit here neither stuns (dying stays false), changes
            // state, nor restores force.
            if(byPlayer){
                // immediately start after player
                nextPathUpdate = Time.time + 1f / pathUpdateSpeed;
                path = Pathfinding.Instance.findVectorPath(transform.position, playerPos, true);
                currNode = 0;
            }
            // flip sprite back to normal when looking back
            if(faceDir <= 0.5){
                enemy.GetComponent<SpriteRenderer>().flipX = true;
            }

            if(health <= 0){
                // dying is set only on death, which stops both FixedUpdate and Update.
                dying = true;
                animator.Play("st_dying");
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

                Destroy(gameObject, 0.8f);
            }
            else{
                // hit sound
                SoundManager.Instance.playSound(SoundManager.Sound.hit, transform.position);
                Invoke("flipBack", 0.5f);
                animator.Play("st_hurt");
            }
        }
    }
}
