/*
 * Shows the warning text only when the active colour space is not Linear.
 */
using UnityEngine;
using UnityEngine.UI;

public class WarningLinearColorSpace : MonoBehaviour {

	public Text warningText;

	// Use this for initialization
	public void Start () {
		warningText.enabled = QualitySettings.activeColorSpace != ColorSpace.Linear;
	
	}
	

}
