/*
 * Keeps a label on screen at a point offset from the building in z by gap, updated every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextingWithBuilding : MonoBehaviour {

    public Transform building;
    public float gap;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // The offset is added to world z, not y.
        Vector3 buildingRealHeight = new Vector3(building.position.x, building.position.y, building.position.z + gap);
        GetComponent<RectTransform>().anchoredPosition = new Vector2(Camera.main.WorldToViewportPoint(buildingRealHeight).x * Screen.width, Camera.main.WorldToViewportPoint(buildingRealHeight).y * Screen.height);
    }
}
