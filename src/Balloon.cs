/*
 * Fills the `view` container with prefab rows loaded from Resources: information entries, a
 * ranking header, genre buttons, a placeholder and a send button. `AddText` and `AddTextInRanking`
 * first destroy every child of `view`, then call `AddContent`. `AddContent` sorts the entries by
 * weighted review average and builds one "information" row per entry. Each row gets its text, a
 * review count, star sprites and an image fetched by the `GetImage` coroutine. The "gakuinsei"
 * PlayerPrefs string decides whether the send button and each row's Edit child are kept. A
 * per-entry "map…info…" key marks entries already reviewed on this device.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI; 

public class Balloon : MonoBehaviour {
	public GameObject view;
	public Sprite empty;
	public Sprite half;
	public Sprite full;
	void Start ()
	{
	}
		
	void Update ()
	{

	}
		
	/// <summary>
	/// Appends the placeholder without clearing `view`, so it is added after whatever rows are
	/// already there.
	/// </summary>
	public void NoInformation(int number)
	{
		GameObject noInformation = Instantiate (Resources.Load ("noinformation"), Vector3.zero, Quaternion.identity) as GameObject;
		noInformation.transform.SetParent (view.transform, false);
		AddSendButton (number);
	}
	public void AddText(List<Info> infos,int number)
	{ 
		// `Destroy` takes effect at the end of the frame, so the old children are still counted
		// under `view` while the new rows are added.
		foreach (Transform child in view.transform)
		{
			Destroy(child.gameObject);
		}
		AddContent (infos, true);
		AddSendButton (number);
	}
	public void AddTextInRanking(List<Info> infos,string genre)
	{ 
		foreach (Transform child in view.transform)
		{
			Destroy(child.gameObject);
		}
		GameObject rankingTitle = Instantiate (Resources.Load ("rankingtitle"), Vector3.zero, Quaternion.identity) as GameObject;
		rankingTitle.transform.SetParent (view.transform, false);
		rankingTitle.transform.FindChild ("Title").gameObject.GetComponent<Text> ().text = "TOP5";
		rankingTitle.transform.FindChild ("Top5").gameObject.GetComponent<Text> ().text = "ジャンル: "+genre;
		AddContent (infos, false);
	}
	public void AddContent(List<Info> infos,bool editable){
		// Sorts the caller's list in place, highest average first; `List.Sort` is unstable, so
		// entries with equal averages may swap order.
		infos.Sort (Compare);
		int ranking = 0;
		foreach (Info info in infos)
		{
			// Incremented before use, so the first sorted entry is shown as rank 1.
			ranking++;
			GameObject information = Instantiate (Resources.Load ("information"), Vector3.zero, Quaternion.identity) as GameObject;
			information.transform.SetParent (view.transform, false);
			if(editable){
				information.transform.FindChild ("Title").gameObject.GetComponent<Text> ().text = info.title;
			}else{
				information.transform.FindChild ("Title").gameObject.GetComponent<Text> ().text = (ranking).ToString()+"位:"+info.title;
			}
			information.transform.FindChild ("Content").gameObject.GetComponent<Text> ().text = info.content;
			// `review1`..`review3` are counts of 1-, 2- and 3-star ratings held as strings;
			// `int.Parse` throws if any is null or not numeric.
			int numberOfReviews = int.Parse( info.review1 ) + int.Parse( info.review2 ) + int.Parse( info.review3 );
			Transform review = information.transform.FindChild ("Review");
			// Key example: map "2" and number "5" give "map2info5". Unreviewed rows append the
			// count and ")" to the prefab's existing text.
			if (PlayerPrefs.GetString ("map" + info.map + "info" + info.number, "not_reviewed") == "not_reviewed") {
				review.gameObject.GetComponent<Text>().text += numberOfReviews+")";
			} else {
				review.gameObject.GetComponent<Text>().text = "評価済み(現在の評価数"+numberOfReviews+")";
				review.gameObject.GetComponent<Text> ().color = Color.white;
				review.gameObject.GetComponent<Button>().enabled = false;
			}
			// A zero total skips the star block, which avoids dividing by zero, and leaves the
			// prefab's default star sprites.
			if ((int.Parse (info.review1) + int.Parse (info.review2) + int.Parse (info.review3)) != 0) {
				// Weighted mean from 1 to 3. Example: counts 1, 0, 3 give (1+0+9)/4 = 2.5, so
				// Star2 is full (≥1.75) and Star3 is half (2.25–2.75).
				float average = (float)(int.Parse (info.review1) + (int.Parse (info.review2) *2) + ((int.Parse (info.review3) * 3)))/ (float)(int.Parse (info.review1) + int.Parse (info.review2) + int.Parse (info.review3));
				review.transform.FindChild ("Star1").gameObject.GetComponent<Image>().sprite =full;
				if (average >= 1.25 && average < 1.75)
				{
					review.transform.FindChild ("Star2").gameObject.GetComponent<Image>().sprite = half;
				}
				else if(average >=1.75)
				{
					review.transform.FindChild ("Star2").gameObject.GetComponent<Image>().sprite = full;
				}
				if (average >= 2.25 && average < 2.75)
				{
					review.transform.FindChild ("Star3").gameObject.GetComponent<Image>().sprite = half;
				}
				else if(average >=2.75)
				{
					review.transform.FindChild ("Star3").gameObject.GetComponent<Image>().sprite = full;
				}
			}
			// `info.image` is a path appended to the fixed host; each download runs as its own
			// coroutine and fills its row when done.
			if (info.image != null) {
				StartCoroutine (GetImage (information, "http://festival-guide.example" + info.image));
			}
			// Edit is removed when the flag is "no" or unset, or for ranking rows (`editable`
			// false).
			if (PlayerPrefs.GetString ("gakuinsei", "no") == "no"||!editable) {
					Destroy (information.transform.FindChild ("Edit").gameObject);
				}
				// These ids are read by the row's `BalloonInformation` when its review or edit
				// button is clicked.
				information.GetComponent<BalloonInformation>().mapNumber=int.Parse(info.map);
				information.GetComponent<BalloonInformation>().infoNumber=int.Parse(info.number);
		}
	}
	/// <summary>
	/// Returns `bv.CompareTo(av)`, so higher averages sort first; unrated entries score 0 and sort
	/// last.
	/// </summary>
	private static int Compare(Info a,Info b)
	{
		float av;
		if (int.Parse (a.review1) + int.Parse (a.review2) + int.Parse (a.review3) > 0) {
			av = (float)(int.Parse (a.review1) + (int.Parse (a.review2) *2) + ((int.Parse (a.review3) * 3)))/ (float)(int.Parse (a.review1) + int.Parse (a.review2) + int.Parse (a.review3));
		} else {
			av = 0;
		}
		float bv;
		if (int.Parse (b.review1) + int.Parse (b.review2) + int.Parse (b.review3) > 0) {
			bv = (float)(int.Parse (b.review1) + (int.Parse (b.review2) *2) + ((int.Parse (b.review3) * 3)))/ (float)(int.Parse (b.review1) + int.Parse (b.review2) + int.Parse (b.review3));
		} else {
			bv = 0;
		}
		return bv.CompareTo(av);
	}
	public void AddSendButton(int number)
	{
		// Only the exact value "yes" adds the button; `number` is handed to `SendButton`.
		if(PlayerPrefs.GetString("gakuinsei","no")=="yes"){
			GameObject sendButton = Instantiate (Resources.Load ("sendbutton"), Vector3.zero, Quaternion.identity) as GameObject;
			sendButton.transform.SetParent (view.transform, false);
			sendButton.GetComponent<SendButton> ().number = number;
		}
	}
	IEnumerator GetImage(GameObject information,string url)
	{
		var www = new WWW(url);
		yield return www;
		GameObject image = information.transform.FindChild ("Image").gameObject;
		image.GetComponent<RawImage>().texture = www.textureNonReadable;
		// Keeps the aspect ratio. Example: preferred width 300 and a 640×480 texture give height
		// 300*480/640 = 225.
		image.GetComponent<LayoutElement> ().preferredHeight = image.GetComponent<LayoutElement> ().preferredWidth * image.GetComponent<RawImage> ().texture.height / image.GetComponent<RawImage> ().texture.width;
	}
	/// <summary>
	/// Does not clear `view`; each button stores its genre's list and name for use when it is
	/// pressed.
	/// </summary>
	public void AddGenre(List<RankingWithGenre> ranks)
	{
		foreach(RankingWithGenre rank in ranks){
			GameObject rankingButton = Instantiate (Resources.Load ("ranking"), Vector3.zero, Quaternion.identity) as GameObject;
			rankingButton.transform.SetParent (view.transform, false);
			rankingButton.transform.FindChild ("Genre").gameObject.GetComponent<Text> ().text = rank.genre;
			rankingButton.GetComponent<RankingButton> ().infos = rank.informations;
			rankingButton.GetComponent<RankingButton> ().genre = rank.genre;
		}
	}
		
}
