/*
 * Each Information component belongs to a building: it registers with the main camera's Handle
 * while rendered and fetches that building's entries from a web endpoint keyed by mapNumber.
 * PopupInformation shows one random title in a floating popup for ten seconds. BalloonInformation
 * passes every entry, a single error entry or a no-information notice to the Balloon on the
 * "balloon" object. JsonHelper wraps a top-level JSON array so JsonUtility can read it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/* 建物に関する情報管理クラス */
public class Information : MonoBehaviour {
	int id;
	Handle handle;
	/* 地図識別番号 */
    public int mapNumber;
    
	/* Use this for initialization */
	void Start () {
		handle = Camera.main.GetComponent<Handle> ();
	}

	void Update () {
    }

	void OnBecameVisible() {
		// Keeps the id from Popup so Popdown removes this building's own entry.
		id = handle.Popup (gameObject);
    }

	void OnBecameInvisible() {
		handle.Popdown (id);
    }

	/* 吹き出し情報 */
    public IEnumerator PopupInformation() {
        string url = "http://campusmap.example:8080/app/gakuin/map/information/" + mapNumber + "/";
		WWW www = new WWW (url);
		yield return www;
		if(!string.IsNullOrEmpty(www.error)) {
			Debug.LogError("www Error:"+www.error);
			yield break;
		}

		List<Info> info = JsonHelper.ListFromJson<Info>(www.text);
		if (www.text != "[]") {
			/* 情報吹き出し座標生成 */
			Vector3 popupPosition = transform.position;
			popupPosition.y += 3.5f;
			// A random z shift of up to 2 units keeps popups over nearby buildings from lining up
			// exactly.
			popupPosition.z += Random.Range(-2f, 0f);
	
			/* 情報吹き出しのプレハブ読み込み・生成 */
			GameObject popup = Instantiate(Resources.Load("popup"), popupPosition, Quaternion.identity) as GameObject;
			popup.transform.DOScale(new Vector3(0.0f, 0.0f, 0), 0f);
	
			/* 情報吹き出しタイトルテキスト取得 */
			/* ランダムマジック */
			popup.transform.FindChild("title").GetComponent<PopupText>().AddText(info[Random.Range(0, info.Count)].title);
	
			/* 情報吹き出し適用 */
			popup.transform.DOScale(new Vector3(1.0f, 1.0f, 1), 1f).SetEase (Ease.OutElastic);
			yield return new WaitForSeconds (10f);
			/* 情報吹き出し破棄 */
			popup.transform.DOScale(new Vector3(0.0f, 0.3f, 1), 0.5f);
			// The delay matches the 0.5 s shrink, so the popup disappears after it has collapsed.
			Destroy (popup.gameObject, 0.5f);
		}
    }

	public IEnumerator BalloonInformation() {
		string url = "http://campusmap.example:8080/app/gakuin/map/information/" + mapNumber + "/";
		WWW www = new WWW (url);
		yield return www;
		if (!string.IsNullOrEmpty (www.error)) {
			List<Info> infos = new List<Info>();
			Info info = new Info ();
			info.title = "通信エラー: "+www.error;
			// The error entry uses "0" for the number and every review, so Balloon can show it
			// like a normal entry.
			info.map = mapNumber.ToString(); info.number = info.review1 = info.review2 = info.review3 = "0";
			infos.Add (info);
			GameObject.Find("balloon").GetComponents<Balloon>()[0].AddText (infos, mapNumber);
			yield break;
		}
		if(www.text != "[]"){
			List<Info> infos = JsonHelper.ListFromJson<Info>(www.text);
			GameObject.Find("balloon").GetComponents<Balloon>()[0].AddText (infos, mapNumber);
		}else{
			GameObject.Find ("balloon").GetComponents<Balloon> () [0].NoInformation (mapNumber);
		}
	}

}

[System.Serializable]
public class Info {
	/// <summary>
	/// Field names must match the JSON keys, because JsonUtility maps fields by name.
	/// </summary>
	public string map;
	public string title;
	public string number;
	public string review3;
	public string review2;
	public string review1;
	public string image;
	public string content;
}

public class JsonHelper{
	public static List<T> ListFromJson<T>(string json) {
		// JsonUtility can't read a top-level array, so "[…]" becomes { "list": […]} and is read
		// into Wrapper's list.
		string newJson = "{ \"list\": "+json+"}";
		Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>> (newJson);
		return wrapper.list;
	}

	[System.Serializable]
	private class Wrapper<T> {
		public List<T> list;
	}
}
