using UnityEngine;

//add statement
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the "Map" scene as soon as the splash scene starts.
/// </summary>
public class Splash : MonoBehaviour
{
	void Start ()
	{
		SceneManager.LoadScene ("Map");

	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
