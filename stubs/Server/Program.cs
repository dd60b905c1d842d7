// Stand-in for the festival's server: a small ASP.NET app bound to 127.0.0.1 that answers the
// scripts' requests by path, from the spots in data.json beside it. The scripts' hosts are reached
// through the setting http_proxy, which points at it.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class FestivalServer
{
	/// <summary>Starts serving at url (http://127.0.0.1:PORT; port 0 takes a free one).</summary>
	public static WebApplication Start(string url)
	{
		WebApplicationBuilder builder = WebApplication.CreateBuilder();
		builder.Logging.ClearProviders();
		WebApplication app = builder.Build();
		app.Urls.Add(url);
		string folder = AppContext.BaseDirectory;
		JsonArray spots = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "data.json"))).AsArray();

		app.MapGet("/app/gakuin/map/information/{map}/", (string map) => Json(spots.Where(s => (string)s["map"] == map)));
		app.MapGet("/app/gakuin/ranking/", () => Json(spots.GroupBy(s => (string)s["genre"]).Select(g =>
			new JsonObject { ["genre"] = g.Key, ["informations"] = new JsonArray(g.OrderByDescending(Average).Take(5).Select(s => s.DeepClone()).ToArray()) })));
		app.MapPost("/app/gakuin/form/review/", (HttpRequest request) =>
		{
			IFormCollection form = request.Form;
			JsonNode spot = spots.FirstOrDefault(s => (string)s["map"] == form["map_number"] && (string)s["number"] == form["information_number"]);
			string count = "review" + form["star"];
			if (spot == null || spot[count] == null) return Results.NotFound();
			spot[count] = (int.Parse((string)spot[count]) + 1).ToString();
			return Results.Ok();
		});
		app.MapGet("/media/{file}", (string file) => Results.File(Path.Combine(folder, Path.GetFileName(file)), "image/png"));
		app.Start();
		return app;
	}

	/// <summary>The average star of a spot's reviews, 0 where it has none.</summary>
	static double Average(JsonNode s)
	{
		int[] n = new[] { 1, 2, 3 }.Select(i => int.Parse((string)s["review" + i])).ToArray();
		return n.Sum() == 0 ? 0 : (n[0] + 2.0 * n[1] + 3.0 * n[2]) / n.Sum();
	}

	static IResult Json(System.Collections.Generic.IEnumerable<JsonNode> items) =>
		Results.Text(new JsonArray(items.Select(i => i.DeepClone()).ToArray()).ToJsonString(), "application/json");

	public static void Main(string[] args) => Start(args.Length > 0 ? args[0] : "http://127.0.0.1:5080").WaitForShutdown();
}
