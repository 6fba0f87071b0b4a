using UnityEngine;

//The shooting script for the tutorial player
public class TutorialShooting : Shooting
{
	private LevelInfo levelInfo; //keeps track of player's stats

	//Initializes variables
	private void Start()
	{
		levelInfo = LevelInfo.Instance;
		weapon = gameObject.transform.Find("FireObject").GetChild(0).GetComponent<Weapon>();
		weaponUI = weaponUIObject.GetComponent<WeaponUI>();
		swapWeapon(LevelInfo.Instance.currWeapon);
		// The weapon stays hidden until allowShooting is called.
		weapon.gameObject.SetActive(false); //weapon is hidden until player is allowed to shoot
	}

	//Updates player input
	private void Update()
	{
		//Changed according to bool variables in the tutorial manager
		if (!TutorialManager.TutInstance.isPlayerMobile() || !TutorialManager.TutInstance.canPlayerShoot())
		{
			// Returns before any input is read, so nothing fires while immobile or during text.
			return;
		}

		//Normal shooting and reloading again
		if (Time.time >= nextFireTime && !reloading && ammo > 0 && Input.GetButtonDown("Fire1"))
        {
        	shoot();
        	ammo -= 1;
        	weaponUI.updateAmmo(ammo);
        	if (ammo == 0)
        		reload();
        	// Shots are spaced 1/fireRate seconds apart. A rate of 4 gives 0.25 s.
        	nextFireTime = Time.time + 1f / levelInfo.getPlayerFireRate();
        }
        if (Input.GetKeyDown(KeyCode.R) && ammo < maxAmmo && !reloading)
        	reload();
	}

	//Shows that the player can now shoot
	public void allowShooting()
	{
		weaponUIObject.SetActive(true);
        weapon.gameObject.SetActive(true);
	}
}
