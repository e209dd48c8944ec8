// Stand-in for the game's server (actions.php): answers the commands DatabaseManager sends (init, saveUser, getUser,
// saveHiscore, getLeaderboard, getScoreToBeat, getFriendsProgress) from players and scores kept in memory. It starts
// from the players and mission scores of its data file (GameServer/Players.json beside the program); the players
// marked "npc" are everybody's friends in the leaderboards and the score to beat.
// The answer is a JSON array of objects, one object a row of key/value strings; a failure is [{"error": "..."}].
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using LitJson;

public class GameServer
{
	/// <summary>The server every DownloadRequest goes to; a test may put in a fresh one.</summary>
	public static GameServer _pInstance = new GameServer();

	private class Player
	{
		public string _id, _name, _data = "";
		public int _level, _xp, _cowbells, _premium, _progression;
		public bool _isNpc;
	}

	private class Score
	{
		public int _score;
		public string _data;
	}

	private readonly Dictionary<string, Player> _players = new Dictionary<string, Player>();
	/// <summary>Best score and latest data per mission, per player id.</summary>
	private readonly SortedDictionary<int, Dictionary<string, Score>> _scores = new SortedDictionary<int, Dictionary<string, Score>>();
	private readonly HashSet<string> _tokens = new HashSet<string>();
	private int _tokenCount;

	/// <summary>A server with the players and scores of its data file.</summary>
	public GameServer()
	{
		string file = Path.Combine(AppContext.BaseDirectory, "GameServer", "Players.json");
		if (!File.Exists(file))
		{
			return;
		}
		foreach (JsonData entry in JsonMapper.ToObject(File.ReadAllText(file))["players"])
		{
			Player player = new Player { _id = (string)entry["id"], _name = (string)entry["name"], _level = (int)entry["level"],
				_progression = (int)entry["progression"], _isNpc = entry.Keys.Contains("npc") && (bool)entry["npc"] };
			_players[player._id] = player;
			foreach (string mission in entry["scores"].Keys)
			{
				int index = int.Parse(mission, CultureInfo.InvariantCulture);
				if (!_scores.ContainsKey(index))
				{
					_scores[index] = new Dictionary<string, Score>();
				}
				_scores[index][player._id] = new Score { _score = (int)entry["scores"][mission], _data = "" };
			}
		}
	}

	private class Fail : Exception
	{
		public Fail(string message) : base(message) { }
	}

	/// <summary>Answers one request (its form data), printing "[server] command".</summary>
	public string Handle(DownloadRequest request)
	{
		string command = request.FindFormData("command", null);
		Console.WriteLine("[server] " + command);
		List<string[]> rows = new List<string[]>();
		try
		{
			if (command != "init" && !_tokens.Contains(request.FindFormData("vid", "") ?? ""))
			{
				throw new Fail("invalid token");
			}
			switch (command)
			{
				case "init":
					_tokenCount++;
					string token = "token" + _tokenCount;
					_tokens.Add(token);
					rows.Add(new[] { "id", token });
					break;
				case "saveUser": SaveUser(request, rows); break;
				case "getUser": GetUser(request, rows); break;
				case "saveHiscore": SaveHiscore(request, rows); break;
				case "getLeaderboard": GetLeaderboard(request, rows); break;
				case "getScoreToBeat": GetScoreToBeat(request, rows); break;
				case "getFriendsProgress": GetFriendsProgress(request, rows); break;
				default: throw new Fail("unknown command");
			}
		}
		catch (Fail fail)
		{
			rows.Clear();
			rows.Add(new[] { "error", fail.Message });
		}
		return ToJson(rows);
	}

	private void SaveUser(DownloadRequest request, List<string[]> rows)
	{
		string id = Required(request, "facebookId");
		Player player;
		bool isNew = !_players.TryGetValue(id, out player);
		if (isNew)
		{
			player = new Player { _id = id };
			_players[id] = player;
		}
		player._name = Required(request, "name");
		player._level = Int(request, "level", player._level);
		player._xp = Int(request, "xp", player._xp);
		player._cowbells = Int(request, "cowbells", player._cowbells);
		player._premium = Int(request, "premium", player._premium);
		player._progression = Int(request, "progression", player._progression);
		player._data = request.FindFormData("data", player._data) ?? "";
		rows.Add(UserRow(player, isNew));
	}

	private void GetUser(DownloadRequest request, List<string[]> rows)
	{
		Player player = Known(Required(request, "facebookId"));
		rows.Add(UserRow(player, false));
		int mission = Int(request, "mission", -1);
		foreach (KeyValuePair<int, Dictionary<string, Score>> kv in _scores)
		{
			Score score;
			if ((mission < 0 || mission == kv.Key) && kv.Value.TryGetValue(player._id, out score))
			{
				rows.Add(new[] { "mission", Str(kv.Key), "score", Str(score._score), "data", score._data });
			}
		}
	}

	private void SaveHiscore(DownloadRequest request, List<string[]> rows)
	{
		Player player = Known(Required(request, "facebookId"));
		int mission = Int(request, "mission", -1);
		int value = Int(request, "score", -1);
		if (mission < 0 || value < 0)
		{
			throw new Fail("bad mission or score");
		}
		Dictionary<string, Score> missionScores;
		if (!_scores.TryGetValue(mission, out missionScores))
		{
			missionScores = new Dictionary<string, Score>();
			_scores[mission] = missionScores;
		}
		Score best;
		if (!missionScores.TryGetValue(player._id, out best))
		{
			best = new Score { _score = value };
			missionScores[player._id] = best;
		}
		best._score = Math.Max(best._score, value);
		best._data = request.FindFormData("data", "") ?? "";
		rows.Add(new[] { "mission", Str(mission), "score", Str(best._score) });
	}

