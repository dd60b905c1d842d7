using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Starts the program as the player does, and reads what the map shows.</summary>
static class Map
{
	public static StringWriter Output;

	/// <summary>
	/// A fresh start with these preferences (key, value, ...); requests go through the proxy given,
	/// else to a closed port, so that none leaves this machine.
	/// </summary>
	public static void Start(string proxy = null, params string[] prefs)
	{
		Engine.Reset();
		FloorButton.floor = null;
		for (int i = 0; i < prefs.Length; i += 2) PlayerPrefs.SetString(prefs[i], prefs[i + 1]);
		Environment.SetEnvironmentVariable("http_proxy", proxy ?? "http://127.0.0.1:" + ClosedPort());
		Console.SetOut(Output = new StringWriter());
		Player.Load("Splash");
	}

	static int ClosedPort()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	public static void Run(params string[] lines)
	{
		foreach (string line in lines) Player.Run(line);
	}

	public static GameObject Find(string name) => GameObject.Find(name);
	public static Transform Camera => Find("Main Camera").transform;
	public static string Sprite(string name) => Find(name).GetComponent<Image>().sprite.name;
	public static string Text(string name) => Find(name).GetComponent<Text>().text;
	public static bool BalloonOpen => Find("balloon").transform.localScale.x > 0;

	/// <summary>The names of the views in the balloon, in their order.</summary>
	public static string[] View => Find("view").transform.Cast<Transform>().Select(c => c.name).ToArray();
}
