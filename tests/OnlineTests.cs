/*
 * Tests online play by driving the shared scene with text commands and searching what
 * SceneFixture.Run prints. Each test logs in by giving the dialog an account and tapping the
 * title's log-in button, then acts, then logs out in a finally block so a failing assertion still
 * leaves the scene logged out. WinFirstMission plays mission 1 through to its results. Location
 * and Progression read the flow and the player's progression directly, so assertions check state
 * as well as printed text. The Scene collection shares one scene across classes, and ByNameOrderer
 * sets the order of these tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Online: logging in through Facebook's dialog and the game server, the friends' leaderboard, the score to beat, sharing.
/// Each test logs in with an account of its own and logs out at its end; the login reward is paid to the first.</summary>
[Collection("Scene")]
[TestCaseOrderer("ByNameOrderer", "Program.Tests")]
public class OnlineTests
{
	/// <summary>
	/// The scene is shared by every class in the Scene collection, so whatever a test leaves behind
	/// (balances, login, location) carries over to later tests.
	/// </summary>
	readonly SceneFixture _scene;
	public OnlineTests(SceneFixture scene) { _scene = scene; }

	static string Location { get { return Facades<FlowFacade>.Instance.CurrentLocation; } }
	static playerProgressionFacade Progression { get { return playerProgressionFacade.Instance; } }

	/// <summary>On the title, the account given to the dialog and the log-in button; returns what the log-in printed.</summary>
	string LogIn(string account)
	{
		// The title must be showing first, because tap refuses buttons on screens that aren't
		// showing.
		_scene.ToTitle();
		_scene.Run("account " + account);
		// The three outputs are joined so callers can search both the log lines printed during
		// login and the labels that show prints after the one-second wait.
		return _scene.Run("tap Screen_Title.OnFacebookLoginPressed") + _scene.Run("wait 1") + _scene.Run("show");
	}

	void LogOut()
	{
		_scene.ToTitle();
		// The same button reads Log out while logged in, so it is tapped only in that state.
		if (DatabaseManager.Instance._pIsLoggedIn) _scene.Run("tap Screen_Title.OnFacebookLoginPressed");
		// Running account with no argument leaves the dialog without the account that the last
		// LogIn gave it.
		_scene.Run("account");
	}

	/// <summary>Mission 1 from the map to its results, the lawn mown in passes (as the README's example mows it), which wins its pro trophy.</summary>
	void WinFirstMission()
	{
		_scene.ToMap();
		_scene.Run("tap MissionButton1.OnSelect");
		_scene.Run("tap Screen_Map.OnNextPressed");
		_scene.Run("wait 1");
		_scene.Run("tap Screen_Brief.OnPressedPlay");
		_scene.Run("wait 1");
		_scene.Run("tap Screen_GameLoading.OnPressedPlay");
		_scene.Run("wait 1");
		_scene.PageStory();
		// The waits and drive timings are tuned to this level: together they must mow enough lawn
		// for the mission to end in Results within the final wait, and changing any value can stop
		// that.
		_scene.Run("wait 7");
		foreach (string drive in new[] { "0.5 1 2.13", "1 0 1", "0.5 1 1.47", "1 0 2", "0.5 -1 1.47", "1 0 2", "0.5 1 1.47", "1 0 2.5" }) _scene.Run("drive " + drive);
		_scene.Run("wait 12");
		Assert.Equal("FrontEndFlow.InGame.Results", Location);
	}

	[Fact]
	public void LoggingInWithAnAccountLogsIntoTheServerAndPaysTheLoginRewardOnceAndALaterLoginGetsTheSaveBack()
	{
		try
		{
			// The balance is read before logging in so the reward is checked as a difference,
			// whatever earlier tests left.
			int moolah = Progression._pPlayerPremiumCurrency;
			string first = LogIn("3001 Robin 1001");
			Assert.Contains("Retrieved user info for [Robin]", first);
			Assert.Contains("label _loginButtonLabel: Log out", first);
			Assert.Contains("label _rewardLabel: You've been given 30 Moolah!", first);
			// For example, 120 moolah before login must become 150 after it, matching the reward
			// label.
			Assert.Equal(moolah + 30, Progression._pPlayerPremiumCurrency);
			_scene.Run("tap Screen_RewardReceivedPopUp.OnOkPressed");
			int cowbells = Progression._pPlayerCowBells;

			LogOut();
			// These cow bells are earned while logged out, and the assertion below expects them
			// gone: the second login brings back the save, so the balance equals the one read
			// before logging out.
			Progression.awardCurrency(7, Currencies.COW_BELLS);
			string second = LogIn("3001 Robin 1001");
			Assert.True(DatabaseManager.Instance._pIsReturningUser);
			// No reward popup and an unchanged moolah balance show the login reward is paid once
			// per account.
			Assert.DoesNotContain("screen Screen_RewardReceivedPopUp", second);
			Assert.Equal(moolah + 30, Progression._pPlayerPremiumCurrency);
			Assert.Equal(cowbells, Progression._pPlayerCowBells);
		}
		finally
		{
			LogOut();
		}
	}

	[Fact]
	public void MissionScoreSavedOnlineComesBackInTheFriendsLeaderboardInScoreOrder()
	{
		try
		{
			LogIn("3002 Kim 1001,1002,1003");
			_scene.ToMap();
			_scene.Run("tap MissionButton1.OnSelect");
			_scene.Run("tap Screen_Map.OnNextPressed");
			// Logged in, the brief shows a score to beat. Back returns to the map before
			// WinFirstMission opens the mission again.
			string brief = _scene.Run("wait 1") + _scene.Run("show");
			Assert.Contains("label _scoreToBeat:", brief);
			_scene.Run("tap Screen_Brief.OnBackPressed");

			WinFirstMission();
			// Mission index 0 is mission 1, so Kim's row must show the high score just set.
			int score = (int)Progression.getMissionStats(0)._highScore;
			string results = _scene.Run("show");
			// Both regexes collect rows in the order show prints them, so names[i] and scores[i]
			// come from the same row.
			string[] names = Regex.Matches(results, @"ResultsRow\d/_nameLabel: (.+)").Select(m => m.Groups[1].Value.Trim()).ToArray();
			int[] scores = Regex.Matches(results, @"ResultsRow\d/_scoreLabel: (\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
			Assert.Equal(5, names.Length);
			// Five rows are drawn from six possible names, so this checks only that every shown
			// name is one of them.
			Assert.Subset(new[] { "Kim", "Alex", "Sam", "Jo", "Farmer Giles", "Old Tom" }.ToHashSet(), names.ToHashSet());
			Assert.Equal(score, scores[Array.IndexOf(names, "Kim")]);
			// Scores must run from highest to lowest; equal scores may appear in either order.
			Assert.Equal(scores.OrderByDescending(s => s).ToArray(), scores);
			// Row numbers must run 1 to 5 in print order, e.g. ResultsRow3/_numberLabel: 3.
			Assert.Equal(Enumerable.Range(1, names.Length).Select(i => "ResultsRow" + i + "/_numberLabel: " + i), Regex.Matches(results, @"ResultsRow\d/_numberLabel: \d+").Select(m => m.Value));
			// IndexOf plus one turns Farmer Giles's position into a row number. If the name is
			// absent this gives row 0 and the assertion fails.
			Assert.Contains("texture ResultsRow" + (Array.IndexOf(names, "Farmer Giles") + 1) + "/_imageLabel: alpha 1 uv (0, 0)", results);
		}
		finally
		{
			LogOut();
		}
	}

	[Fact]
	public void SharingAResultPostsTheMessageWithItsTagsReplacedAndPaysTheShareReward()
	{
		try
		{
			LogIn("3003 Lee");
			WinFirstMission();
			// Continue from game over leads to the share step of the results.
			_scene.Run("tap Screen_GameOver.OnContinuePressed");
			Assert.Equal("FrontEndFlow.InGame.Results.Share", Location);
			string screen = _scene.Run("wait 1") + _scene.Run("show");
			Assert.Contains("_shareButton/_rewardValueLabel: +30", screen);

			int moolah = Progression._pPlayerPremiumCurrency;
			string shared = _scene.Run("tap Screen_ShareResultsFacebook.OnSharePressed");
			// Takes the third slash-separated field after Mower in the share log line. If no line
			// matches it yields an empty string, which fails StartsWith below.
			string message = Regex.Match(shared, @"\[FacebookFacade\] Share: Mower / [^/]+ / ([^/]+) /").Groups[1].Value;
			Assert.StartsWith("Lee ", message);
			Assert.Contains("FirstCut in Mower", message);
			// No bracket left means every tag in the message was replaced.
			Assert.DoesNotContain("[", message);
			Assert.Equal(moolah + 30, Progression._pPlayerPremiumCurrency);
			Assert.Equal("FrontEndFlow.Map", Location);
		}
		finally
		{
			LogOut();
		}
	}
}
