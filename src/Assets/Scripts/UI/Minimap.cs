using UnityEngine;

//Displays a minimap of the surrounding rooms/corridors when the player moves around
public class Minimap : MonoBehaviour
{
	[SerializeField]
	public Transform player; //player transform component

	//This function is called from player each time the player moves from one room to the next.
	//It effectively allows for an 'automatic' panning on re-centering features. The Area objects
	//are children of the minimap UI object that move together acting as if the minimap is panning.
	public void changeLocation()
	{
		Vector3 newLocation = player.position;
		// Keeps its own z, so only x and y follow the player. The Area children move with it.
		newLocation.z = transform.position.z;
		transform.position = newLocation;
	}
}
