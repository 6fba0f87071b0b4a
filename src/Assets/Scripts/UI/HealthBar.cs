using UnityEngine;
using UnityEngine.UI;

//Displays the player's health as heart icons
public class HealthBar : MonoBehaviour
{
	private LevelInfo levelInfo; //checks player health stats
	private int currHealth; //player's current health
	private int maxHealth; //player's maximum health

	//In case of layout with > 20 hp, user a number of a heart icon instead
	//(if max health was 100, there would be 100 heart icons taking up the whole
	//screen - this is very bad!)
	private bool spawnedLast; //whether the flashing heart icon has been placed
	[SerializeField]
	public GameObject fullHeart; //fully filled heart health icon
	[SerializeField]
	public GameObject halfHeart; //half filled heart health icon
	[SerializeField]
	public GameObject emptyHeart; //empty heart health icon
	public GameObject[] hearts; //array of all heart icons to add to health bar

	//Initializes variables
	private void Start()
	{
		levelInfo = LevelInfo.Instance;
		currHealth = levelInfo.getPlayerHealth();
		maxHealth = levelInfo.getMaxPlayerHealth();
		// Starts empty so the first update's destroy loop has nothing to remove.
		hearts = new GameObject[0];
		updateHealth();
	}

	//Updates health bar for UI
	private void Update ()
    {
    	if (currHealth != levelInfo.getPlayerHealth() || maxHealth != levelInfo.getMaxPlayerHealth())
    	{
    		currHealth = levelInfo.getPlayerHealth();
    		maxHealth = levelInfo.getMaxPlayerHealth();
    		updateHealth();
    	}
    }

    //Updates health bar
	private void updateHealth()
	{
		//Destroy existing instantiated icons
		foreach (GameObject item in hearts)
          	Destroy(item);

		//Shows numbers if player health is too high
		if (maxHealth > 20)
		{
			// Above 20 max health, one heart plus "x" and half the health is shown. For example,
			// 37 health shows x18.5.
			hearts = new GameObject[2];
			hearts[0] = Instantiate(fullHeart);
			hearts[0].transform.SetParent(transform);
			hearts[0].transform.localPosition = Vector3.zero;
			hearts[0].transform.localScale = new Vector3(1f, 1f, 1f);
			hearts[0].GetComponent<RectTransform>().sizeDelta = new Vector2(48, 48);
			hearts[1] = new GameObject("NumHearts", typeof(Text));
			hearts[1].transform.SetParent(transform);
			hearts[1].transform.localPosition = Vector3.zero;
			hearts[1].transform.localScale = new Vector3(1f, 1f, 1f);
			hearts[1].GetComponent<RectTransform>().anchoredPosition =  new Vector2(68, 0);

			//Set and style the text
			Text text = hearts[1].GetComponent<Text>();
            text.text = "x" + (currHealth/2f);
            text.fontSize = 18;
            text.fontStyle = FontStyle.Bold;
            text.alignment = TextAnchor.MiddleLeft;
            text.font = levelInfo.getFont();
            return;
		}
		// Each heart holds 2 health, and integer division drops an odd last point. For example, 7
		// max health gives 3 hearts.
		hearts = new GameObject[maxHealth/2];
		spawnedLast = false;

		//Instantiate new heart icons
		for (int i = 0; i < hearts.Length; i++)
		{
			// Heart i covers points 2i+1 and 2i+2. For example, with 5 health, hearts 0 and 1 are
			// full and heart 2 is half.
			if (2 * (i+1) - 1 == currHealth)
			{
				hearts[i] = Instantiate(halfHeart);
				spawnedLast = true;

				//RED FLASHING HALF HEART
				hearts[i].GetComponent<Animator>().Play("halfDamage");
			}
			else if (2 * (i+1) > currHealth)
			{
				hearts[i] = Instantiate(emptyHeart);
				// Only the first empty heart flashes, and only if no half heart did. At full
				// health the last full heart flashes instead. At most one icon flashes, marking
				// where health ends.
				if (!spawnedLast)
				{
					spawnedLast = true;

					//RED FLASHING EMPTY HEART
					hearts[i].GetComponent<Animator>().Play("halfDamage");
				}
			}
			else
			{
				hearts[i] = Instantiate(fullHeart);
				if (i == hearts.Length - 1)
				{
					//RED FLASHING FULL HEART
					hearts[i].GetComponent<Animator>().Play("halfDamage");
					spawnedLast = true;
				}
			}

			//Sets the heart icons to the UI and starts to align them next to one another
			hearts[i].transform.SetParent(transform);
			hearts[i].transform.localPosition = Vector3.zero;
			hearts[i].transform.localScale = new Vector3(1f, 1f, 1f);
			hearts[i].GetComponent<RectTransform>().sizeDelta = new Vector2(48, 48);
			// A 44 px step with 48 px icons makes neighbouring hearts overlap by 4 px.
			hearts[i].GetComponent<RectTransform>().anchoredPosition =  new Vector2(i * 44, 0);
		}
	}
}
