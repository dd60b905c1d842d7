/*
 * Opens the ranking balloon and then fetches the rankings over HTTP in a coroutine. On success the
 * list of genres goes to the first Balloon on the object named "balloon". On failure a single
 * ranking row is placed under view to show an error message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Ranking : MonoBehaviour {

    public Sprite defaultSprite;
    public Sprite selectedSprite;
    public GameObject view;

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnRankingButtonClick()
    {
        Camera.main.GetComponent<Handle>().OpenBalloonRanking();
        // The balloon is opened before the request, so it is already visible while the download
        // runs.
        StartCoroutine(ShowGenres());
    }

    public IEnumerator ShowGenres()
    {
        //url
        string url = "http://api.example/app/gakuin/ranking/";
        //こうしんじょうほうにあくせすしに行く
        WWW www = new WWW(url);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            GameObject obj = Instantiate(Resources.Load("ranking"), Vector3.zero, Quaternion.identity) as GameObject;
            obj.transform.SetParent(view.transform, false);
            // The error row keeps only its Genre text; Line is destroyed.
            Destroy(obj.transform.FindChild("Line").gameObject);
            obj.transform.FindChild("Genre").GetComponent<Text>().text = "通信エラー";
            yield break;
        }
        //こうしんじょうCHANGERFORJSON.FROMJSON
        List<RankingWithGenre> ranks = JsonHelper.ListFromJson<RankingWithGenre>(www.text);
        // Finds the balloon by name on each call, so exactly that object name must exist in the
        // scene.
        GameObject.Find("balloon").GetComponents<Balloon>()[0].AddGenre(ranks);
    }
}

//www.textちょうのもの
[System.Serializable]
public class RankingWithGenre
{
    public string genre;
    /// <summary>
    /// Each genre carries its own list, which RankingButton later passes back to the balloon.
    /// </summary>
    public List<Info> informations;
}
