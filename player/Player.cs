// The start: does the engine player's part. It builds the scenes that the engine would load,
// runs their frames on the engine stand-in, and delivers the touches, presses and location fixes
// typed on standard input, one command a line (README.md lists them).
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
	/// <summary>
	/// Each simulated frame advances the clock by a thirtieth of a second, so the settle time of
	/// 1.5 s comes to 45 frames.
	/// </summary>
	const float FrameTime = 1 / 30f;
	/// <summary>Time run after each command, enough for its tweens and requests to finish.</summary>
	const float Settle = 1.5f;

	/// <summary>
	/// The builders are registered before Main runs; Engine.Frame calls the one for a pending load
	/// only after removing the old roots, so each builder just creates its objects.
	/// </summary>
	static Player()
	{
		Engine.scenes["Splash"] = () => new GameObject("splash").AddComponent<Splash>();
		Engine.scenes["Map"] = BuildMap;
		// Basics gets two cube transforms, the second placed three units along x.
		Engine.scenes["Basics"] = () =>
		{
			var basics = new GameObject("demo").AddComponent<Basics>();
			basics.cubeA = new GameObject("cubeA").transform;
			basics.cubeB = new GameObject("cubeB").transform;
			basics.cubeB.position = new Vector3(3, 0, 0);
		};
		Engine.scenes["Sequences"] = () => new GameObject("demo").AddComponent<Sequences>().target = new GameObject("target").transform;
	}

	public static void Main(string[] args)
	{
		// With no argument the first scene is Splash.
		Load(args.Length > 0 ? args[0] : "Splash");
		string line;
		// Reading ends at end of input, so a piped script ends the program after its last line.
		while ((line = System.Console.ReadLine()) != null)
		{
			// A throwing command is reported and skipped, so one bad line does not end the
			// session; for example "tap" with no numbers indexes past the end of n.
			try { Run(line); }
			catch (System.Exception e) { System.Console.WriteLine("cannot run \"" + line + "\": " + e.Message); }
		}
	}

	/// <summary>Loads the scene at the end of the next frame and runs settle seconds of frames.</summary>
	public static void Load(string scene, float settle = Settle)
	{
		SceneManager.LoadScene(scene);
		// Frames run after the request so that the new scene is built, and its scripts and tweens
		// have run, before the next command is read.
		Frames(settle);
	}

	public static void Frames(float seconds)
	{
		// The frame count is rounded rather than truncated, so 1.5 s gives 45 frames despite float
		// error in the division; a time under half a frame runs none.
		for (int i = 0; i < System.Math.Round(seconds / FrameTime); i++) Engine.Frame(FrameTime);
	}

	public static void Run(string line)
	{
		// RemoveEmptyEntries lets words be separated by any number of spaces; a blank line gives
		// no words and is ignored.
		string[] w = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return;
		// n[i] is word w[i + 1] read as a number with the invariant culture, so "1.5" reads the
		// same on every machine; a word that is not a number becomes 0. For "click ok 2", n is {0,
		// 2}.
		float[] n = w.Skip(1).Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0).ToArray();
		switch (w[0])
		{
			// A tap is a touch that begins and ends at one point, taking the same twelve frames as
			// a drag.
			case "tap": Touches(new[] { new Vector2(n[0], n[1]) }, new[] { new Vector2(n[0], n[1]) }); break;
			case "drag": Touches(new[] { new Vector2(n[0], n[1]) }, new[] { new Vector2(n[2], n[3]) }); break;
			// pinch takes eight numbers, both fingers' start points and then both end points, and
			// moves the two fingers together.
			case "pinch": Touches(new[] { new Vector2(n[0], n[1]), new Vector2(n[2], n[3]) }, new[] { new Vector2(n[4], n[5]), new Vector2(n[6], n[7]) }); break;
			// The optional third word picks which of several objects with that name to press,
			// counting from 1; it is n[1] because n[0] is the name. With no match, ?. skips the
			// press, but the settle frames still run.
			case "click": Named(w[1], w.Length > 2 ? (int)n[1] : 1)?.GetComponent<Button>().Press(); break;
			// The typed text is every word after the name, joined by single spaces, so runs of
			// spaces in the command become one.
			case "type": Named(w[1], 1).GetComponent<InputField>().text = string.Join(" ", w.Skip(2)); break;
			// XOR with true flips the toggle whatever its state.
			case "toggle": Named(w[1], 1).GetComponent<Toggle>().isOn ^= true; break;
			// The coordinate words are put in unparsed, as JSON string values, so they reach the
			// handler exactly as typed.
			case "gps": Fix("MoveWithGPS", "{\"latitude\":\"" + w[1] + "\",\"longitude\":\"" + w[2] + "\"}"); break;
			case "beacon": Fix("MoveWithBeacon", "{\"pixelX\":\"" + w[1] + "\",\"pixelY\":\"" + w[2] + "\",\"floor\":\"" + w[3] + "\"}"); break;
			// wait runs only the given time and skips the settle; "wait 2" runs 60 frames.
			case "wait": Frames(n[0]); return;
			// The name is the rest of the line, so names with spaces such as "Main Camera" work;
			// show returns before the settle frames, so the scene's clock does not move.
			case "show": foreach (GameObject g in Engine.All(true).Where(g => g.name == line.Substring(5).Trim()).ToList()) Show(g, ""); return;
			default: System.Console.WriteLine("unknown command: " + line); return;
		}
		// Every other command is followed by 45 frames, so whatever it starts has finished before
		// the next line.
		Frames(Settle);
	}

	/// <summary>The Nth active object of that name, in the order they stand.</summary>
	static GameObject Named(string name, int nth)
	{
		// All(true) goes parents-first and leaves out inactive objects together with their
		// subtrees, so Skip(nth - 1) counts matches in hierarchy order among visible branches
		// only.
		GameObject g = Engine.All(true).Where(o => o.name == name).Skip(nth - 1).FirstOrDefault();
		if (g == null) System.Console.WriteLine("no active object named " + name);
		return g;
	}

	/// <summary>The fix goes to the pin as the device's native side sends it.</summary>
	static void Fix(string method, string json) => GameObject.Find("pin").SendMessage(method, json);

	/// <summary>Fingers put down at the first points, moved in ten steps to the second, and lifted.</summary>
	static void Touches(Vector2[] from, Vector2[] to)
	{
		const int steps = 10;
		// s goes from 0 to 11: frame 0 is Began at the start points, frames 1 to 10 are Moved with
		// k from 0.1 to 1, and frame 11 is Ended, twelve frames in all.
		for (int s = 0; s <= steps + 1; s++)
		{
			// Min holds k at 1 on the Ended frame, so the fingers lift where the last move ended.
			float k = System.Math.Min(s, steps) / (float)steps;
			TouchPhase phase = s == 0 ? TouchPhase.Began : s > steps ? TouchPhase.Ended : TouchPhase.Moved;
			// Finger i keeps fingerId i on every frame and sits at from[i] plus k times the way to
			// to[i]; to needs at least as many points as from. For "drag 0 0 100 50", s = 3 puts
			// the finger at (30, 15).
			Input.touches = from.Select((p, i) => new Touch { fingerId = i, phase = phase, position = p + new Vector2((to[i].x - p.x) * k, (to[i].y - p.y) * k) }).ToArray();
			Engine.Frame(FrameTime);
		}
		// Clearing the touches after the lift stops later frames from seeing the ended fingers
		// again.
		Input.touches = new Touch[0];
	}

	/// <summary>
	/// One line per object, then the active children two spaces further in; an inactive child is
	/// left out with everything under it.
	/// </summary>
	static void Show(GameObject g, string indent)
	{
		string line = indent + g.name + " " + g.transform.position;
		// Scale is printed only when x or y differs from 1; z is not looked at.
		if (g.transform.localScale.x != 1 || g.transform.localScale.y != 1) line += " scale " + g.transform.localScale;
		if (g.GetComponent<Text>() is Text t) line += " \"" + t.text + "\"" + (t.enabled ? "" : " (hidden)");
		// Newlines are written as \n so that each object stays on one output line.
		if (g.GetComponent<TextMesh>() is TextMesh tm) line += " \"" + tm.text.Replace("\n", "\\n") + "\"";
		if (g.GetComponent<Renderer>() is Renderer r && !r.enabled) line += " (hidden)";
		if (g.GetComponent<Image>()?.sprite is Sprite sprite) line += " [" + sprite.name + "]";
		// A size is printed only for a RawImage that has a texture and a LayoutElement giving its
		// preferred width and height.
		if (g.GetComponent<RawImage>()?.texture != null && g.GetComponent<LayoutElement>() is LayoutElement l) line += " image " + l.preferredWidth + "x" + l.preferredHeight;
		if (g.GetComponent<Button>() is Button b && !b.enabled) line += " (disabled)";
		if (g.GetComponent<Toggle>() is Toggle toggle) line += toggle.isOn ? " (on)" : " (off)";
		if (g.GetComponent<InputField>() is InputField input) line += " \"" + input.text + "\"";
		System.Console.WriteLine(line);
		foreach (Transform c in g.transform)
			if (c.gameObject.activeSelf) Show(c.gameObject, indent + "  ");
	}

	static GameObject Make(string name, Transform parent, Vector3 position)
	{
		var g = new GameObject(name);
		// Passing false keeps the child's values local, so the position set next is relative to
		// the parent.
		g.transform.SetParent(parent, false);
		g.transform.localPosition = position;
		return g;
	}

	static Button MakeButton(string name, Transform parent, string sprite, System.Action onClick = null)
	{
		GameObject g = Make(name, parent, Vector3.zero);
		g.AddComponent<Image>().sprite = new Sprite(sprite);
		var button = g.AddComponent<Button>();
		if (onClick != null) button.onClick.AddListener(onClick);
		return button;
	}

	static Canvas MakeCanvas(string name)
	{
		var canvas = new GameObject(name).AddComponent<Canvas>();
		canvas.gameObject.AddComponent<CanvasScaler>();
		return canvas;
	}

	/// <summary>The map: camera, buildings on three floors, labels, pin, balloon and the four canvases.</summary>
	static void BuildMap()
	{
		// The camera stands 350 up and 200 back, tilted 60 degrees down; the tag makes it
		// Camera.main, which the frame loop uses to decide which renderers are visible.
		var camera = new GameObject("Main Camera") { tag = "MainCamera" };
		camera.AddComponent<Camera>().fieldOfView = 60;
		camera.transform.position = new Vector3(0, 350, -200);
		camera.transform.eulerAngles = new Vector3(60, 0, 0);
		var handle = camera.AddComponent<Handle>();
		new GameObject("EventSystem").AddComponent<EventSystem>();

		var buildings = new GameObject("buildings");
		Vector3[] places = { new Vector3(0, 0, 0), new Vector3(40, 1.5f, 30), new Vector3(-40, 3, -30), new Vector3(50, 0, -60) };
		for (int i = 0; i < places.Length; i++)
		{
			// Buildings are named building1 to building4 and carry mapNumber 1 to 4, following
			// their order in places.
			GameObject b = Make("building" + (i + 1), buildings.transform, places[i]);
			b.AddComponent<BoxCollider>().size = new Vector3(20, 1.5f, 20);
			b.AddComponent<Renderer>();
			b.AddComponent<Information>().mapNumber = i + 1;
		}

		// The labels come after the buildings because each one finds its building by name under
		// buildings.
		var labels = new GameObject("labels").AddComponent<Canvas>().transform;
		var near = Make("label1", labels, Vector3.zero);
		near.AddComponent<Text>().text = "building1";
		var texting = near.AddComponent<Texting>();
		texting.building = buildings.transform.FindChild("building1");
		texting.hidable = true;
		texting.magnitude = 300;
		var upstairs = Make("label3", labels, Vector3.zero);
		upstairs.AddComponent<Text>().text = "building3";
		upstairs.AddComponent<Texting>().building = buildings.transform.FindChild("building3");
		var roof = Make("label2", labels, Vector3.zero);
		roof.AddComponent<Text>().text = "building2";
		var withBuilding = roof.AddComponent<TextingWithBuilding>();
		withBuilding.building = buildings.transform.FindChild("building2");
		withBuilding.gap = 10;

		// Fix finds this object by the name "pin", so the name has to stay.
		var pin = new GameObject("pin");
		Make("marker", pin.transform, Vector3.zero).AddComponent<Renderer>();
		var location = pin.AddComponent<Location>();
		location.selectedSprite = new Sprite("location_selected");

		var balloon = new GameObject("balloon");
		balloon.AddComponent<Image>();
		// This "view" object is shared: the balloon, the ranking and the handle all receive it as
		// their view.
		var content = Make("view", balloon.transform, Vector3.zero);
		var balloonScript = balloon.AddComponent<Balloon>();
		balloonScript.view = content;
		balloonScript.empty = new Sprite("star_empty");
		balloonScript.half = new Sprite("star_half");
		balloonScript.full = new Sprite("star_full");
		// The close button can call the camera's Handle here because that component was added at
		// the start.
		MakeButton("close", balloon.transform, "close", handle.OnCloseButtonClick);

		var navigation = MakeCanvas("navigation");
		var settingsButton = MakeButton("settings", navigation.transform, "settings");
		// Settings and Search live on their own button's object, so their listeners can only be
		// added once the component exists, after MakeButton.
		var settings = settingsButton.gameObject.AddComponent<Settings>();
		settingsButton.onClick.AddListener(settings.OnSettingsButtonClick);
		(settings.settingsButton, settings.defaultSprite, settings.selectedSprite) = (settingsButton, settingsButton.image.sprite, new Sprite("settings_selected"));
		var searchButton = MakeButton("search", navigation.transform, "search");
		var search = searchButton.gameObject.AddComponent<Search>();
		searchButton.onClick.AddListener(search.OnSearchButtonClick);
		(search.searchButton, search.defaultSprite, search.selectedSprite) = (searchButton, searchButton.image.sprite, new Sprite("search_selected"));

		var rankingCanvas = MakeCanvas("rankingCanvas");
		var rankingButton = MakeButton("ranking", rankingCanvas.transform, "ranking");
		var ranking = rankingButton.gameObject.AddComponent<Ranking>();
		rankingButton.onClick.AddListener(ranking.OnRankingButtonClick);
		ranking.view = content;

		var floorCanvas = MakeCanvas("floorCanvas");
		var floors = floorCanvas.gameObject.AddComponent<FloorButton>();
		floors.buildings = buildings;
		floors.floor1 = MakeButton("floor1", floorCanvas.transform, "floor1", floors.OnFloor1ButtonTapped);
		floors.floor2 = MakeButton("floor2", floorCanvas.transform, "floor2", floors.OnFloor2ButtonTapped);
		floors.floor3 = MakeButton("floor3", floorCanvas.transform, "floor3", floors.OnFloor3ButtonTapped);
		(floors.default1, floors.default2, floors.default3) = (floors.floor1.image.sprite, floors.floor2.image.sprite, floors.floor3.image.sprite);
		(floors.selected1, floors.selected2, floors.selected3) = (new Sprite("floor1_selected"), new Sprite("floor2_selected"), new Sprite("floor3_selected"));

		var locationCanvas = MakeCanvas("locationCanvas");
		// The location script was created with the pin, so its handler can be passed straight to
		// MakeButton.
		location.locationButton = MakeButton("location", locationCanvas.transform, "location", location.OnLocationButtonClick);
		location.defaultSprite = location.locationButton.image.sprite;

		// The handle is wired last because it needs every object built above.
		handle.balloon = (RectTransform)balloon.transform;
		handle.view = content;
		handle.pin = pin;
		handle.locationButton = location.locationButton.gameObject;
		handle.floorButton = floorCanvas.gameObject;
		handle.rankingButton = rankingButton.gameObject;
		handle.settingButton = settingsButton.gameObject;
		handle.searchButton = searchButton.gameObject;
		handle.defaultBallon = new Sprite("balloon");
		handle.secondBalloon = new Sprite("balloon_second");
		// The balloon's first sprite is the default one, created just above.
		balloon.GetComponent<Image>().sprite = handle.defaultBallon;
		(handle.navigation, handle.ranking, handle.floor, handle.location) = (navigation, rankingCanvas, floorCanvas, locationCanvas);
	}
}
