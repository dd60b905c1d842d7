/*
 * Opens the survey page, stores "enquete" = "yes" in PlayerPrefs, then calls `OnCloseButtonClick`
 * on the main camera's `Handle`.
 */
using UnityEngine;
using UnityEngine.UI;

public class Enquete : MonoBehaviour {

	void Start () {
		
	}
		
	void Update () {
		
	}
	public void OnEnqueteButtonClick()
	{
		Application.OpenURL ("http://festival-guide.example/app/school/enquete/");
		PlayerPrefs.SetString ("enquete", "yes");
		Camera.main.GetComponent<Handle> ().OnCloseButtonClick ();
	}
}
