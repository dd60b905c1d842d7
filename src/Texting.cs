/*
 * Keeps a text label over a building on screen each frame and hides it when the building is too
 * far away or sits above the selected floor.
 */
using UnityEngine;
using UnityEngine.UI;

public class Texting : MonoBehaviour {

    public Transform building;
    public bool hidable;
    public int magnitude;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Viewport coordinates run 0 to 1, so multiplying by the screen size gives pixels.
        GetComponent<RectTransform>().anchoredPosition = new Vector2(Camera.main.WorldToViewportPoint(building.position).x * Screen.width, Camera.main.WorldToViewportPoint(building.position).y * Screen.height);
        // The distance check only applies when hidable is true.
        if(magnitude < (Camera.main.transform.position - building.transform.position).magnitude && hidable)
        {
            GetComponent<Text>().enabled = false;
        }else
        {
            float? floorHeight = FloorButton.floor * 1.5f; 
            // A null floorHeight skips this test. For example floor 2 gives 3, so a building at
            // local y 4.5 is hidden.
            if(floorHeight != null && building.transform.localPosition.y > floorHeight)
            {
                GetComponent<Text>().enabled = false;
            }else
            {
                GetComponent<Text>().enabled = true;
            }
        }
    }
}
