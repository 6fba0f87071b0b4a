/*
 * Boss state machine that cycles SHOOT, RELOAD, and then a random pick of SHOOT, SPRAY or SPIN.
 * SHOOT fires normally until its timer ends, then RELOAD lasts reloadTime. SPRAY fires one to four
 * sweeping 15-bullet bursts, and SPIN fires in a rotating ring for four full turns. reloadTime
 * shortens as health drops, so pauses between attacks shrink as the fight goes on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RifleBoss : Boss
{

    /// <summary>
    /// Recomputed every behaviour tick from the health fraction.
    /// </summary>
    private float reloadTime = 1f;

    private int maxSprays = 4;
    private float sprayReloadTime = 0.3f;
    private float sprayShootRate = 40;
    private int sprayBullets = 15;

    private float spinShootRate = 40;
    private int maxSpins = 4;

    private int maxHealth;

    private int numSprays;
    private bool spraying;
    private float nextSprayTime;

    private float nextSpinShoot;
    private float spinAngle;
    private int numSpins;

    protected override void setIndValues()
    {
        indFireRate = 10;
        indSight = 25;
        indSpeed = 1f;
        indHealth = 50;
        indSpread = 1;
        indBulletSpeed = 1;
        weaponName = "rifle";

        actionChangeLimits[0] = 2.5f;
        actionChangeLimits[1] = 6f;

        // Taken from the boss health bar's maximum so the reloadTime fraction matches the bar.
        maxHealth = (int)MinibossManager.Instance.bossHealth.maxValue;
    }

    /// <summary>
    /// Sets per-state movement, spread and bullet-speed multipliers; SPRAY and SPIN stand still.
    /// </summary>
    protected override void changeAction(string newState)
    {
        state = newState;
        if (newState == "SHOOT")
        {
            indSpeed = 0.7f;
            indSpread = 1;
            indBulletSpeed = 1f;
        }
        else if (newState == "RELOAD")
        {
            indSpeed = 2;
        }
        else if (newState == "SPRAY")
        {
            indSpeed = 0f;
            indBulletSpeed = 0.8f;
        } else if (newState == "SPIN") {
            indSpeed = 0f;
            indSpread = 0f;
            indBulletSpeed = 0.6f;
        }
    }

    protected override void doBehaviour(RaycastHit2D sight)
    {
        // Lerp from 0.3 s at zero health to 1 s at full health: 25 of 50 health gives 0.65 s.
        reloadTime = Mathf.Lerp(0.3f, 1f, health * 1f / maxHealth);
        if (state == "ALERT")
        {
            alertAction(sight);
        } else if (state == "DEFAULT" || state == "SHOOT")
        {
            shootAction(sight);
        } else if (state == "RELOAD")
        {
            reloadAction(sight);
        } else if (state == "SPRAY")
        {
            sprayAction(sight);
        } else if (state == "SPIN")
        {
            spinAction(sight);
        }
    }

    private void reloadAction(RaycastHit2D sight)
    {
        changeFaceDir(angle);

        if (Time.time > nextActionChange)
        {
            float rand = Random.value;
            // Above 0.75 picks SPRAY (25%), above 0.4 picks SHOOT (35%), and the rest picks SPIN
            // (40%). Only SHOOT gets a timed duration; SPRAY and SPIN end by counting bursts or
            // turns.
            if (rand > 0.75f)
            {
                changeAction("SPRAY");
                // Integer Range excludes its upper bound, so this yields 1 to 4 bursts.
                numSprays = Random.Range(1, maxSprays + 1);
            }
            else if (rand > 0.4f)
            {
                changeAction("SHOOT");
                nextActionChange = Time.time + Random.Range(actionChangeLimits[0], actionChangeLimits[1]);
            }
            else
            {
                changeAction("SPIN");
            }
        }
        move();
    }

    private void shootAction(RaycastHit2D sight)
    {
        changeFaceDir(angle);

        if (Time.time > nextActionChange)
        {
            nextActionChange = Time.time + reloadTime;
            changeAction("RELOAD");
        }
        else if (Time.time >= nextFireTime)
        {
            shoot();
            nextFireTime = Time.time + (1f / (indFireRate * levelInfo.getEnemyFireRate()));
        }
        move();
    }

    private void sprayAction(RaycastHit2D sight)
    {
        // While a burst coroutine runs or the 0.3 s gap between bursts is pending, nothing else
        // happens, including movement.
        if (spraying || Time.time < nextSprayTime)
        {
            return;
        }

        if (numSprays == 0)
        {
            nextActionChange = Time.time + reloadTime;
            changeAction("RELOAD");
        } else
        {
            spraying = true;
            numSprays--;
            StartCoroutine(doSpray(sight, angle));
        }
        
        move();
    }

    /// <summary>
    /// Fires one bullet per frame whenever the fire timer allows, at up to 40 per second scaled by
    /// the level's rate, until 15 are shot.
    /// </summary>
    private IEnumerator doSpray(RaycastHit2D sight, float origAngle)
    {
        int shotBullets = 0;
        while (shotBullets < sprayBullets)
        {
            if (Time.time >= nextFireTime)
            {
                sineShoot(shotBullets, origAngle);
                shotBullets++;
                nextFireTime = Time.time + (1f / (sprayShootRate * levelInfo.getEnemyFireRate()));
            }
            yield return null;
        }

        nextSprayTime = Time.time + sprayReloadTime;
        spraying = false;

        indSpread = 1f;
    }

    private void sineShoot(int num, float origAngle)
    {
        // Sin takes radians, and the amplitude grows with the shot index: shot 14 gives
        // sin(14)≈0.99 × 14/15 × 45 ≈ 41.6°, while early shots stay near the original aim.
        float angle = Mathf.Sin(num) * num / sprayBullets * 45f;
        changeFaceDir(origAngle + angle);

        Quaternion rot = new Quaternion();
        rot.eulerAngles = aimObject.eulerAngles;
        bulletPool.spawnFromPool("EnemyBullet", aimObject.position, levelInfo.getEnemyBulletSpeed() * indBulletSpeed, rot);

        GameObject obj = Instantiate(blasterEffectPrefab, aimObject.position, aimObject.rotation);
        obj.transform.Rotate(new Vector3(0, 0, 90));
        obj.transform.position += obj.transform.up * -0.1f + obj.transform.right * 0.2f;
        Destroy(obj, 0.15f);
        blasterAnimator.Play(weaponName);

        SoundManager.Instance.playSound(SoundManager.Sound.enemyLaser, transform.position);
    }

    private void spinAction(RaycastHit2D sight)
    {
        if (numSpins == maxSpins)
        {
            numSpins = 0;
            nextActionChange = Time.time + reloadTime;
            changeAction("RELOAD");
        }


        if (Time.time > nextSpinShoot)
        {
            // Each shot advances 22°, so one turn takes about 16 shots; wrapping past 360 counts a
            // full spin.
            spinAngle += 22f;
            if (spinAngle > 360)
            {
                spinAngle -= 360;
                numSpins++;
            }

            // The −270 offset converts spinAngle into the facing-angle convention changeFaceDir
            // expects.
            changeFaceDir(spinAngle - 270);

            shoot();

            nextSpinShoot = Time.time + (1f / (spinShootRate * levelInfo.getEnemyFireRate()));
        }
    }
}
