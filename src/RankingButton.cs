using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A single category button. It holds that category's spots and hands them to the balloon when
/// tapped.
/// </summary>
public class RankingButton : MonoBehaviour {

    public List<Info> infos;
    public string genre;

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnGenreButtonClick()
    {
        GameObject.Find("balloon").GetComponents<Balloon>()[0].AddTextInRanking(infos, genre);
    }
}
