/*
 * Melee miniboss that alternates between ATTACK, where it swings at a player within 2.5 units, and
 * DEFLECT, where it moves slower. In DEFLECT it turns nearby projectiles into enemy bullets and
 * may throw its staff out and back. State changes come from a random timer, or from a 33% chance
 * when the player hits it. The throw is a coroutine that moves the aim object along a sine curve
 * and checks for hits along the way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StaffTrooper : Miniboss
{

    private float staffThrowDur = 2.5f;
    /// <summary>
    /// Time until which deflection is suppressed, set when a throw starts.
    /// </summary>
    private float nextStaffThrow;

    /// <summary>
    /// Maximum distance the staff travels from its rest position.
    /// </summary>
    private float staffThrowRange = 6f;

    protected override void setIndValues()
    {
        weaponName = "staff";
        indHealth = 13;
        indSpeed = 3f;
        indFireRate = 1.5f;
    }

    protected override void shoot()
    {
        // The swing hits anything within 1 unit of the staff; objects are pushed along the
        // trooper's own velocity.
        Collider2D[] cols = Physics2D.OverlapCircleAll(aimObject.position, 1f);
        foreach (Collider2D col in cols)
        {
            if (col.gameObject.tag == "Player")
            {
                col.gameObject.GetComponent<PlayerController>().getHit();
            }
            else if (col.gameObject.tag == "Object")
            {
                col.gameObject.GetComponent<Object>().getHit(1, enemy.velocity);
            }
        }
        blasterAnimator.Play(weaponName);
        SoundManager.Instance.playSound(SoundManager.Sound.batonSwing);
        SoundManager.Instance.playSound(SoundManager.Sound.batonSwing);
    }

    protected override void changeAction(string newState)
    {
        state = newState;
        if (newState == "ATTACK")
        {
            indSpeed = 3f;
        }
        else if (newState == "DEFLECT")
        {
            indSpeed = 1f;
            blasterAnimator.Play("deflect");
        }
    }

    private void deflectAction(RaycastHit2D sight)
    {
        changeFaceDir(angle);

        if (Time.time > nextActionChange)
        {
            nextActionChange = Time.time + Random.Range(actionChangeLimits[0], actionChangeLimits[1]);
            changeAction("ATTACK");
        }

        // Chance per call is 0.2/30, about 0.67%, and it needs the player in sight and no throw in
        // progress.
        if ((Random.value < 0.2f / 30) && Time.time > nextStaffThrow && sight.collider.gameObject.tag == "Player")
        {
            throwStaff(staffThrowDur);
            nextStaffThrow = Time.time + staffThrowDur;
        }

        // No deflecting while the staff is thrown.
        if (Time.time > nextStaffThrow)
        {
            Collider2D[] cols = Physics2D.OverlapCircleAll(aimObject.position, 1f);
            foreach (Collider2D col in cols)
            {
                if (col.gameObject.tag == "Projectile")
                {
                    // The projectile's effect is spawned here and an enemy bullet is fired back
                    // within ±30° of the staff's aim.
                    col.gameObject.GetComponent<Bomb>().spawnEffect();
                    blasterAnimator.Play("staff_deflect");
                    float randAngle = (Random.value - 0.5f) * 60;
                    Quaternion rot = new Quaternion();
                    rot.eulerAngles = aimObject.eulerAngles + new Vector3(0, 0, randAngle);
                    bulletPool.spawnFromPool("EnemyBullet", aimObject.position, levelInfo.getEnemyBulletSpeed(), rot);
                    SoundManager.Instance.playSound(SoundManager.Sound.batonSwing);
                    SoundManager.Instance.playSound(SoundManager.Sound.batonSwing);
                }
            }
        }
        move();
    }

    private void attackAction(RaycastHit2D sight)
    {
        changeFaceDir(angle);

        // The switch to DEFLECT only happens while the player is in sight, so a hidden player
        // keeps the trooper in ATTACK.
        if (Time.time > nextActionChange && sight.collider.gameObject.tag == "Player")
        {
            nextActionChange = Time.time + Random.Range(actionChangeLimits[0], actionChangeLimits[1]);
            changeAction("DEFLECT");
        }
        else if (Time.time >= nextFireTime && sight.collider.gameObject.tag == "Player" && sight.distance <= 2.5f)
        {
            shoot();
            nextFireTime = Time.time + (1f / (indFireRate * levelInfo.getEnemyFireRate()));
        }
        move();
    }

    private void throwStaff(float dur)
    {
        StartCoroutine(sineThrow(dur));
    }

    /// <summary>
    /// The loop runs 60 × dur frames, 150 for 2.5 s, one per frame, so its real length depends on
    /// frame rate. The offset follows sin(π·i/steps), going out to throwDir and returning to the
    /// start.
    /// </summary>
    private IEnumerator sineThrow(float dur)
    {
        Vector2 orig = aimObject.localPosition;
        Vector2 throwDir = lookDir;
        for (int i = 0; i < 60 * dur; i++)
        {
            if (throwDir.magnitude > staffThrowRange)
            {
                // Clamps the throw to 6 units: a lookDir of length 10 becomes 6 in the same
                // direction.
                throwDir = throwDir.normalized * staffThrowRange;
            }
            aimObject.localPosition = orig + throwDir * Mathf.Sin(Mathf.PI * i / (60 * dur));

            // The swing animation and sound play every 25 frames, and hits are checked every 10.
            if (i % 25 == 0)
            {
                blasterAnimator.Play(weaponName);
                SoundManager.Instance.playSound(SoundManager.Sound.batonSwing);
                SoundManager.Instance.playSound(SoundManager.Sound.batonSwing);
            }
            if (i % 10 == 0)
            {
                Collider2D[] cols = Physics2D.OverlapCircleAll(aimObject.position, 1f);
                foreach (Collider2D col in cols)
                {
                    if (col.gameObject.tag == "Player")
                    {
                        col.gameObject.GetComponent<PlayerController>().getHit();
                    }
                    else if (col.gameObject.tag == "Object")
                    {
                        // The push is proportional to the staff's current speed via the cosine,
                        // which reaches zero at the far point (i = 75 for dur 2.5).
                        col.gameObject.GetComponent<Object>().getHit(1, (throwDir * Mathf.Cos(Mathf.PI * i / (60 * dur))) * Mathf.PI * 2 / dur);
                    }
                }
            }
            yield return null;
        }
        // Returns the staff to its resting spot once the throw ends.
        aimObject.localPosition = orig;
    }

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
        else if (state == "DEFLECT")
        {
            deflectAction(sight);
        }
    }

    /// <summary>
    /// Only damage greater than zero triggers the hurt or death reactions; zero or negative amounts
    /// change health silently.
    /// </summary>
    public override void getHit(int amount = 1, bool byPlayer = true)
    {
        // One in three player hits sends it into DEFLECT, even if it then dies.
        if (byPlayer && Random.value < 0.33)
        {
            changeAction("DEFLECT");
        }
        health -= amount;
        if (amount > 0)
        {
            dying = true;
            if (byPlayer)
            {
                // A player hit forces an immediate new path toward the player.
                nextPathUpdate = Time.time + 1f / pathUpdateSpeed;
                path = Pathfinding.Instance.findVectorPath(transform.position, playerPos, byPlayer);
                currNode = 0;
            }
            if (faceDir <= 0.5)
            {
                enemy.GetComponent<SpriteRenderer>().flipX = true;
            }

            if (health <= 0)
            {
                animator.Play("st_dying");
                SoundManager.Instance.playSound(SoundManager.Sound.dying, transform.position);
                if (byPlayer)
                {
                    levelInfo.restoreForce(5f);
                }
                // On death it unregisters from BattleGround and disables its colliders so no more
                // hits register. The object is destroyed 0.8 s later.
                transform.parent.GetComponent<BattleGround>().removeEnemy(gameObject);
                foreach (CircleCollider2D col in GetComponents<CircleCollider2D>())
                {
                    col.enabled = false;
                }
                foreach (BoxCollider2D col in GetComponents<BoxCollider2D>())
                {
                    col.enabled = false;
                }
                Destroy(gameObject, 0.8f);
            }
            else
            {
                SoundManager.Instance.playSound(SoundManager.Sound.hit, transform.position);
                Invoke("flipBack", 0.5f);
                Invoke("stopDying", 0.2f);
                animator.Play("st_hurt");
            }
        }
    }
}
