/*
 * Enemy whose shot is a fan of five bullets at −40°, −20°, 0°, 20° and 40° around its aim, with
 * slow fire, short sight and 6 health.
 */
using UnityEngine;

public class ShotgunTrooper : Enemy
{

    protected override void setIndValues()
    {
        indFireRate = 0.6f;
        indSight = 0.8f;
        indSpeed = 1f;
        indHealth = 6;
        indBulletSpeed = 1;
        weaponName = "shotgun";
    }

    protected override void shoot()
    {
        // One sound plays per bullet, but only one muzzle flash and one weapon animation play per
        // volley.
        for (int angle = -40; angle <= 40; angle+=20)
        {
            Quaternion rot = new Quaternion();
            rot.eulerAngles = aimObject.eulerAngles + new Vector3(0,0,angle);
            bulletPool.spawnFromPool("EnemyShotgunBullet", aimObject.position, levelInfo.getEnemyBulletSpeed() * indBulletSpeed, rot);
            SoundManager.Instance.playSound(SoundManager.Sound.enemyLaser, transform.position);
        }
        GameObject obj = Instantiate(blasterEffectPrefab, aimObject.position, aimObject.rotation);
        obj.transform.Rotate(new Vector3(0, 0, 90));
        obj.transform.position += obj.transform.up * -0.1f + obj.transform.right * 0.2f;
        Destroy(obj, 0.15f);
        blasterAnimator.Play(weaponName);
    }
}
