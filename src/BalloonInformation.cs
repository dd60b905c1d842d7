/*
 * Handles the buttons on one information row. Clicks forward the row's title text and its map and
 * info numbers, set by `Balloon.AddContent`, to the `Handle` on the main camera, or open an edit
 * page built from those numbers in the browser.
 */
using UnityEngine;
using UnityEngine.UI;

public class BalloonInformation : MonoBehaviour {
	private Handle handle;
	public GameObject title;
	public int mapNumber;
	public int infoNumber;

	void Start ()
	{
		handle = Camera.main.GetComponent<Handle> ();
	}
		
	void Update ()
	{

	}
	public void OnNotificateLaterButtonClick()
	{
		handle.OnNotificateLaterButtonClick (title.GetComponent<Text> ().text);
	}
	public void OnReviewButtonClick()
	{
		handle.OnReviewButtonClick (title.GetComponent<Text> ().text,mapNumber,infoNumber);
		Debug.Log (mapNumber);
	}
	public void OnEditButtonClick()
	{
		Application.OpenURL("http://festival-guide.example/app/school/form/map/information/edit/"+mapNumber+"/"+infoNumber+"/");
	}
}
