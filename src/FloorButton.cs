/*
 * Three buttons select a floor and hide the building parts above it. The static `floor` holds the
 * selected index 0–2, or null when none is selected. Tapping a different floor swaps the sprites
 * and recomputes which children are hidden. Tapping the selected floor again clears the selection
 * and shows every child.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloorButton : MonoBehaviour {

	public Button floor1, floor2, floor3;
	public Sprite default1, default2, default3, selected1, selected2, selected3;
	public GameObject buildings;
	/// <summary>
	/// Static, so it is shared by every `FloorButton` instance and keeps its value when a scene
	/// reloads.
	/// </summary>
	static public int? floor = null;
		
	void Start ()
	{
		
	}
		
	void Update ()
	{
		
	}

	public void OnFloor1ButtonTapped ()
	{
		// Lifted nullable comparison: null != 0 is true, so the first tap with nothing selected
		// selects floor 1.
		if (floor != 0) {
			floor = 0; 
			floor1.image.sprite = selected1;
			floor2.image.sprite = default2; 
			floor3.image.sprite = default3;
			removeUpstairs (floor);
		} else {
			floor = null;
			floor1.image.sprite = default1; 
			putBackAllFloors ();
		}
	}
	public void OnFloor2ButtonTapped ()
	{
		if (floor != 1) {
			floor = 1; 
			floor1.image.sprite = default1;
			floor2.image.sprite = selected2; 
			floor3.image.sprite = default3;
			removeUpstairs (floor);
		} else {
			floor = null;
			floor2.image.sprite = default2; 
			putBackAllFloors ();
		}

	}
	public void OnFloor3ButtonTapped ()
	{
		if (floor != 2) {
			floor = 2; 
			floor1.image.sprite = default1;
			floor2.image.sprite = default2; 
			floor3.image.sprite = selected3;
			removeUpstairs (floor);
		} else {
			floor = null;
			floor3.image.sprite = default3; 
			putBackAllFloors ();
		}
	}
	private void removeUpstairs (int? selectedFloor)
	{
		// Resets first so that moving from a lower floor to a higher one shows parts that were
		// hidden before.
		putBackAllFloors ();
		foreach (Transform child in buildings.transform) {
			// Threshold is index × 1.5 in local y. Index 1 gives 1.5, hiding children above y =
			// 1.5; index 0 hides every child above y = 0.
			double? thresholdHeight = selectedFloor.HasValue?selectedFloor.Value * 1.5:(double?)null;
			if (thresholdHeight.HasValue && child.localPosition.y > thresholdHeight.Value)
				child.gameObject.SetActive (false);
		}
	}
	private void putBackAllFloors ()
	{
		foreach (Transform child in buildings.transform) {
			child.gameObject.SetActive (true);
		}
	}
}
