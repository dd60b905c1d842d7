/*
 * Collects a 1 to 3 star rating for one information entry and posts it, together with map and
 * information numbers, to a review endpoint. Star buttons only set starNumber and swap sprites.
 * After a successful post the building information view is shown again and the review is marked in
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Text;//utf-8

public class Review : MonoBehaviour {

    public Button star1Button;
    public Button star2Button;
    public Button star3Button;
    public Sprite defaultSprite;
    public Sprite selectedSprite;
    public GameObject title;
    public Button okButton;
    public int mapNumber;
    public int infoNumber;
    public int starNumber;

    // Use this for initialization
    void Start () {
        //初期値で星３つ
        starNumber = 3;
    }
	
	// Update is called once per frame
	void Update () {
	}

    public void SetTitle(string text)
    {
        title.GetComponent<Text>().text = text;
    }

    public void OnStar1ButtonClick()
    {
        // Only the second and third star sprites change; the first star button keeps its sprite in
        // every case.
        star2Button.image.sprite = defaultSprite;
        star3Button.image.sprite = defaultSprite;
        starNumber = 1;
    }

    public void OnStar2ButtonClick()
    {
        star2Button.image.sprite = selectedSprite;
        star3Button.image.sprite = defaultSprite;
        starNumber = 2;
    }

    public void OnStar3ButtonClick()
    {
        star2Button.image.sprite = selectedSprite;
        star3Button.image.sprite = selectedSprite;
        starNumber = 3;
    }

    public void OnOKButtonClick(){
        StartCoroutine(Post());
    }

    IEnumerator Post()
    {
        //url
        string url = "http://api.example/app/gakuin/form/review/";
        //フォーム作る
        WWWForm form = new WWWForm();
        form.AddField("map_number", mapNumber.ToString());
        form.AddField("information_number", infoNumber.ToString());
        form.AddField("star", starNumber.ToString());
        //送る
        WWW www = new WWW(url, form);
        yield return www;
        // On failure no PlayerPrefs entry is written, and the button text changes to a resend
        // message so another click posts again.
        if (!string.IsNullOrEmpty(www.error))
        {
            okButton.GetComponent<Text>().text = "再送(エラーが起きました)";
        }
        else
        {
            Camera.main.GetComponent<Handle>().ShowBuildingInformation();
            // The key joins both numbers, so mapNumber 2 and infoNumber 5 give "map2info5".
            PlayerPrefs.SetString("map" + mapNumber + "info" + infoNumber, "reviewed");
        }
    }
}
