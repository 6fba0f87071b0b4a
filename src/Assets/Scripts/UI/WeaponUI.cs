using UnityEngine;
using UnityEngine.UI;

//Controls the weapon mode UI (mainly important for charged weapons)
public class WeaponUI : MonoBehaviour
{
	private Text ammo; //text object that displays ammo
	private GameObject reloadBar; //image object that shows reload progress
	private GameObject player; //player object

	//Initializes variables
	private void Start()
	{
		ammo = transform.Find("Ammo").GetComponent<Text>();
		player = GameObject.FindGameObjectWithTag("Player");
		reloadBar = player.transform.Find("Reload Bar").gameObject;
		// Requires a Player-tagged object with a Shooting component and a "Reload Bar" child.
		// Starts by showing a full magazine.
		updateAmmo(player.GetComponent<Shooting>().maxAmmo);
	}

	//Update the sprite displaying the current weapon (scaled to fit within 48 UI pixels)
	public void updateSprite(Sprite sp)
	{
		Image image = transform.Find("Weapon").GetComponent<Image>();
		image.sprite = sp;
		// Scales the longer side to 48. For example, a 96x32 sprite gives a ratio of 0.5 and ends
		// up 48x16.
		float ratio = 48f / Mathf.Max(sp.rect.width, sp.rect.height);
		image.GetComponent<RectTransform>().sizeDelta = new Vector2(sp.rect.width, sp.rect.height) * ratio;
	}

	//Makes reload bar visible, refreshes all parent objects visibility to top
	public void readyReloadBar()
	{
		SpriteRenderer sr = reloadBar.GetComponent<SpriteRenderer>();
		Color newColor = sr.color;
		// GetComponentsInChildren also returns the root's own renderer, so every part becomes
		// fully opaque.
		foreach (SpriteRenderer component in reloadBar.GetComponentsInChildren(typeof(SpriteRenderer)))
		{
			Color newColor2 = component.color;
			newColor2.a = 1f;
			component.color = newColor2;
		}
		newColor.a = 1f;
		sr.color = newColor;
	}

	//Updates reload bar progress
	public void updateReloadBar(float amount, bool isEnded)
	{
		SpriteRenderer barFill = reloadBar.transform.Find("Bar").GetComponent<SpriteRenderer>();
		if (isEnded)
		{
			//Refresh in case of inaccurate decimals
			barFill.transform.localScale = new Vector3(1, 1, 1);
			barFill.transform.localPosition = new Vector3(0f, 0f, 2f);
			reloadBar.SetActive(false);
			return;
		}
		reloadBar.SetActive(true);
		barFill.transform.localScale -= new Vector3(1 * amount, 0, 0);
		// Moving by half the shrink keeps the bar shortening from one side. Amounts over a reload
		// should sum to 1 to empty it.
		barFill.transform.localPosition -= new Vector3(0.5f * amount, 0, 0);
	}

	//Updates the ammo count
	public void updateAmmo(int newAmmo)
	{
		// Only the current count is shown, followed by "/..".
		ammo.text = newAmmo + "/..";
	}
}
