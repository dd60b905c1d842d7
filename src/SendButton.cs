using UnityEngine;

/// <summary>
/// Forwards a send tap to Handle, passing this button's own number.
/// </summary>
public class SendButton : MonoBehaviour {

	//自分の番号
	public int number; 

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnSendButtonClick(){
		Camera.main.GetComponent<Handle>().OnSendButtonClick(number);
	}
}
