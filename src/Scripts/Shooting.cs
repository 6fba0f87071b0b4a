/*
 * Fires the held weapon from mouse input, counts ammo and runs timed reloads, sending ammo and
 * reload progress to WeaponUI. Start replaces the placeholder weapon under FireObject with the one
 * stored in LevelInfo. swapWeapon installs a weapon, refills ammo and updates the icons in both
 * the weapon UI and Abilities.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class Shooting : MonoBehaviour
{
    public Transform firePoint;
    public GameObject bulletPrefab;

    [SerializeField]
    protected GameObject blasterEffectPrefab;

    private PlayerController playerController;
    protected Animator blasterAnimator;

    // Weapon constants that are unique to certain weapon types
    [Range(0, 1)]
    public float spread;
    protected float nextFireTime = 0;
    protected int ammo;
    public int maxAmmo;
    protected bool reloading = false;

    // Weapon UI
    [SerializeField]
    public GameObject weaponUIObject;

    [SerializeField]
    public Weapon weapon;

    protected WeaponUI weaponUI;

    void Start()
    {
        playerController = GetComponent<PlayerController>();
        weapon = transform.Find("FireObject").GetChild(0).GetComponent<Weapon>();
        weaponUI = weaponUIObject.GetComponent<WeaponUI>();
        swapWeapon(LevelInfo.Instance.currWeapon);
    }

    void Update()
    {
        if (LevelInfo.Instance.getPaused() || !playerController.isMobile())
        {
            return;
        }

        // SEMI fires once per click, spaced 1 / fire rate apart, e.g. 0.25 s at rate 4.
        if (weapon.type == "SEMI")
        {
            if (Time.time >= nextFireTime && !reloading && ammo > 0 && Input.GetButtonDown("Fire1"))
            {
                shoot();
                ammo--;              
                weaponUI.updateAmmo(ammo);
                if (ammo == 0)
                {
                    // Emptying the magazine starts a reload at once.
                    reload();
                }

                nextFireTime = Time.time + 1 / LevelInfo.Instance.getPlayerFireRate();
            }
        }
        else if (weapon.type == "AUTO")
        {
            // AUTO keeps firing while the button is held, every 1 / (fire rate * autoFireRate),
            // e.g. 0.125 s at rate 4 with autoFireRate 2.
            if (Input.GetButtonDown("Fire1"))
            {
                weapon.firing = true;
            }
            if (Input.GetButtonUp("Fire1"))
            {
                weapon.firing = false;
            }

            if(weapon.firing && (Time.time > nextFireTime) && !reloading && ammo > 0)
            {
                shoot();
                ammo--;
                weaponUI.updateAmmo(ammo);
                if (ammo == 0)
                {
                    reload();
                }

                nextFireTime = Time.time + 1 / (LevelInfo.Instance.getPlayerFireRate() * weapon.autoFireRate);
            }
        }

        // Manual reload works only when the magazine isn't full and no reload is running, so one
        // doReload runs at a time.
        if (Input.GetKeyDown(KeyCode.R) && (ammo < maxAmmo && !reloading))
        {
            reload();
        }
    }

    protected void reload()
    {
        reloading = true;
        weaponUI.readyReloadBar();
        StartCoroutine(doReload(LevelInfo.Instance.playerReloadSpeed));
    }

    /// <summary>
    /// Each frame moves the UI bar by that frame's share of dur; once dur has passed, ammo is
    /// refilled and the bar is cleared.
    /// </summary>
    protected IEnumerator doReload(float dur)
    {
        float time = 0;
        while (time < dur)
        {
            float delta = Time.deltaTime;
            weaponUI.updateReloadBar(delta / dur, false);
            time += delta;
            yield return null;
        }
        ammo = maxAmmo;
        reloading = false;
        weaponUI.updateReloadBar(0, true);
        weaponUI.updateAmmo(ammo);
    }

    /// <summary>
    /// Instantiates the prefab with the old weapon's pose and parent and destroys the old one, so
    /// the new weapon takes its place under FireObject where Abilities reads it. Ammo is refilled
    /// and the prefab is stored as LevelInfo.currWeapon.
    /// </summary>
    public void swapWeapon(GameObject newWeapon)
    {
        GameObject oldWeapon = weapon.gameObject;
        GameObject weaponChild = Instantiate(newWeapon, oldWeapon.transform.position, oldWeapon.transform.rotation,
            oldWeapon.transform.parent);

        weapon = weaponChild.GetComponent<Weapon>();
        Destroy(oldWeapon);

        maxAmmo = weapon.maxAmmo;
        ammo = maxAmmo;
        weaponUI.updateSprite(weapon.UISprite);
        GetComponent<Abilities>().updateWeaponAbility(weapon.abilityIcon);
        LevelInfo.Instance.currWeapon = newWeapon;
    }

    

    protected virtual void shoot()
    {
        if(weapon != null)
        {
            weapon.shoot();
        }
    }
}
