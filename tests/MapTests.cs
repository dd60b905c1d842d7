/*
 * Drives the map scene through the player's commands and single-frame touches, then checks what
 * the camera, balloon, sprites and labels show. Each test starts over with Map.Start, which resets
 * the engine and loads the splash scene with the given preferences. Setting "enquete" to "yes"
 * keeps the survey balloon from opening, so later assertions begin with a closed balloon. Touch
 * feeds one finger for one 1/30-second frame, so tests that read the camera while a finger is
 * still down call it once for each phase. With no proxy given, Map.Start points every request at a
 * closed port.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The jobs that need no server, through the player's scenes and commands.</summary>
[Collection("engine")]
public class MapTests
{
	/// <summary>
	/// This is the camera's starting position as Vector3.ToString prints it, with one decimal per
	/// axis; the pinch test expects the camera back here.
	/// </summary>
	const string Home = "(0.0, 350.0, -200.0)";

	[Fact]
	public void SplashLoadsTheMapWithTheSurveyUntilItIsAnswered()
	{
		Map.Start();
		Assert.Null(Map.Find("splash"));
		Assert.True(Map.BalloonOpen);
		Assert.Equal("balloon_second", Map.Sprite("balloon"));
		Assert.Equal(new[] { "enquete(Clone)" }, Map.View);
		Assert.Equal(1, Map.Find("navigation").GetComponent<CanvasScaler>().scaleFactor);

		Map.Run("click EnqueteButton");
		Assert.Contains("OpenURL: http://festival-guide.example/app/school/enquete/", Map.Output.ToString());
		// Answering stores "yes", the same preference the next Map.Start passes to keep the
		// balloon closed.
		Assert.Equal("yes", PlayerPrefs.GetString("enquete", "no"));
		Assert.False(Map.BalloonOpen);
		Assert.Empty(Map.View);

		Map.Start(null, "enquete", "yes");
		Assert.False(Map.BalloonOpen);
	}

	[Fact]
	public void PanFollowsTheFingerAndSpringsBackInsideTheBounds()
	{
		Map.Start(null, "enquete", "yes");
		Map.Run("drag 375 400 375 800");
		// The 400-pixel drag up the screen moves the camera from z -200 to -340.5, and x and
		// height stay unchanged.
		Assert.Equal("(0.0, 350.0, -340.5)", Map.Camera.position.ToString());

		// Past the soft bound, the release springs back; past the hard bound, the move is skipped.
		Map.Run("drag 375 400 375 1300");
		// The 900-pixel drag ends at z -350, which is the soft bound after the spring back.
		Assert.Equal("(0.0, 350.0, -350.0)", Map.Camera.position.ToString());
		Map.Start(null, "enquete", "yes");
		Touch(TouchPhase.Began, 375, 400);
		Touch(TouchPhase.Moved, 375, 889);
		// At y 889 the camera stands at z -380, beyond the soft bound; the move to y 1300 would
		// pass the hard bound, so z stays at -380.
		Assert.Equal(-380, Map.Camera.position.z, 0);
		Touch(TouchPhase.Moved, 375, 1300);
		Assert.Equal(-380, Map.Camera.position.z, 0);
		Touch(TouchPhase.Ended, 375, 1300);
		Player.Frames(1);
		// After the release, one call of Player.Frames brings z back to -350 within three
		// decimals.
		Assert.Equal(-350, Map.Camera.position.z, 3);
	}

	/// <summary>
	/// Sets the touch list for exactly one engine frame of 1/30 second and then empties it, so the
	/// next frame sees no finger.
	/// </summary>
	static void Touch(TouchPhase phase, float x, float y)
	{
		Input.touches = new[] { new Touch { phase = phase, position = new Vector2(x, y) } };
		Engine.Frame(1 / 30f);
		Input.touches = new Touch[0];
	}

	[Fact]
	public void DragEndClearsTheBalloonView()
	{
		Map.Start(null, "enquete", "yes");
		// 375 662 is label1's screen point, so the finger rests on building1, and holding it 0.2
		// seconds fills the view.
		Touch(TouchPhase.Began, 375, 662);
		Player.Frames(0.2f);
		Assert.NotEmpty(Map.View);
		Touch(TouchPhase.Moved, 375, 900);
		// Moving before the release makes the touch a drag, and the drag's end empties the view
		// and closes the balloon.
		Touch(TouchPhase.Ended, 375, 900);
		Player.Frames(0.1f);
		Assert.Empty(Map.View);
		Assert.False(Map.BalloonOpen);
	}

	[Fact]
	public void PinchZoomsAndClampsOrReturnsHomeOnRelease()
	{
		Map.Start(null, "enquete", "yes");
		// The fingers spread from 150 to 550 pixels apart; one such pinch lowers the camera from
		// height 350 to 95.5 and brings z from -200 to -70.4.
		Map.Run("pinch 300 600 450 600 100 600 650 600");
		Assert.Equal(95.5, Map.Camera.position.y, 1);
		Assert.Equal(-70.4, Map.Camera.position.z, 1);
		Map.Run("pinch 300 600 450 600 100 600 650 600", "pinch 300 600 450 600 100 600 650 600");
		// Two more of the same pinch stop at height 15 rather than going lower.
		Assert.Equal(15, Map.Camera.position.y, 3);

		Map.Start(null, "enquete", "yes");
		// Pinching inwards after a pan sends the camera back to Home.
		Map.Run("drag 375 400 375 800", "pinch 100 600 650 600 300 600 450 600");
		Assert.Equal(Home, Map.Camera.position.ToString());
	}

	[Fact]
	public void FloorsHideWhatStandsAboveAndLimitTaps()
	{
		Map.Start(null, "enquete", "yes");
		Map.Run("click floor2");
		// Selecting floor2 swaps its sprite, removes building3 and hides label3, which stand above
		// it.
		Assert.Equal(new[] { "floor1", "floor2_selected", "floor3" }, new[] { Map.Sprite("floor1"), Map.Sprite("floor2"), Map.Sprite("floor3") });
		Assert.NotNull(Map.Find("building2"));
		Assert.Null(Map.Find("building3"));
		Assert.False(Map.Find("label3").GetComponent<Text>().enabled);

		Map.Run("tap 375 662");
		Assert.False(Map.BalloonOpen);
		Map.Run("click floor1");
		Assert.Null(Map.Find("building2"));
		// Clicking the selected floor1 again clears the selection, brings building3 back and
		// restores floor1's plain sprite.
		Map.Run("click floor1");
		Assert.Null(FloorButton.floor);
		Assert.NotNull(Map.Find("building3"));
		Assert.Equal("floor1", Map.Sprite("floor1"));

		// 486 736 lies near label2's point (484.6, 759.0); this tap on building2 opens the balloon
		// and moves the camera to a height of about 101.4 and z -20.
		Map.Run("click floor2", "tap 486 736");
		Assert.True(Map.BalloonOpen);
		Assert.InRange(Map.Camera.position.y, 101.3, 101.5);
		Assert.Equal(-20, Map.Camera.position.z, 3);
	}

	[Fact]
	public void LabelsStandOnTheirBuildingAndHideByDistance()
	{
		Map.Start(null, "enquete", "yes");
		// Each label sits at its building's screen point, and label1's point matches the 375 662
		// taps the other tests use.
		Assert.Equal("(375.0, 661.9)", Map.Find("label1").GetComponent<RectTransform>().anchoredPosition.ToString());
		Assert.Equal("(484.6, 759.0)", Map.Find("label2").GetComponent<RectTransform>().anchoredPosition.ToString());
		// From the home position label1 is hidden and label3 is shown; after the tap brings the
		// camera close, label1 shows.
		Assert.False(Map.Find("label1").GetComponent<Text>().enabled);
		Assert.True(Map.Find("label3").GetComponent<Text>().enabled);

		Map.Run("tap 375 662");
		Assert.True(Map.Find("label1").GetComponent<Text>().enabled);
	}

	[Fact]
	public void SettingsOpensItsViewsAndCloseResetsTheButtons()
	{
		Map.Start(null, "enquete", "yes");
		Map.Run("click settings");
		Assert.Equal("settings_selected", Map.Sprite("settings"));
		Assert.Equal(new[] { "settings(Clone)" }, Map.View);
		Map.Run("click HowToUse");
		Assert.Equal(new[] { "howtouse(Clone)" }, Map.View);
		Map.Run("click settings", "click settings", "click ContactUs");
		Assert.Equal(new[] { "contactus(Clone)" }, Map.View);
		Map.Run("click Form", "click Twitter");
		Assert.Contains("OpenURL: http://festival-guide.example/question.html", Map.Output.ToString());
		Assert.Contains("OpenURL: https://twitter.com/example_guide", Map.Output.ToString());

		Map.Run("click search");
		Assert.Equal("search_selected", Map.Sprite("search"));
		// Close empties the view, closes the balloon and puts the plain sprites back on settings,
		// search and the balloon.
		Map.Run("click close");
		Assert.False(Map.BalloonOpen);
		Assert.Empty(Map.View);
		Assert.Equal("settings", Map.Sprite("settings"));
		Assert.Equal("search", Map.Sprite("search"));
		Assert.Equal("balloon", Map.Sprite("balloon"));

		Map.Run("click search");
		Assert.True(Map.BalloonOpen);
		// Search toggles: a second click closes the balloon that the first opened.
		Map.Run("click search");
		Assert.False(Map.BalloonOpen);
	}

	[Fact]
	public void StudentModeIsStoredAndRestored()
	{
		Map.Start(null, "enquete", "yes");
		// The toggle under GakuinseiMode writes "gakuinsei" as "yes"; reopening shows it on, and
		// toggling again writes "no".
		Map.Run("click settings", "click GakuinseiMode", "toggle Toggle");
		Assert.Equal("yes", PlayerPrefs.GetString("gakuinsei", "no"));
		Map.Run("click close", "click settings", "click GakuinseiMode");
		Assert.True(Map.Find("Toggle").GetComponent<Toggle>().isOn);
		Map.Run("toggle Toggle");
		Assert.Equal("no", PlayerPrefs.GetString("gakuinsei", "no"));
	}

	[Fact]
	public void LocationShowsTheMarkerAndTheCameraFollowsUntilStopped()
	{
		Map.Start(null, "enquete", "yes");
		Transform pin = Map.Find("pin").transform;
		Renderer marker = Map.Find("marker").GetComponent<Renderer>();
		Assert.False(marker.enabled);
		// A GPS fix at the campus shows the marker and moves the camera to (0, 100, -50).
		Map.Run("gps 35.73177 139.59248");
		Assert.True(marker.enabled);
		Assert.Equal("(0.0, 100.0, -50.0)", Map.Camera.position.ToString());

		// The click turns following off, so the new fix moves the pin but not the camera.
		Map.Run("click location", "gps 35.7320 139.5930");
		Assert.Equal("location", Map.Sprite("location"));
		Assert.NotEqual("(0.0, 0.0, 0.0)", pin.position.ToString());
		Assert.Equal("(0.0, 100.0, -50.0)", Map.Camera.position.ToString());

		Map.Run("click location", "beacon 2956 2756 1");
		Assert.Equal("location_selected", Map.Sprite("location"));
		// With following on again, the beacon places the pin at (9, 13.5, 9) and the camera at the
		// pin plus (0, 100, -50).
		Assert.Equal("(9.0, 13.5, 9.0)", pin.position.ToString());
		Assert.Equal("(9.0, 113.5, -41.0)", Map.Camera.position.ToString());

		// A fix away from the campus hides the marker and stops following, and so does the beacon
		// reading after the next click.
		Map.Run("gps 35.74 139.6");
		Assert.False(marker.enabled);
		Assert.Equal("location", Map.Sprite("location"));
		Map.Run("click location", "beacon 9000 2856 0");
		Assert.False(marker.enabled);
		Assert.Equal("location", Map.Sprite("location"));

		// A drag also stops following and clears isLocation.
		Map.Run("click location", "drag 100 100 100 300");
		Assert.Equal("location", Map.Sprite("location"));
		Assert.False(Map.Find("pin").GetComponent<Location>().isLocation);
	}
}
