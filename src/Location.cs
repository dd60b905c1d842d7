/*
 * Places this object on a local map from position updates, with the camera following while
 * isLocation is true. Both Move methods parse a JSON string into local x/z and then either tween
 * the object there or, outside a fixed box, hide the child renderers and turn tracking off.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Location : MonoBehaviour {

    /// <summary>
    /// Decides whether position updates also move the camera; the button handlers, Start and an
    /// out-of-range update all write it.
    /// </summary>
    public bool isLocation;
	public Button locationButton;
    public Sprite defaultSprite;
    public Sprite selectedSprite;

	// Use this for initialization
	void Start () {
        //位置情報をONにしておく
        isLocation = true;
        //被るのを防ぐ
        foreach (Transform child in transform){
            // Iterates direct children only, and each one must have a Renderer or GetComponent
            // returns null and this line throws.
            child.GetComponent<Renderer>().enabled = false;
        }
    }
	
	// Update is called once per frame
	void Update () {
        
	}

    /// <summary>
    /// The JSON is deserialized twice, once per field; a missing or non-numeric value makes
    /// float.Parse throw.
    /// </summary>
    void MoveWithGPS(string latitudeAndLongitude)//nativeBuilder
    {
        //緯度と経度をパースする
        float latitude = float.Parse(JsonUtility.FromJson<LatitudeAndLongitude>(latitudeAndLongitude).latitude);
        float longitude = float.Parse(JsonUtility.FromJson<LatitudeAndLongitude>(latitudeAndLongitude).longitude);

        //地図の左下の緯度経度
        float gapLongitude = 0.24993114f;
        // Offsets are measured from this corner, so a position equal to it maps to x = 0 and z =
        // 0.
        float bottomLeftLongitude = 139.59248f;
        float bottomLeftLatitude = 35.73177f;

        //緯度経度の差(これをメートルに変換する)
        float deltaLongitude = (longitude - bottomLeftLongitude) * 965328.06f;
        float deltaLatitude = (latitude - bottomLeftLatitude) * 1193738.5f;

        //緯度経度N度だけ斜めにして計測してるから戻す計算をする
        float newDeltaLongitude = deltaLongitude * Mathf.Cos(gapLongitude) - deltaLatitude * Mathf.Sin(gapLongitude);
        // Mathf.Sin and Mathf.Cos take radians, so gapLongitude is used as a rotation of about
        // 0.25 radians.
        float newDeltaLatitude = deltaLongitude * Mathf.Sin(gapLongitude) + deltaLatitude * Mathf.Cos(gapLongitude);

        //位置情報を100分の9倍にする(ピクチャーのオブジェクトを2cm単位１にしたので、2cm → 9m)
        float x = newDeltaLongitude / 2024f * 2856f / 100 * 9;
        float z = newDeltaLatitude / 2024f * 2856f / 100 * 9;
        // The box is exclusive and asymmetric in z: z must lie between -250 and 200, x between
        // -200 and 200.
        if (x < 200 && x > -200 && z < 200 && z > -250)
        {
            foreach (Transform child in transform){
                child.GetComponent<Renderer>().enabled = true;
            }
            //現在位置をその位置情報の位置＋車の位置にお越し更新
            transform.DOLocalMove(new Vector3(x, 0, z), 1);

            //もし範囲内だった場合、カメラもそっちに動かす
            if (isLocation)
            {
                // The camera goes to 100 units above the object and 50 units behind it in z,
                // tweened over 1 second like the object.
                Camera.main.transform.DOLocalMove(new Vector3(x, 100, z - 50), 1);
            }
        }
        else
        {
            foreach (Transform child in transform){
                child.GetComponent<Renderer>().enabled = false;
            }
            // Tracking stays off after this, so later in-range updates move only the object until
            // the button turns tracking back on.
            disableLocation();
        }
    }

    /// <summary>
    /// For example pixelX 3856 and pixelY 2856 give x = (3856 - 2856) / 100 * 9 = 90 and z = 0,
    /// which is inside the box.
    /// </summary>
    void MoveWithBeacon(string pixelXYAndFloor)
    {
        //画像のピクセル比とフロアをパースする
        float pixelX = float.Parse(JsonUtility.FromJson<PixelXYAndFloor>(pixelXYAndFloor).pixelX);
        float pixelY = float.Parse(JsonUtility.FromJson<PixelXYAndFloor>(pixelXYAndFloor).pixelY);
        float floor = float.Parse(JsonUtility.FromJson<PixelXYAndFloor>(pixelXYAndFloor).floor);

        //ピクチャーにする(ピクチャーの大きさを２cmにしてるから２８５６×１万倍にして１００分の９をかける)
        float x = (pixelX - 2856) / 100 * 9;
        float z = (2856 - pixelY) / 100 * 9;
        Debug.Log(z);
        if (x < 200 && x > -200 && z < 200 && z > -250)
        {
            foreach (Transform child in transform){
                child.GetComponent<Renderer>().enabled = true;
            }
            //現在位置をその位置情報の位置＋車の位置にお越し更新
            transform.DOLocalMove(new Vector3(x, floor * 1.5f * 9, z), 1);

            //もし範囲内だった場合、カメラもそっちに動かす
            if (isLocation)
            {
                // Height is floor * 13.5, so floor 2 puts the object at y = 27 and the camera at y
                // = 127.
                Camera.main.transform.DOLocalMove(new Vector3(x, floor * 1.5f * 9 + 100, z - 50), 1);
            }
        }
        else
        {
            foreach (Transform child in transform){
                child.GetComponent<Renderer>().enabled = false;
            }
            disableLocation();
        }
    }
    
    /// <summary>
    /// Flips tracking; the sprite always ends up matching isLocation.
    /// </summary>
    public void OnLocationButtonClick(){
        if (isLocation)
        {
            disableLocation();
        }
        else
        {
            enableLocation();
        }
    }

    public void enableLocation(){
        locationButton.image.sprite = selectedSprite;
        isLocation = true;
    }

    public void disableLocation(){
        locationButton.image.sprite = defaultSprite;
        isLocation = false;
    }
}

/// <summary>
/// Values arrive as strings and are converted with float.Parse by the Move methods.
/// </summary>
[System.Serializable]
public class LatitudeAndLongitude
{
    public string latitude;
    public string longitude;
}

[System.Serializable]
public class PixelXYAndFloor
{
    public string pixelX;
    public string pixelY;
    public string floor;
}
