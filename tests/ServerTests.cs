/*
 * Runs the map against FestivalServer started on this machine, whose address Serve hands to
 * Map.Start as the proxy, so the festival's host names in requests reach it. Each test taps
 * buildings or clicks buttons through the player. It then reads the entries in the balloon's view,
 * with their child texts and star sprites, or the preferences, URLs and notifications the clicks
 * leave behind. The using declaration stops the server when a test ends. The unreachable-server
 * test and the popup-text test start no server.
 */
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The jobs that reach the festival's server, with its stand-in serving on this machine.</summary>
[Collection("engine")]
public class ServerTests
{
	/// <summary>
	/// Port 0 lets the system choose a free port, and the URL the server reports becomes the proxy;
	/// "enquete" is set to "yes" ahead of the given preferences so no survey covers the map.
	/// </summary>
	static WebApplication Serve(params string[] prefs)
	{
		WebApplication server = FestivalServer.Start("http://127.0.0.1:0");
		Map.Start(server.Urls.First(), new[] { "enquete", "yes" }.Concat(prefs).ToArray());
		return server;
	}

	/// <summary>
	/// Gives the n-th entry of the balloon's view, counting from 0 in the order shown.
	/// </summary>
	static Transform Entry(int n) => Map.Find("view").transform.Cast<Transform>().ElementAt(n);
	static string Text(Transform t, string child) => t.FindChild(child).GetComponent<Text>().text;
	/// <summary>
	/// Gives the sprite name of star n, from 1 to 3, under an entry's Review child.
	/// </summary>
	static string Star(Transform entry, int n) => entry.FindChild("Review/Star" + n).GetComponent<Image>().sprite.name;

	[Fact]
	public void BuildingTapFillsTheBalloonWithTheMapsSpotsByAverage()
	{
		using WebApplication server = Serve();
		Map.Run("tap 375 662");
		Assert.True(Map.BalloonOpen);
		Assert.Equal(-50, Map.Camera.position.z, 3);
		Assert.Equal(new[] { "information(Clone)", "information(Clone)", "information(Clone)" }, Map.View);
		Assert.Equal(new[] { "焼きそば屋台", "写真部展示", "書道部展示" }, Enumerable.Range(0, 3).Select(i => Text(Entry(i), "Title")));
		Assert.Equal("ソース焼きそば一皿300円", Text(Entry(0), "Content"));
		Assert.Equal("評価する(現在の評価数4)", Text(Entry(0), "Review"));
		// The entries are ordered by average: the first shows 2.5 stars (full, full, half), the
		// second 2 and the third none.
		Assert.Equal(new[] { "star_full", "star_full", "star_half" }, new[] { Star(Entry(0), 1), Star(Entry(0), 2), Star(Entry(0), 3) });
		Assert.Equal(new[] { "star_full", "star_full", "star_empty" }, new[] { Star(Entry(1), 1), Star(Entry(1), 2), Star(Entry(1), 3) });
		Assert.Equal(new[] { "star_empty", "star_empty", "star_empty" }, new[] { Star(Entry(2), 1), Star(Entry(2), 2), Star(Entry(2), 3) });
		// An entry with an image gets height 150; the second entry has no texture, and no Edit
		// button shows outside student mode.
		Assert.Equal(150, Entry(0).FindChild("Image").GetComponent<LayoutElement>().preferredHeight);
		Assert.Null(Entry(1).FindChild("Image").GetComponent<RawImage>().texture);
		Assert.Null(Entry(0).FindChild("Edit"));

		Map.Start(server.Urls.First(), "enquete", "yes");
		Map.Run("tap 255 588");
		// A building with no spots gives a single noinformation entry.
		Assert.Equal(new[] { "noinformation(Clone)" }, Map.View);
	}

