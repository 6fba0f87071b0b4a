using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fires paired shots from two fire objects and switches between ATTACK and SPIN, dashing in both
/// states.
/// </summary>
public class DualieTrooper : Miniboss
{
    private Animator blasterAnimator2; // animator for the second weapon
    private Transform aimObject2; // second fire object
    private float nextSpinShoot; // when the can shoot in state = SPIN

    /// <summary>
    /// At level fire rate 1, 22 means a spin shot about every 0.045 s; each shot also schedules
    /// shoot2, so every step fires two bullets.
    /// </summary>
    private float spinShootRate = 22f;
    private float spinReloadTime = 2f;
    private float spinDur = 1f;
    private float spinDashDur = 0.4f;
    private float attackDashDur = 0.4f;

    private float spinAngle; // facing angle for SPIN action
    private float nextMoveTime; // next time enemy can change movement in ATTACK action

    protected override void setIndValues() // some bosses will just have their enemy stats in LevelInfo
    {
        weaponName = "blaster";
        indHealth = 11;
        indSpeed = 2f;
        indFireRate = 1.2f;
        indBulletSpeed = 1.2f;

        // The first switch to SPIN can come 3 s after this runs.
        nextActionChange = Time.time + 3f; // basic behaviour changes after 3 seconds

        // Children named "FireObject 2" and "Weapon" must exist, or the lookups below fail.
        aimObject2 = enemy.transform.Find("FireObject 2"); // assign fire object directly because it's named for more than one
        blasterAnimator2 = aimObject2.Find("Weapon").GetComponent<Animator>(); // get component directly
    }

    protected override void shoot() // shoots a double shot
    {
        // same as normal shoot
        float randomSpread = Mathf.Clamp01(levelInfo.getEnemySpread()) * indSpread;
        // The offset spans ±45 degrees times randomSpread.
        float randomSpreadDegree = (Random.value - 0.5f) * randomSpread * 90f;

        Quaternion rot = new Quaternion();
        rot.eulerAngles = aimObject.eulerAngles + new Vector3(0f, 0f, randomSpreadDegree);

        // spawn normal bullet and particle stuff
        bulletPool.spawnFromPool("EnemyBullet", aimObject.position, levelInfo.getEnemyBulletSpeed() * indBulletSpeed, rot);
        GameObject a = Instantiate(blasterEffectPrefab, aimObject.position, aimObject.rotation); // spawn particle effect for the muzzle flash
        a.transform.Rotate(new Vector3(0f, 0f, 90f));
        a.transform.position += a.transform.up * -0.1f + a.transform.right * 0.2f;
        Destroy(a, 0.15f);

        blasterAnimator.Play(weaponName);
        SoundManager.Instance.playSound(SoundManager.Sound.enemyLaser, transform.position); // play laser sound

        // Invoke finds shoot2 by its name string, so renaming the method silently stops the second
        // shot. The second shot uses wherever aimObject2 points 0.12 s later.
        Invoke("shoot2", 0.12f); // call the second shot after 0.12 seconds
    }

    void shoot2()
    {
        // same as shoot() but uses the second firepoint and animator
        float randomSpread = Mathf.Clamp01(levelInfo.getEnemySpread()) * indSpread;
        float randomSpreadDegree = (Random.value - 0.5f) * randomSpread * 90f;

        Quaternion rot = new Quaternion();
        rot.eulerAngles = aimObject2.eulerAngles + new Vector3(0f, 0f, randomSpreadDegree);

        bulletPool.spawnFromPool("EnemyBullet", aimObject2.position, levelInfo.getEnemyBulletSpeed() * indBulletSpeed, rot);
        GameObject a = Instantiate(blasterEffectPrefab, aimObject2.position, aimObject2.rotation); // spawn particle effect for the muzzle flash
        a.transform.Rotate(new Vector3(0f, 0f, 90f));
        a.transform.position += a.transform.up * -0.1f + a.transform.right * 0.2f;
        Destroy(a, 0.15f);

        blasterAnimator2.Play(weaponName);
        SoundManager.Instance.playSound(SoundManager.Sound.enemyLaser, transform.position); // play laser sound
    }

