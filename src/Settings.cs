/*
 * Toggles settings mode like Search does, but opens the settings balloon instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class Settings : MonoBehaviour {

	public Button settingsButton;
	public Sprite defaultSprite;
    public Sprite selectedSprite;
	public bool isSettings;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnSettingsButtonClick(){
        if (isSettings)
        {
            disableSettings();
            // Closing uses the shared close handler on the main camera's Handle.
            Camera.main.GetComponent<Handle>().OnCloseButtonClick();
        }
        else
        {
            enableSettings();
            Camera.main.GetComponent<Handle>().OpenBalloonSettings(); 
        }
    }

    public void enableSettings()
    {
        // Sprite and flag change together, so they stay in step.
        settingsButton.image.sprite = selectedSprite;
        isSettings = true;
    }

    public void disableSettings()
    {
        settingsButton.image.sprite = defaultSprite;
        isSettings = false;
    }
}