	[Fact]
	public void StudentModeShowsEditAndTheSendButtonLast()
	{
		using WebApplication server = Serve("gakuinsei", "yes");
		Map.Run("tap 375 662");
		Assert.Equal("sendbutton(Clone)", Map.View.Last());
		// "Edit 2" is the second entry's button, and its URL ends with map 1 and spot 2; the send
		// button's URL names map 1 only.
		Map.Run("click Edit 2", "click sendbutton(Clone)");
		Assert.Contains("OpenURL: http://festival-guide.example/app/school/form/map/information/edit/1/2/", Map.Output.ToString());
		Assert.Contains("OpenURL: http://campusmap.example/app/gakuin/form/map/information/1/", Map.Output.ToString());

		Map.Start(server.Urls.First(), "enquete", "yes", "gakuinsei", "yes");
		Map.Run("tap 255 588");
		// Student mode adds the send button even when the building has no spots.
		Assert.Equal(new[] { "noinformation(Clone)", "sendbutton(Clone)" }, Map.View);
	}

	[Fact]
	public void AServerThatCannotBeReachedGivesOneErrorEntry()
	{
		// With no server, requests go to a closed port, so the tap gives one entry whose title
		// begins with the error text and whose review count is 0.
		Map.Start(null, "enquete", "yes");
		Map.Run("tap 375 662");
		Assert.Single(Map.View);
		Assert.StartsWith("通信エラー: ", Text(Entry(0), "Title"));
		Assert.Equal("評価する(現在の評価数0)", Text(Entry(0), "Review"));

		Map.Run("click close", "click ranking");
		Assert.Equal(new[] { "rankingtitle(Clone)", "ranking(Clone)" }, Map.View);
		// The ranking's genre list fails the same way, showing one row with the error text and no
		// Line child.
		Assert.Equal("通信エラー", Text(Entry(1), "Genre"));
		Assert.Null(Entry(1).FindChild("Line"));
	}

	[Fact]
	public void RankingListsGenresAndEachGenresTopFive()
	{
		using WebApplication server = Serve("gakuinsei", "yes");
		Map.Run("click ranking");
		Assert.True(Map.BalloonOpen);
		Assert.Equal("ランキング", Text(Entry(0), "Title"));
		Assert.Equal(new[] { "模擬店", "展示", "ステージ" }, Enumerable.Range(1, 3).Select(i => Text(Entry(i), "Genre")));

		// The third genre's top five holds only two spots, so the view is the TOP5 title plus two
		// entries; the long title is shown whole, and no Edit shows even in student mode.
		Map.Run("click ranking(Clone) 3");
		Assert.Equal("TOP5", Text(Entry(0), "Title"));
		Assert.Equal("ジャンル: ステージ", Text(Entry(0), "Top5"));
		Assert.Equal(new[] { "1位:ダンス部公演", "2位:軽音楽部ライブ～秋の学園祭スペシャルステージ～全力で演奏します" }, Enumerable.Range(1, 2).Select(i => Text(Entry(i), "Title")));
		Assert.Null(Entry(1).FindChild("Edit"));
		Assert.Equal(3, Map.View.Length);
	}

	[Fact]
	public async System.Threading.Tasks.Task ReviewPostsTheStarsAndMarksTheSpotReviewed()
	{
		using WebApplication server = Serve();
		Map.Run("tap 375 662", "click Review 2");
		Assert.Equal(new[] { "review(Clone)" }, Map.View);
		Assert.Equal("写真部展示", Map.Text("Title"));
		Map.Run("click Star1");
		// Stars light up to the one clicked, so Star1 alone is on; Star2 is the last one clicked
		// before OK posts.
		Assert.Equal(new[] { "star_on", "star_off", "star_off" }, new[] { Map.Sprite("Star1"), Map.Sprite("Star2"), Map.Sprite("Star3") });
		Map.Run("click Star2", "click OK");
		// The post sets the key map1info2 to reviewed, raises the entry's count to 3 and disables
		// its Review button, so clicking it again opens no review view.
		Assert.Equal("reviewed", PlayerPrefs.GetString("map1info2", "not_reviewed"));
		Assert.Equal("評価済み(現在の評価数3)", Text(Entry(1), "Review"));
		Assert.False(Entry(1).FindChild("Review").GetComponent<Button>().enabled);
		Map.Run("click Review 2");
		Assert.Equal(3, Map.View.Length);
		// This is a separate request whose host name is not resolved, because it goes through the
		// proxy that Serve set.
		Assert.Contains("\"review2\":\"3\"", new WWW("http://campusmap.example:8080/app/gakuin/map/information/1/").text);

		Map.Run("click Review 1");
		Assert.Equal(new[] { "review(Clone)" }, Map.View);
		await server.StopAsync();
		// With the server stopped, OK fails, so the button shows the retry text and map1info1
		// stays not_reviewed.
		Map.Run("click OK");
		Assert.Equal("再送(エラーが起きました)", Map.Text("OK"));
		Assert.Equal("not_reviewed", PlayerPrefs.GetString("map1info1", "not_reviewed"));
	}

