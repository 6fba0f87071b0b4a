using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// An enemy that shoots three bullets in "burst fashion". Worse than the other types
// Their bullets have higher spread tho
public class BurstTrooper : Enemy
{
    protected override void setIndValues()
    {
        indSight = 1f;
        indHealth = 6;
        indSpeed = 1f;
        indFireRate = 0.8f;
        indSpread = 0.1f;
        indBulletSpeed = 1.2f;
        weaponName = "burst";
    }

    protected override void shoot()
    {
        // The gap between bullets shrinks as the level fire rate grows: at rate 1 the bullets are
        // 0.1 s apart, at rate 2 they are 0.05 s apart.
        StartCoroutine(burstFire(3, 0.1f / levelInfo.getEnemyFireRate())); // call coroutine function
    }

    IEnumerator burstFire(int bullets, float time)
    {
        // function to shoot a few bullets with a delay on different frames
        for (int i = 0; i < bullets; i++)
        {
            // The wait comes before each shot, so even the first bullet leaves one gap after
            // shoot() is called.
            yield return new WaitForSeconds(time); // wait until next bullet

            // same stuff as Enemy.cs method
            float randomSpread = Mathf.Clamp01(levelInfo.getEnemySpread()) * indSpread;
            // Random.value minus 0.5 is in -0.5..0.5, so the offset is at most ±45 degrees times
            // randomSpread; with spread 1 and indSpread 0.1 that is ±4.5 degrees.
            float randomSpreadDegree = (Random.value - 0.5f) * randomSpread * 90f;

            Quaternion rot = new Quaternion();
            rot.eulerAngles = aimObject.eulerAngles + new Vector3(0f, 0f, randomSpreadDegree);

            // spawn bullet going kind of towards player
            bulletPool.spawnFromPool("EnemyBullet", aimObject.position, levelInfo.getEnemyBulletSpeed() * indBulletSpeed, rot);
            GameObject b = Instantiate(blasterEffectPrefab, aimObject.position, aimObject.rotation); // spawn particle effect for the muzzle flash
            b.transform.Rotate(new Vector3(0f, 0f, 90f));
            b.transform.position += b.transform.up * -0.1f + b.transform.right * 0.2f;
            Destroy(b, 0.15f);

            blasterAnimator.Play(weaponName);
            SoundManager.Instance.playSound(SoundManager.Sound.enemyLaser, transform.position); // play laser sound
        }
    }
}
