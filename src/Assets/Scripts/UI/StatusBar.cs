using UnityEngine;
using UnityEngine.UI;

//Displays player's status on the bottom left (i.e. current floor)
public class StatusBar : MonoBehaviour
{
	private LevelInfo levelInfo; //player levelInfo/stats
	private Text text; //text object to set

	//Initializes variables
	private void Start()
	{
		// Requires an object tagged "LevelInfo". The text is rebuilt every frame.
		levelInfo = GameObject.FindGameObjectWithTag("LevelInfo").GetComponent<LevelInfo>();
		text = GetComponent<Text>();
	}

	//Sets the text based on player's current floor
	private void Update()
	{
		text.text = "Floor: " + levelInfo.getFloor();
	}
}