	[Fact]
	public void HeadlinesPopOverUpToThreeBuildingsInViewWhileNoBalloonIsOpen()
	{
		using WebApplication server = Serve();
		Map.Run("wait 10");
		GameObject[] popups = GameObject.FindGameObjectsWithTag("popup");
		// After 10 seconds with no balloon open, two or three popups stand over buildings in view,
		// and each title is a spot title with its line breaks removed.
		Assert.InRange(popups.Length, 2, 3);
		string[] titles = { "焼きそば屋台", "写真部展示", "書道部展示", "たこ焼き", "軽音楽部ライブ～秋の学園祭スペシャルステージ～全力で演奏します", "ダンス部公演" };
		Assert.All(popups, p => Assert.Contains(p.transform.FindChild("title").GetComponent<TextMesh>().text.Replace("\n", ""), titles));
		// 3.5 above a building with spots (map 3 has none), and up to 2 in front of it.
		Vector3[] tops = { new Vector3(0, 3.5f, 0), new Vector3(40, 5, 30), new Vector3(50, 3.5f, -60) };
		// Each popup has a building top's x and height, and its z is at most 2 in front of that
		// building.
		Assert.All(popups, p => Assert.Contains(tops, t => t.x == p.transform.position.x && t.y == p.transform.position.y && p.transform.position.z <= t.z && p.transform.position.z >= t.z - 2));
		// 9.5 seconds later, every one of the first popups is gone.
		Map.Run("wait 9.5");
		Assert.Empty(GameObject.FindGameObjectsWithTag("popup").Intersect(popups));

		Map.Start(server.Urls.First(), "enquete", "yes");
		// An open balloon, or a sideways drag of 600 pixels, leaves no popups after the same wait.
		Map.Run("click settings", "wait 10");
		Assert.Empty(GameObject.FindGameObjectsWithTag("popup"));
		Map.Run("click close", "drag 100 600 700 600", "wait 10");
		Assert.Empty(GameObject.FindGameObjectsWithTag("popup"));
	}

	[Fact]
	public void PopupTextBreaksPastWidth29AndEndsTheSecondLineWithAnEllipsis()
	{
		Map.Start();
		var popup = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("popup"), Vector3.zero, Quaternion.identity);
		TextMesh title = popup.transform.FindChild("title").GetComponent<TextMesh>();
		// 30 characters pass width 29, so the line breaks after the a's; the 40 b's are cut to 30
		// and end with the ellipsis, while 29 c's stay on one line.
		title.GetComponent<PopupText>().AddText(new string('a', 30) + new string('b', 40));
		Assert.Equal(new string('a', 30) + "\n" + new string('b', 30) + "…", title.text);
		title.text = "";
		title.GetComponent<PopupText>().AddText(new string('c', 29));
		Assert.Equal(new string('c', 29), title.text);
	}

	[Fact]
	public void NotifyLaterSchedulesTheSpotsTitleAtTheTypedTime()
	{
		using WebApplication server = Serve();
		Map.Run("tap 375 662", "click NotificateLater 2");
		Assert.Equal(new[] { "notificatelater(Clone)" }, Map.View);
		Assert.Equal("写真部展示", Map.Text("Title"));
		Map.Run("type Hour 18", "type Minute 45", "click NotificateLaterButton");
		UnityEngine.iOS.LocalNotification scheduled = UnityEngine.iOS.NotificationServices.scheduledLocalNotifications.Last();
		// Typing 18 and 45 into Hour and Minute schedules a notification for 18:45 today, with the
		// spot's title as its body.
		Assert.Equal(System.DateTime.Today.AddHours(18).AddMinutes(45), scheduled.fireDate);
		Assert.Equal("写真部展示", scheduled.alertBody);
	}
}