	/// <summary>Friends' scores for a mission, best first. With "facebookId", the page is placed around the player's
	/// own row by startIdx: "1" own row at the top, "0" in the middle, "-1" at the bottom, none from the first row;
	/// without it, startIdx is the index of the first row.</summary>
	private void GetLeaderboard(DownloadRequest request, List<string[]> rows)
	{
		List<KeyValuePair<Player, int>> ranked = Ranked(request);
		int count = Int(request, "numResults", -1);
		if (count < 0)
		{
			throw new Fail("bad numResults");
		}
		string me = request.FindFormData("facebookId", null);
		int start;
		if (me == null)
		{
			start = Int(request, "startIdx", 0);
		}
		else
		{
			int mine = Math.Max(0, IndexOf(ranked, me));
			switch (request.FindFormData("startIdx", null))
			{
				case "1": start = mine; break;
				case "0": start = mine - count / 2; break;
				case "-1": start = mine - count + 1; break;
				default: start = 0; break;
			}
			start = Math.Max(0, Math.Min(start, ranked.Count - count));
		}
		for (int i = Math.Max(0, start); i < ranked.Count && i < start + count; i++)
		{
			rows.Add(ScoreRow(ranked, i));
		}
	}

	/// <summary>The friend just above the player; the player's own row when on top; the lowest score when the player
	/// has none; no rows when no friend has a score.</summary>
	private void GetScoreToBeat(DownloadRequest request, List<string[]> rows)
	{
		List<KeyValuePair<Player, int>> ranked = Ranked(request);
		if (ranked.Count == 0)
		{
			return;
		}
		int mine = IndexOf(ranked, Required(request, "facebookId"));
		rows.Add(ScoreRow(ranked, mine < 0 ? ranked.Count - 1 : Math.Max(0, mine - 1)));
	}

	private void GetFriendsProgress(DownloadRequest request, List<string[]> rows)
	{
		foreach (string id in Friends(request))
		{
			Player player;
			if (_players.TryGetValue(id, out player))
			{
				rows.Add(new[] { "facebookID", id, "name", player._name, "level", Str(player._level), "progression", Str(player._progression) });
			}
		}
	}

	private List<string> Friends(DownloadRequest request)
	{
		List<string> ids = new List<string>();
		foreach (string id in (request.FindFormData("friends", "") ?? "").Split(','))
		{
			string trimmed = id.Trim();
			if (trimmed.Length > 0 && !ids.Contains(trimmed))
			{
				ids.Add(trimmed);
			}
		}
		return ids;
	}

	/// <summary>The listed friends and the NPC players that have a score on the mission, best first (ties by id).</summary>
	private List<KeyValuePair<Player, int>> Ranked(DownloadRequest request)
	{
		int mission = Int(request, "mission", -1);
		List<KeyValuePair<Player, int>> ranked = new List<KeyValuePair<Player, int>>();
		Dictionary<string, Score> missionScores;
		if (_scores.TryGetValue(mission, out missionScores))
		{
			List<string> ids = Friends(request);
			foreach (Player npc in _players.Values)
			{
				if (npc._isNpc && !ids.Contains(npc._id))
				{
					ids.Add(npc._id);
				}
			}
			foreach (string id in ids)
			{
				Score score;
				if (missionScores.TryGetValue(id, out score))
				{
					ranked.Add(new KeyValuePair<Player, int>(_players[id], score._score));
				}
			}
		}
		ranked.Sort((a, b) => a.Value != b.Value ? b.Value.CompareTo(a.Value) : string.CompareOrdinal(a.Key._id, b.Key._id));
		return ranked;
	}

	private static int IndexOf(List<KeyValuePair<Player, int>> ranked, string id)
	{
		return ranked.FindIndex(kv => kv.Key._id == id);
	}

	private static string[] ScoreRow(List<KeyValuePair<Player, int>> ranked, int index)
	{
		Player player = ranked[index].Key;
		return new[] { "position", Str(index + 1), "name", player._name, "score", Str(ranked[index].Value), "facebookID", player._id };
	}

	private static string[] UserRow(Player player, bool isNew)
	{
		return new[] { "name", player._name, "facebookId", player._id, "level", Str(player._level), "xp", Str(player._xp),
			"cowbells", Str(player._cowbells), "premium", Str(player._premium), "progression", Str(player._progression),
			"data", player._data, "newUser", isNew ? "true" : "false" };
	}

	private Player Known(string id)
	{
		Player player;
		if (!_players.TryGetValue(id, out player))
		{
			throw new Fail("unknown user");
		}
		return player;
	}

	private static string Required(DownloadRequest request, string key)
	{
		string value = request.FindFormData(key, null);
		if (string.IsNullOrEmpty(value))
		{
			throw new Fail("missing " + key);
		}
		return value;
	}

	private static int Int(DownloadRequest request, string key, int defaultValue)
	{
		string text = request.FindFormData(key, null);
		if (text == null)
		{
			return defaultValue;
		}
		int value;
		if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
		{
			throw new Fail("bad " + key);
		}
		return value;
	}

	private static string Str(int value)
	{
		return value.ToString(CultureInfo.InvariantCulture);
	}

	private static string ToJson(List<string[]> rows)
	{
		StringBuilder text = new StringBuilder();
		JsonWriter writer = new JsonWriter(text);
		writer.WriteArrayStart();
		foreach (string[] row in rows)
		{
			writer.WriteObjectStart();
			for (int i = 0; i + 1 < row.Length; i += 2)
			{
				writer.WritePropertyName(row[i]);
				writer.Write(row[i + 1]);
			}
			writer.WriteObjectEnd();
		}
		writer.WriteArrayEnd();
		return text.ToString();
	}
}
