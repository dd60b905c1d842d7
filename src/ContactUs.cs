/*
 * Button handlers that open an external contact form or a social-media page in the system browser.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContactUs : MonoBehaviour {

	void Start () {
		
	}
		
	void Update () {
		
	}
	public void OnFormButtonClick()
	{
		Application.OpenURL("http://festival-guide.example/question.html");
	}
	public void OnTwitterButtonClick()
	{
		Application.OpenURL("https://twitter.com/example_guide");
	}
}
