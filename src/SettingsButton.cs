/*
 * Forwards the three settings menu clicks to matching methods on the Handle attached to the main
 * camera.
 */
using UnityEngine;

public class SettingsButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnHowToUseButtonClick(){
        Camera.main.GetComponent<Handle>().OnHowToUseButtonClick();
    }

    public void OnGakuinseiModeButtonClick()
    {
        Camera.main.GetComponent<Handle>().OnGakuinseiModeButtonClick();
    }

    public void OnContactUsButtonClick()
    {
        Camera.main.GetComponent<Handle>().OnContactUsButtonClick();
    }
    
}
