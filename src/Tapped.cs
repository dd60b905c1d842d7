using UnityEngine;

/// <summary>
/// Has no behaviour of its own and may serve only as a marker component.
/// </summary>
public class Tapped : MonoBehaviour {
    
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

}
