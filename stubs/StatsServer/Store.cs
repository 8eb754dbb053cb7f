// Stands in for the game's stats server: what it keeps, and the answer to each destination in the shapes the game decodes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StatsServer
{
	/// <summary>
	/// The server's data, kept in memory. Handle answers one destination:
	/// leaderboards (set_highscore keeps the best score of a user on a board), aliases, news, statistics,
	/// counters, push registrations and messages, the enabled features and the tournament timetable.
	/// </summary>
	public class Store
	{
		/// <summary>How many entries "global" and "regional" list, and how many around the player "local_surrounding" lists on each side.</summary>
		public const int TopCount = 100;
		public const int SurroundingCount = 5;

		/// <summary>The features get_config names (NetConfig switches each on).</summary>
		public List<string> Features { get; } = new List<string> { "global", "wrecks", "news", "stats", "scores", "counters", "tournaments", "leaderboards" };

		/// <summary>Tournaments: each period starts at TournamentEpoch + k * TournamentPeriod and runs TournamentLength; its config is the level 1..TournamentLevels.</summary>
		public DateTime TournamentEpoch { get; } = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		public TimeSpan TournamentPeriod { get; } = TimeSpan.FromDays(7);
		public TimeSpan TournamentLength { get; set; } = TimeSpan.FromDays(6);
		public int TournamentLevels { get; } = 4;

		// leaderboard -> user -> best score
		public Dictionary<string, Dictionary<string, long>> Scores { get; } = new Dictionary<string, Dictionary<string, long>>();
		// user -> alias
		public Dictionary<string, string> Aliases { get; } = new Dictionary<string, string>();
		// game service id -> facebook id
		public Dictionary<string, string> ServiceToFacebook { get; } = new Dictionary<string, string>();
		// "news:<to>:<from>" -> news (JSON of cNewsData)
		public Dictionary<string, string> News { get; } = new Dictionary<string, string>();
		// user -> statistics (JSON object of counters)
		public Dictionary<string, string> Stats { get; } = new Dictionary<string, string>();
		// counter -> value
		public Dictionary<string, long> Counters { get; } = new Dictionary<string, long>();
		// user -> alias of the players who take push messages, and the push messages asked for ({to, from, alias, text})
		public Dictionary<string, string> PushUsers { get; } = new Dictionary<string, string>();
		public List<string> PushMessages { get; } = new List<string>();
		// "<user>:<stage>" -> the user's last wreck on the stage (JSON of WrecksManager.Wreck)
		public Dictionary<string, string> Wrecks { get; } = new Dictionary<string, string>();

		private readonly object m_Lock = new object();
		private static readonly JsonSerializerOptions m_JsonOptions = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		//-------------------------------------------------------------------------------------
		/// <summary>The answer to a post of data to the destination; null for an unknown destination.</summary>
		public string Handle(string strDestination, string strData)
		{
			lock (m_Lock)
			{
				switch (strDestination)
				{
					case "set_highscore": return SetHighscore(Object(strData));
					case "get_highscores": return GetHighscores(Object(strData));
					case "get_highallscores": return GetHighAllScores(Object(strData));
					case "send_ggsalias": return SendAlias(Object(strData));
					case "get_ggsalias": return GetAliases(Strings(JsonNode.Parse(strData)));
					case "send_gced2fb": return SendServiceToFacebook(Object(strData));
					case "get_gced2fb": return GetServiceToFacebook(Strings(JsonNode.Parse(strData)));
					case "send_news": return SendNews(Object(strData));
					case "get_news": return GetNews(Object(strData));
					case "send_stats": return SendStats(Object(strData));
					case "get_stats": return GetStats(Strings(JsonNode.Parse(strData)));
					case "counter_inc": return AddCounter(Object(strData), 1);
					case "counter_dec": return AddCounter(Object(strData), -1);
					case "counter_get": return GetCounters(Text(Object(strData)["id"]));
					case "counters_get": return GetCounters(null);
					case "get_config": return new JsonArray(Features.Select(f => (JsonNode)f).ToArray()).ToJsonString(m_JsonOptions);
					case "get_tournament_timers_steam": return GetTournamentTimers(DateTime.UtcNow);
					case "send_push_register": return SendPushRegister(Object(strData));
					case "send_push": return SendPush(strData);
					case "send_wreck": return SendWreck(strData);
					case "get_wrecks": return GetWrecks(Object(strData));
					default: return null;
				}
			}
		}

		//-------------------------------------------------------------------------------------
		// {id, alias}: the player takes push messages
		private string SendPushRegister(JsonObject data)
		{
			PushUsers[Text(data["id"])] = Text(data["alias"]);
			return "ok";
		}

		// {to, from, alias, text}: kept for the push service, which is not here
		private string SendPush(string strData)
		{
			PushMessages.Add(strData);
			return "ok";
		}

		//-------------------------------------------------------------------------------------
		// {score, uid, lid}: keeps the best score of uid on lid
		private string SetHighscore(JsonObject data)
		{
			string strBoard = Text(data["lid"]);
			string strUser = Text(data["uid"]);
			long score = long.Parse(Text(data["score"]), CultureInfo.InvariantCulture);
			Dictionary<string, long> vBoard;
			if (!Scores.TryGetValue(strBoard, out vBoard))
			{
				vBoard = new Dictionary<string, long>();
				Scores[strBoard] = vBoard;
			}
			long best;
			if (!vBoard.TryGetValue(strUser, out best) || score > best)
			{
				vBoard[strUser] = score;
			}
			return "ok";
		}

		// {uids: "[ids]", lid} -> [{id, val}] of the users on the board, best first
		private string GetHighscores(JsonObject data)
		{
			return IdValArray(Ranked(Text(data["lid"])), Strings(Nested(data["uids"]))).ToJsonString(m_JsonOptions);
		}

		// {uids: "[ids]", lid, reg, playerid} -> {friends: [{id, val}] on lid:GLOB, global: [id, score, ...] of lid:GLOB,
		// regional: [id, score, ...] of lid:reg, local_surrounding: [id, score, ...] around playerid on lid:reg}
		private string GetHighAllScores(JsonObject data)
		{
			string strBoard = Text(data["lid"]);
			List<KeyValuePair<string, long>> vGlobal = Ranked(strBoard + ":GLOB");
			List<KeyValuePair<string, long>> vRegional = Ranked(strBoard + ":" + Text(data["reg"]));
			string strPlayer = Text(data["playerid"]);

			int nPlayer = vRegional.FindIndex(e => e.Key == strPlayer);
			List<KeyValuePair<string, long>> vSurrounding = new List<KeyValuePair<string, long>>();
			if (nPlayer >= 0)
			{
				int nFirst = Math.Max(0, nPlayer - SurroundingCount);
				int nLast = Math.Min(vRegional.Count - 1, nPlayer + SurroundingCount);
				vSurrounding = vRegional.GetRange(nFirst, nLast - nFirst + 1);
			}

			JsonObject answer = new JsonObject();
			answer["friends"] = IdValArray(vGlobal, Strings(Nested(data["uids"])));
			answer["global"] = FlatArray(vGlobal.Take(TopCount));
			answer["regional"] = FlatArray(vRegional.Take(TopCount));
			answer["local_surrounding"] = FlatArray(vSurrounding);
			return answer.ToJsonString(m_JsonOptions);
		}

		private List<KeyValuePair<string, long>> Ranked(string strBoard)
		{
			Dictionary<string, long> vBoard;
			if (!Scores.TryGetValue(strBoard, out vBoard))
			{
				return new List<KeyValuePair<string, long>>();
			}
			return vBoard.OrderByDescending(e => e.Value).ThenBy(e => e.Key, StringComparer.Ordinal).ToList();
		}

		private static JsonArray IdValArray(List<KeyValuePair<string, long>> vRanked, List<string> vUsers)
		{
			JsonArray array = new JsonArray();
			foreach (KeyValuePair<string, long> entry in vRanked)
			{
				if (vUsers.Contains(entry.Key))
				{
					array.Add(new JsonObject { ["id"] = entry.Key, ["val"] = entry.Value });
				}
			}
			return array;
		}

		private static JsonArray FlatArray(IEnumerable<KeyValuePair<string, long>> vEntries)
		{
			JsonArray array = new JsonArray();
			foreach (KeyValuePair<string, long> entry in vEntries)
			{
				array.Add(entry.Key);
				array.Add(entry.Value);
			}
			return array;
		}

		//-------------------------------------------------------------------------------------
		// {id, alias}
		private string SendAlias(JsonObject data)
		{
			Aliases[Text(data["id"])] = Text(data["alias"]);
			return "ok";
		}

		// [ids] -> {id: alias} of those known
		private string GetAliases(List<string> vUsers)
		{
			return Pick(Aliases, vUsers).ToJsonString(m_JsonOptions);
		}

		// {gc, fb}
		private string SendServiceToFacebook(JsonObject data)
		{
			ServiceToFacebook[Text(data["gc"])] = Text(data["fb"]);
			return "ok";
		}

		// [game service ids] -> {gc: fb} of those known
		private string GetServiceToFacebook(List<string> vUsers)
		{
			return Pick(ServiceToFacebook, vUsers).ToJsonString(m_JsonOptions);
		}

		private static JsonObject Pick(Dictionary<string, string> vMap, List<string> vKeys)
		{
			JsonObject answer = new JsonObject();
			foreach (string strKey in vKeys)
			{
				string strValue;
				if (vMap.TryGetValue(strKey, out strValue) && !answer.ContainsKey(strKey))
				{
					answer[strKey] = strValue;
				}
			}
			return answer;
		}

		//-------------------------------------------------------------------------------------
		// {"news:<to>:<from>": "<news JSON>", ...}
		private string SendNews(JsonObject data)
		{
			foreach (KeyValuePair<string, JsonNode> entry in data)
			{
				News[entry.Key] = Text(entry.Value);
			}
			return "ok";
		}

		// {uid} -> ["<news JSON>", ...] sent to uid, handed over once; "empty" when there is none
		private string GetNews(JsonObject data)
		{
			string strPrefix = "news:" + Text(data["uid"]) + ":";
			List<string> vKeys = News.Keys.Where(k => k.StartsWith(strPrefix, StringComparison.Ordinal)).OrderBy(k => k, StringComparer.Ordinal).ToList();
			if (vKeys.Count == 0)
			{
				return "empty";
			}
			JsonArray answer = new JsonArray();
			foreach (string strKey in vKeys)
			{
				answer.Add(News[strKey]);
				News.Remove(strKey);
			}
			return answer.ToJsonString(m_JsonOptions);
		}

		//-------------------------------------------------------------------------------------
		// {uid, stats: "<JSON object>"}
		private string SendStats(JsonObject data)
		{
			Stats[Text(data["uid"])] = Text(data["stats"]);
			return "ok";
		}

		// [ids] -> [{user, value: "<JSON object>"}] of those known
		private string GetStats(List<string> vUsers)
		{
			JsonArray answer = new JsonArray();
			foreach (string strUser in vUsers.Distinct())
			{
				string strStats;
				if (Stats.TryGetValue(strUser, out strStats))
				{
					answer.Add(new JsonObject { ["user"] = strUser, ["value"] = strStats });
				}
			}
			return answer.ToJsonString(m_JsonOptions);
		}

		//-------------------------------------------------------------------------------------
		// {ID, GUID, Stage, SubStage, Distance}
		private string SendWreck(string strData)
		{
			JsonObject data = Object(strData);
			Wrecks[Text(data["ID"]) + ":" + Text(data["Stage"])] = strData;
			return "ok";
		}

		// {uids: [ids], s} -> [{ID, GUID, Stage, SubStage, Distance}] of those users on stage s
		private string GetWrecks(JsonObject data)
		{
			JsonArray answer = new JsonArray();
			foreach (string strUser in Strings(data["uids"]))
			{
				string strWreck;
				if (Wrecks.TryGetValue(strUser + ":" + Text(data["s"]), out strWreck))
				{
					answer.Add(JsonNode.Parse(strWreck));
				}
			}
			return answer.ToJsonString(m_JsonOptions);
		}

		//-------------------------------------------------------------------------------------
		// {id}
		private string AddCounter(JsonObject data, int delta)
		{
			string strName = Text(data["id"]);
			long value;
			Counters.TryGetValue(strName, out value);
			Counters[strName] = value + delta;
			return (value + delta).ToString(CultureInfo.InvariantCulture);
		}

		// -> [{id: "counter:<name>", val: "<n>"}] of one counter (its value 0 when never counted) or of all
		private string GetCounters(string strName)
		{
			JsonArray answer = new JsonArray();
			IEnumerable<string> vNames = strName != null ? new[] { strName } : Counters.Keys.OrderBy(k => k, StringComparer.Ordinal);
			foreach (string strCounter in vNames)
			{
				long value;
				Counters.TryGetValue(strCounter, out value);
				answer.Add(new JsonObject { ["id"] = "counter:" + strCounter, ["val"] = value.ToString(CultureInfo.InvariantCulture) });
			}
			return answer.ToJsonString(m_JsonOptions);
		}

		//-------------------------------------------------------------------------------------
		// -> {start, end, now, endprev, startnext, config}: the current (or last) tournament, the one before and the next
		public string GetTournamentTimers(DateTime utcNow)
		{
			long period = (long)Math.Floor((utcNow - TournamentEpoch).Ticks / (double)TournamentPeriod.Ticks);
			DateTime start = TournamentEpoch + TimeSpan.FromTicks(TournamentPeriod.Ticks * period);
			JsonObject answer = new JsonObject();
			answer["start"] = Time(start);
			answer["end"] = Time(start + TournamentLength);
			answer["now"] = Time(utcNow);
			answer["endprev"] = Time(start - TournamentPeriod + TournamentLength);
			answer["startnext"] = Time(start + TournamentPeriod);
			answer["config"] = (((period % TournamentLevels) + TournamentLevels) % TournamentLevels + 1).ToString(CultureInfo.InvariantCulture);
			return answer.ToJsonString(m_JsonOptions);
		}

		private static string Time(DateTime utc)
		{
			return utc.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
		}

		//-------------------------------------------------------------------------------------
		private static JsonObject Object(string strData)
		{
			return JsonNode.Parse(strData).AsObject();
		}

		// a value that the game may send as a JSON string holding JSON (uids: Json.encode(array))
		private static JsonNode Nested(JsonNode node)
		{
			if (node is JsonValue && node.GetValueKind() == JsonValueKind.String)
			{
				return JsonNode.Parse(node.GetValue<string>());
			}
			return node;
		}

		private static List<string> Strings(JsonNode node)
		{
			List<string> vItems = new List<string>();
			if (node is JsonArray)
			{
				foreach (JsonNode item in node.AsArray())
				{
					vItems.Add(Text(item));
				}
			}
			return vItems;
		}

		private static string Text(JsonNode node)
		{
			if (node == null)
			{
				return string.Empty;
			}
			if (node is JsonValue && node.GetValueKind() == JsonValueKind.String)
			{
				return node.GetValue<string>();
			}
			return node.ToJsonString(m_JsonOptions);
		}
	}
}
