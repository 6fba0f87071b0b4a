using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//Controls the screen fade
public class FadeScreen : MonoBehaviour
{
	private Image screen; //image to fade in/out

    //Initializes variables
    void Start()
    {
        screen = GetComponent<Image>();
    }

    void Update()
    {
    }

    //Fade the screen
	public void fadeScreen(float alpha, float time, string type)
	{
		StartCoroutine(fade(alpha, time, type));
	}

	//Lerps the transition between screen colors
	private IEnumerator fade(float alpha, float time, string type)
	{
		//So the game doesn't skip over the text
		yield return new WaitForSecondsRealtime(0.2f);

		// This is alpha per second. A time of 0.5 gives 2 per second.
		float fadeSpeed = 1f / time; //over an entire time of transition
		Color newColor = screen.color;

		// Stops within 0.1 of the target and then snaps to it. Unscaled time keeps the fade
		// running while the game is paused.
		while (Mathf.Abs(newColor.a - alpha) > 0.1f)
		{
			if (newColor.a >= alpha)
			{
				newColor.a -= fadeSpeed * Time.unscaledDeltaTime;
				screen.color = newColor;
			}
			else
			{
				newColor.a += fadeSpeed * Time.unscaledDeltaTime;
				screen.color = newColor;
			}
			yield return null;
		}
		newColor.a = alpha;
		screen.color = newColor;

		// type must match one of these strings exactly. Any other value only fades.
		LevelInfo levelInfo = LevelInfo.Instance;

		//Once the screen is faded and the function returns, the level will load what
		//it's supposed to. This saves processing power by not having actions being taken
		//while the screen is faded.
		if (type == "NEXT")
		{
			levelInfo.actuallyNextFloor();
		}
		else if (type == "LOAD")
		{
			levelInfo.actuallyLoadFloor();
		}
		else if (type == "DEATH")
		{
			levelInfo.actuallyDie();
		}
		else if (type == "MINIBOSS")
		{
			levelInfo.actuallyLoadMiniboss();
		}
	}
}