    /// <summary>
    /// The weapons' z flips between 1 and -1 when the angle crosses ±90. Between 0 and -180 (the
    /// right half) they use scale x 1; otherwise they are mirrored.
    /// </summary>
    protected override void changeFaceDir(float angle)
    {
        // same stuff as the normal trooper, but changes faceDir for both fire objects

        if (Mathf.Abs(angle) < 90f)
        {
            aimObject.position = new Vector3(aimObject.position.x, aimObject.position.y, 1f);
            aimObject2.position = new Vector3(aimObject2.position.x, aimObject2.position.y, 1f);
        }
        else
        {
            aimObject.position = new Vector3(aimObject.position.x, aimObject.position.y, -1f);
            aimObject2.position = new Vector3(aimObject2.position.x, aimObject2.position.y, -1f);
        }

        if (angle < 0 && angle > -180)
        {
            aimObject.localScale = new Vector3(1f, 1f, 1f);
            aimObject2.localScale = new Vector3(1f, 1f, 1f);
        }
        else
        {
            aimObject.localScale = new Vector3(-1f, 1f, 1f);
            aimObject2.localScale = new Vector3(-1f, 1f, 1f);
        }

        if (angle > 30)
        {
            // faceDir bands over -270..90: above 30 gives 0.5, ±30 gives 1, down to -90 gives 1.5,
            // down to -150 gives 2, down to -210 gives 3, and the rest gives 0; straight down
            // (-180) gives 3.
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
            faceDir = 3f;
        }
        else
        {
            faceDir = 0f;
        }

        // Rotating by the difference lands on the absolute angle. eulerAngles.z is in 0..360, so
        // the difference may be a whole turn; for example 350 to -10 rotates -360 with no visible
        // change.
        aimObject.RotateAround(enemy.transform.position, Vector3.forward, angle - aimObject.eulerAngles.z);
        aimObject2.RotateAround(enemy.transform.position, Vector3.forward, angle - aimObject2.eulerAngles.z);
    }

    /// <summary>
    /// SPIN dashes up to ±45 degrees off the facing angle and delays the first spin shot by half
    /// the dash, 0.2 s. ATTACK holds fire for spinReloadTime, 2 s.
    /// </summary>
    protected override void changeAction(string newState)
    {
        // sets the new state and may do something if the next action is specific
        // this function only does something extra if newState is "SPIN" or "ATTACK"

        // state will always be assigned
        state = newState;

        // if the new state is SPIN
        if (newState == "SPIN")
        {
            // dash in a random direction while doing this
            dash((Random.value - 0.5f) * 90f, spinDashDur);

            // set time between shots while spinning
            nextSpinShoot = Time.time + spinDashDur / 2;
        }
        // if the new state is ATTACK
        else if (newState == "ATTACK")
            nextFireTime = Time.time + spinReloadTime; // set shoot time on attack
    }

    private void spinAction(RaycastHit2D sight)
    {
        // if it's time for a new behaviour, change to ATTACK
        if (Time.time > nextActionChange)
        {
            // ATTACK then lasts 10 to 15 s, taken from actionChangeLimits.
            nextActionChange = Time.time + Random.Range(actionChangeLimits[0], actionChangeLimits[1]);
            changeAction("ATTACK");
        }

        // if it's time to shoot while in spin
        if (Time.time > nextSpinShoot)
        {
            spinAngle += 50f; // turn around
            if (spinAngle > 360f) // limit the angle between -270 and 90
            {
                spinAngle -= 360f;
            }
            // Subtracting 270 maps spinAngle's 0..360 onto -270..90, the range the aim angle uses;
            // 360 becomes 90.
            changeFaceDir(spinAngle - 270);
            shoot(); // shoot with a high spread
            nextSpinShoot = Time.time + 1 / (spinShootRate * levelInfo.getEnemyFireRate()); // reset time
        }
    }

    private void attackAction(RaycastHit2D sight)
    {
        changeFaceDir(angle);

        // if it's time to change behaviour and the sight is at the player
        if (Time.time > nextActionChange && sight.collider.gameObject.tag == "Player")
        {
            // SPIN lasts spinDur + spinDashDur, 1.4 s, before spinAction switches back to ATTACK.
            nextActionChange = Time.time + spinDur + spinDashDur; // spin dash after some time
            changeAction("SPIN");
        }
        // if it's time to shoot and the sight is at the player
        else if (Time.time >= nextFireTime && sight.collider.gameObject.tag == "Player")
        {
            shoot();
            nextFireTime = Time.time + 1 / (indFireRate * levelInfo.getEnemyFireRate());
        }

        // sometimes, randomly dash to left or right of the player
        // also don't dash if the player isn't visible
        if (Random.value < 0.029166667f && Time.time > nextMoveTime && sight.collider.gameObject.tag == "Player")
        {
            if (Random.value < 0.5)
                dash(90f, attackDashDur);
            else
                dash(-90f, attackDashDur);

            // Setting nextMoveTime to the end of the dash skips move() while dashing, so the two
            // don't fight over the position.
            nextMoveTime = Time.time + attackDashDur; // set the next time he can dash
        }

        // move as long as he isn't dashing
        if (Time.time > nextMoveTime)
            move();
    }

