using UnityEngine;
using Cinemachine;

//Shakes the screen to mimic an earthquake/impact hit on the player
public class ScreenShake : MonoBehaviour
{
	public static ScreenShake Instance { get; private set; } //singleton
	private CinemachineVirtualCamera vCamera; //reference to the player's virtual camera
	private float shakeTime; //length of shake

	//Initialize variables
	private void Start()
	{
		Instance = this;
		shakeTime = 0f;
		vCamera = GetComponent<CinemachineVirtualCamera>();
	}

	//Check if time for screen shake has ended (shake() is called multiple times over the course of its duration)
	private void Update()
	{
		// After shakeTime, shake(0) zeroes the gain every frame, since intensities below 0.01
		// always apply.
		if (Time.time > shakeTime)
		{
			shake(0f);
		}
	}

	//Start screen shake
	public void shake(float intensity, float time = 0f)
	{
		CinemachineBasicMultiChannelPerlin vCameraPerlin = vCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();

		//Change in intensity
		if (vCameraPerlin.m_AmplitudeGain < intensity || intensity < .01f)
		{
			vCameraPerlin.m_AmplitudeGain = intensity;
		}

		//Initial shake
		if (time != 0f)
		{
			shakeTime = Time.time + time;
		}
	}
}
