using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//Updates player's force bar for UI
public class ForceBar : MonoBehaviour
{
	private GameObject fill; //UI part in charge of the color of the bar
	private GameObject bar; //UI part in charge of bar's background (should always be light grey)
	private float currForce; //player's current force count
	private float maxForce; //player's maximum force count
	private float barSize; //length of the bar in terms of pixels
	private Image fillImage; //image component of the fill
	private Image barImage; //imame component of the bar background
	private Color origColor; //default alpha color of the bar
	private Color barColor; //alpha color of the bar background

	//Initializes variables
	private void Start()
	{
		// GameObject.Find searches the whole scene by name, so there must be exactly one "Fill"
		// and one "Bar".
		fill = GameObject.Find("Fill");
		bar = GameObject.Find("Bar");
		fillImage = fill.GetComponent<Image>();
		barImage = bar.GetComponent<Image>();
		origColor = fillImage.color;
		barColor = barImage.color;
		barSize = GetComponent<RectTransform>().rect.width;
		currForce = LevelInfo.Instance.getForceBar();
		maxForce = LevelInfo.Instance.getMaxForceBar();
		// maxForce must be above zero, or the ratio is not a number.
		updateBar(currForce / maxForce);
	}

	//Checks for updates to the players force
	private void Update ()
    {
    	if (LevelInfo.Instance.getForceBar() != currForce || LevelInfo.Instance.getMaxForceBar() != maxForce)
    	{
    		currForce = LevelInfo.Instance.getForceBar();
    		maxForce = LevelInfo.Instance.getMaxForceBar();
    		updateBar(currForce / maxForce);
    	}
    }

    //Update the length of the bar. Recalculates barSize in case UI
    //has been messed with for some reason.
	private void updateBar(float percentage)
	{
		barSize = GetComponent<RectTransform>().rect.width;
		// Pulls the right edge in by the empty share. For example, a width of 200 at 30% gives
		// offsetMax.x -140.
		fill.GetComponent<RectTransform>().offsetMax = new Vector2(-barSize * (1-percentage), fill.GetComponent<RectTransform>().offsetMax.y);
	}

	//Flashes the bar red and back a couple times
	public void flashRed()
	{
		StartCoroutine(flash(0.35f));
	}
	private IEnumerator flash(float time)
	{
		float currTime = 0f;
		// Colours toggle every 0.075 s for 0.35 s in scaled time, about five switches. The first
		// frame turns red, and the originals are restored at the end.
		float interval = 0.075f;
		float nextInterval = 0f;
		bool flash = false;
		Color newColor = new Color(0.4862745f, 0f, 0.11764706f, 1f);
		while (currTime < time)
		{
			currTime += Time.deltaTime;
			if (currTime > nextInterval)
			{
				nextInterval = currTime + interval;
				if (flash)
				{
					barImage.color = barColor;
					fillImage.color = origColor;
				}
				else
				{
					barImage.color = newColor;
					fillImage.color = newColor;
				}
				flash = !flash;
			}
			yield return null;
		}
		fillImage.color = origColor;
		barImage.color = barColor;
	}
}