    // dashes in a direction relative to the facing direction for a duration
    // duration is the number of seconds times a base speed which will be scaled with difficulty
    // angles:
    //  0: forward
    //  90: 90 degrees to the right
    //  -90: 90 degrees to the left
    //  180: backwards
    private void dash(float dashAngle, float dashDur) // self explanatory solution (dashes in given angle for given duration)
    {
        // Adding 90 turns the facing angle (0 = up) into a math angle (0 = +x); facing up with
        // dashAngle 0 gives 90, which is +y.
        StartCoroutine(dashing(angle + dashAngle + 90f, dashDur)); // function that does the dash
    }

    IEnumerator dashing(float dashDir, float dashDur)
    {
        // The dash length is dashDur × 0.06 × level speed; 0.4 s at speed 10 covers 0.24 units.
        float speed = 0.06f * levelInfo.getEnemySpeed(); // base speed TIMES difficulty based speed
        Vector2 startPos = enemy.position; // the position he's starting at
        Vector2 dashEnd = startPos + new Vector2(Mathf.Cos(dashDir * Mathf.Deg2Rad), Mathf.Sin(dashDir * Mathf.Deg2Rad)) * dashDur * speed; // end of the dash

        // simple Vector2.Lerp; moves from the start position to end position to simulate a dash
        // this method works by dividing a dash of length dashDur into smaller segments that occur very quickly; human eyes don't see the difference
        // the enemy with the dash duration t = dashDur will look like he's lurching forward between t = 0 and t = dashDur 
        for (float t = 0; t < dashDur; t += Time.deltaTime)
        {
            // It steps once per rendered frame, and t / dashDur stays below 1 inside the loop.
            enemy.MovePosition(Vector2.Lerp(startPos, dashEnd, t / dashDur));
            yield return null;
        }

        // t rarely lands exactly on dashDur, so the final step snaps it to the end point.
        enemy.MovePosition(dashEnd); // teleport him to the end of the dash

    }

    /// <summary>
    /// DEFAULT runs the same behaviour as ATTACK.
    /// </summary>
    protected override void doBehaviour(RaycastHit2D sight)
    {
        if (state == "ALERT")
        {
            alertAction(sight);
        }
        else if (state == "DEFAULT" || state == "ATTACK")
        {
            attackAction(sight);
        }
        else if (state == "SPIN")
        {
            spinAction(sight);
        }
    }

    public override void getHit(int amount = 1, bool byPlayer = true)
    {
        health -= amount;
        
        // if someone stupod did 0 damage don't trigger the whole thing
        if (amount > 0)
        {
            // Any positive hit outside SPIN sets dying; hits during SPIN leave it unchanged.
            if (state != "SPIN")
                dying = true;

            if (byPlayer)
            {
                nextPathUpdate = Time.time + 1 / pathUpdateSpeed;
                path = Pathfinding.Instance.findVectorPath(transform.position, playerPos, true);
                currNode = 0;
            }

            // Only faceDir 0 or 0.5 flips the sprite, and flipBack is scheduled only for hits that
            // don't kill.
            if (faceDir <= 0.5) // flip hit animation based on which direction it's facing
                enemy.GetComponent<SpriteRenderer>().flipX = true;

            if (health <= 0)
            {
                dying = true;
                animator.Play("st_dying");
                SoundManager.Instance.playSound(SoundManager.Sound.dying, transform.position);

                if (byPlayer)
                {
                    // give speed bonus when killed by player
                    levelInfo.restoreForce(5f);
                }

                // transform.parent must have a BattleGround here; there is no null check as in
                // Barrel.
                transform.parent.GetComponent<BattleGround>().removeEnemy(gameObject); // tell the room that the enemies have shrunk due to the grim reaper.

                // turn off colliders
                // the reason why the boss has two colliders is to fix some problems
                // involving the box collider not wanting to slide past the map collider
                // and the circle collider preventing this issue
                foreach (CircleCollider2D cc in GetComponents<CircleCollider2D>())
                    cc.enabled = false;
                foreach (BoxCollider2D bc in GetComponents<BoxCollider2D>())
                    bc.enabled = false;

                Destroy(gameObject, 0.8f);
            }
            else
            {
                SoundManager.Instance.playSound(SoundManager.Sound.hit, transform.position); // hurt sound if not dead yet
                // flip back the hit animation after 0.5 seconds
                Invoke("flipBack", 0.5f);
                if (state != "SPIN")
                {
                    // A non-lethal hit outside SPIN calls stopDying 0.2 s later and plays the hurt
                    // animation.
                    Invoke("stopDying", 0.2f);
                    animator.Play("st_hurt");
                }
            }
        }
    }
}
