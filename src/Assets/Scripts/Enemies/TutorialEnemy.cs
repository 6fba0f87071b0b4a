using UnityEngine;
using UnityEngine.UI;

public class TutorialEnemy : Enemy {


    public int roomNum;
    public bool turnedOn;
    public bool finishedMoving;
    
    // sets the values of the individual based on experimentation to determine if they are the best individual
    protected override void setIndValues() {
        // Multipliers for the base enemy values; 1 keeps the level's value, 0.7 makes this enemy
        // slower.
        indFireRate = 1f;
        indSight = 1f;
        indSpeed = 0.7f;
        indHealth = 3;
        indBulletSpeed = 1f;

        weaponName = "blaster";
    }
    
    // patrol scans a cone to the rotation of the enemy, on an clear scan will go ALERT
    protected override void patrolAction(RaycastHit2D sight) {

        // look for player in sight
        if ((sight.collider != null) && (sight.collider.gameObject.tag == "Player") && (sight.distance <= (enemySight * indSight))) {
            state = "ALERT";

            // spawn an alert effect
            nextAlertTime = alertTime + Time.time;
            GameObject goCreate = Instantiate(alertEffectPrefab, enemy.position, Quaternion.identity);
            goCreate.transform.SetParent(this.transform);
            goCreate.transform.position += new Vector3(0, 1, 0);
            Destroy(goCreate, 1);
        }

        // always stay idle if you're not turned on
        // move to the left until you're at a good spot
        if (roomNum == 2 && turnedOn) {
            // Only the room 2 enemy moves, and only once turned on; it walks left until x reaches
            // 38 and then sets finishedMoving.
            if (enemy.position.x > 38) {
                // Scaled by deltaTime, which is the fixed step since this runs from FixedUpdate.
                enemy.velocity = new Vector2(-1, 0) * levelInfo.getEnemySpeed() * indSpeed * Time.deltaTime;
            } else {
                enemy.velocity = Vector2.zero;
                finishedMoving = true;
            }
        }
    }

    // chase action lines up the bullet with player, using runner possibly also stops movement and chases
    protected override void chaseAction(RaycastHit2D sight) {
        changeFaceDir(angle);

        // ensure that the enemy only does stuff when its supposed to
        if (roomNum == 2 && turnedOn) {
            // shoot projectiles in the direction of player
            if ((Time.time >= nextFireTime) && sight.collider.gameObject.tag == "Player") {
                shoot();
                // calculate the next fire based on fire rate speed modified by enemy firerate multiplier
                nextFireTime = Time.time + 1/(indFireRate*levelInfo.getEnemyFireRate());
            }
            // move to the left until you're at a good spot
            if (enemy.position.x > 38) {
                enemy.velocity = new Vector2(-1, 0) * levelInfo.getEnemySpeed() * indSpeed * Time.deltaTime;
            } else {
                enemy.velocity = Vector2.zero;
                finishedMoving = true;
            }
        }
    }

    // Update is called once per frame
    void Update () {

        if (levelInfo.getPaused()) {
            return;
        }

        // if the enemy is dying, he shouldn't move anymore
        if (dying) {
            return;
        }

        // Stays frozen until nextMobile passes, with the walk animation held at speed 0.
        if (!mobile) {
            if (Time.time > nextMobile) {
                mobile = true;
            } else {
                animator.SetFloat("speed", 0);
                return;
            }
        }

        // update animator values
        // set the animator values for actual movement
        if (Mathf.Abs(enemy.velocity.normalized.x) <= 0.5) {
            animator.SetFloat("moveX", 0);
        } else if (enemy.velocity.normalized.x > 0) {
            animator.SetFloat("moveX", 1);
        }  else if (enemy.velocity.normalized.x < 0) {
            animator.SetFloat("moveX", -1);
        }

        // set the animator values for actual movement
        if (Mathf.Abs(enemy.velocity.normalized.y) <= 0.1) {
            animator.SetFloat("moveY", 0);
        } else if (enemy.velocity.normalized.y > 0) {
            animator.SetFloat("moveY", 1);
        } else if (enemy.velocity.normalized.y < 0) {
            animator.SetFloat("moveY", -1);
        }

        animator.SetFloat("faceDir", faceDir);
        animator.SetFloat("speed", Mathf.Abs(enemy.velocity.magnitude));
    }

    // update happesn every fixed update, units are based on physics
    void FixedUpdate() {

        // if the screen is paused, don't do anything
        if (levelInfo.getPaused()) {
            return;
        }

        // if the enemy is dying, don't make them move
        if (dying || !mobile) {
            return;
        }

        // calculate the player position relative to the enemy
        playerPos = player.position;
        lookDir = playerPos - enemy.position;
        // The -90 offset makes 0 mean facing up, matching the player's face angle.
        angle = Mathf.Atan2(lookDir.y, lookDir.x) * Mathf.Rad2Deg - 90;

        // cast out a ray to look for the player in the enemies sight
        RaycastHit2D hit = Physics2D.Raycast(enemy.transform.position, lookDir, Mathf.Infinity, ~(1 << 2));

        // based on states, go to each method
        if (state == "PATROL") {
            patrolAction(hit);
        } else if (state == "CHASE") {
            chaseAction(hit);
        } else if (state == "ALERT") {
            alertAction(hit);
        }
    }

    // get hit for the ordinary enemy controller
    public override void getHit(int amount = 1, bool byPlayer = true) {
        health -= amount;

        if (amount > 0) {
            // Any positive hit freezes the enemy until stopDying runs 0.2 s later; a zero hit
            // changes nothing.
            dying = true;
            // put the enemy in the chase state
            if (state == "PATROL") {
                state = "CHASE";
            }
            // face the enemy backwards
            if (faceDir <= 0.5) {
                enemy.GetComponent<SpriteRenderer>().flipX = true;
            }

            if (health <= 0) {
                SoundManager.Instance.playSound(SoundManager.Sound.dying, transform.position);
                // disable collision
                foreach (CircleCollider2D col in GetComponents<CircleCollider2D>()) {
                    col.enabled = false;
                }
                foreach (BoxCollider2D col in GetComponents<BoxCollider2D>()) {
                    col.enabled = false;
                }

                // cancel fire calls and destroy object
                CancelInvoke();
                // The delay leaves time for the death animation before removal.
                Destroy(gameObject, 0.8f);

                // start death animation
                animator.Play("st_dying");
                return;
            }
            SoundManager.Instance.playSound(SoundManager.Sound.hit, transform.position);
            // call the function flipBack after some time
            Invoke("flipBack", 0.5f);

            // end the dying state after a short delay
            Invoke("stopDying", 0.2f);

            // play the hurt animation
            animator.Play("st_hurt");
        }
    }

    // collision controller, take damage when hitting a wall or object hard
    protected void OnCollisionEnter2D(Collision2D collision) {
        if ((collision.gameObject.tag == "Object") || (collision.gameObject.tag == "Map")) {
            // One damage point per 30 units of impact speed, truncated: 65 deals 2, anything under
            // 30 deals 0.
            getHit((int)(collision.relativeVelocity.magnitude/30));
        }
    }
}
