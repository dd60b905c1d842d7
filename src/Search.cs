/*
 * Toggles search mode. The button sprite follows isSearch, and the Handle on the main camera opens
 * or closes the search balloon.
 */
using UnityEngine;
using UnityEngine.UI;

public class Search : MonoBehaviour {

    public Button searchButton;
    public Sprite defaultSprite;
    public Sprite selectedSprite;
	public bool isSearch;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnSearchButtonClick(){
        if (isSearch)
        {
            disableSearch();
            // Closing goes through the same close handler that Settings uses.
            Camera.main.GetComponent<Handle>().OnCloseButtonClick();
        }
        else
        {
            // The flag and sprite change before the balloon opens.
            enableSearch();
            Camera.main.GetComponent<Handle>().OpenBalloon2();
        }
    }

    public void enableSearch()
    {
        searchButton.image.sprite = selectedSprite;
		isSearch = true;
    }

    public void disableSearch()
    {
        searchButton.image.sprite = defaultSprite;
		isSearch = false;
    }
}
