/*
 * Gives the pistol its special: one explosive round fired along firePoint's up axis at 0.6 times
 * the level bullet speed, plus a muzzle flash turned 90°, shifted 0.1 units back and right, and
 * removed after 0.15 s.
 */
using UnityEngine;

public class Pistol : Weapon
{
    public GameObject explBullet;
    public override void uniqueAbility()
    {
        // Shooting
        Rigidbody2D r = Instantiate(explBullet, firePoint.position, firePoint.rotation).GetComponent<Rigidbody2D>();
        r.velocity = r.transform.up * LevelInfo.Instance.getBulletSpeed() * 0.6f;

        // muzzleFlash animation
        GameObject muzzleFlashEffect = Instantiate(blasterEffectPrefab, firePoint.position, firePoint.rotation);
        muzzleFlashEffect.transform.Rotate(new Vector3(0, 0, 90));
        muzzleFlashEffect.transform.position += muzzleFlashEffect.transform.up * -0.1f + muzzleFlashEffect.transform.right * 0.1f;
        Destroy(muzzleFlashEffect, 0.15f);

        blasterAnimator.Play(weaponName);
        SoundManager.Instance.playSound(SoundManager.Sound.laser, transform.position);
    }
}
