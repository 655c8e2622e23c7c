/*
 * Switches the main camera between a lit preview and a plain view. The lit preview uses the static
 * background colour and turns on the Antialiasing, NoiseAndGrain and SFRenderer effects; the plain
 * view uses a fixed background colour and turns them off.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityStandardAssets.ImageEffects;

public class LightButton : MonoBehaviour
{
	public static Color backgroundColor = Color.black;


	// Use this for initialization
	void Start()
	{
		// The lit preview starts off.
		Off();
	}
	
	public void Push(bool on)
	{
		if (on)
			On();
		else
			Off();
	}

	private void On()
	{
		Camera.main.backgroundColor = backgroundColor;
		Camera.main.GetComponent<Antialiasing>().enabled = true;
		Camera.main.GetComponent<NoiseAndGrain>().enabled = true;
		Camera.main.GetComponent<SFRenderer>().enabled = true;
	}

	private void Off()
	{
		Camera.main.backgroundColor = new Color(0f, 0.215f, 0.57f, 0f);
		Camera.main.GetComponent<Antialiasing>().enabled = false;
		Camera.main.GetComponent<NoiseAndGrain>().enabled = false;
		Camera.main.GetComponent<SFRenderer>().enabled = false;
	}
}
