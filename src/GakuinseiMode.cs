/*
 * Keeps a toggle in step with the "gakuinsei" PlayerPrefs string, which `Balloon` reads to show
 * the send button and edit controls.
 */
using UnityEngine;
using UnityEngine.UI;

public class GakuinseiMode : MonoBehaviour {
	public Toggle gakuinseiMode;
	void Start ()
	{
		// Only turns the toggle on; any stored value other than "yes" leaves the scene's default
		// state.
		if (PlayerPrefs.GetString ("gakuinsei", "no") == "yes") {
			gakuinseiMode.isOn = true;
		}
	}
		
	void Update ()
	{

	}
	public void OnValueChanged(bool mode)
	{
		if (mode) {
			PlayerPrefs.SetString ("gakuinsei", "yes");
		} else {
			PlayerPrefs.SetString ("gakuinsei", "no");
		}
	}
}
