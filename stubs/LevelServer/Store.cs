// Stands in for the game server's storage and methods: editor levels and folders with per-device
// ratings, tournament tops, blitz tops and saved progress, kept in one JSON file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace LevelServer
{
	class Folder
	{
		public int Id;
		public string Name = "";
		public int Parent;
	}

	class Level
	{
		public int Id;
		public string Name = "";
		public string Date = "";
		public int Parent;
		public bool ToBuild;
		public JsonNode Data;
		// device -> [stars, complexity]; 0 means not rated
		public Dictionary<string, double[]> Ratings = new Dictionary<string, double[]>();
	}

	class TopEntry
	{
		public string Uname = "";
		public int Uavatar;
		public int Uscore;
	}

	class BlitzEntry
	{
		public string Uname = "";
		public int Uavatar;
		public int Uwins;
		public int Udailywins;
		public int Uleague;
		public string Day = "";
	}

	class Data
	{
		public int NextLevelId = 1;
		public int NextFolderId = 1;
		public List<Folder> Dirs = new List<Folder>();
		public List<Level> Levels = new List<Level>();
		public Dictionary<string, Dictionary<string, TopEntry>> Tops = new Dictionary<string, Dictionary<string, TopEntry>>();
		public Dictionary<string, BlitzEntry> Blitz = new Dictionary<string, BlitzEntry>();
		public Dictionary<string, JsonNode> Progress = new Dictionary<string, JsonNode>();
	}

	class Store
	{
		static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

		readonly string _file;
		readonly Data _data;
		Dictionary<string, string> _f;

		public Store(string file)
		{
			_file = file;
			if (File.Exists(file)) {
				_data = JsonSerializer.Deserialize<Data>(File.ReadAllText(file), Options);
			} else {
				_data = new Data();
				for (int i = 1; i <= 5; i++) {
					_data.Dirs.Add(new Folder { Id = _data.NextFolderId++, Name = "Stage " + i });
				}
				Save();
			}
		}

		void Save()
		{
			string dir = Path.GetDirectoryName(Path.GetFullPath(_file));
			Directory.CreateDirectory(dir);
			string tmp = _file + ".tmp";
			File.WriteAllText(tmp, JsonSerializer.Serialize(_data, Options));
			File.Move(tmp, _file, true);
		}

		public JsonNode Handle(Dictionary<string, string> form)
		{
			_f = form;
			switch (Str("m")) {
			case "GET_BUILD_LEVELS_DATA":
				return new JsonObject {
					["levels"] = new JsonArray(_data.Levels.Where(l => l.ToBuild).Select(l => Prefs(l, true)).ToArray()),
					["dirs"] = Dirs()
				};
			case "M_GET_LEVELS_PREFS":
				return new JsonObject {
					["levels"] = new JsonArray(_data.Levels.Select(l => Prefs(l, false)).ToArray()),
					["dirs"] = Dirs()
				};
			case "M_GET_LEVEL":
				return FindLevel().Data?.DeepClone() ?? new JsonObject();
			case "M_GET_PREFS":
				return Prefs(FindLevel(), false);
			case "M_SAVE_LEVEL": {
				Level level = Int("id") == 0 ? NewLevel() : FindLevel();
				level.Data = JsonNode.Parse(Str("data"));
				level.Date = Now();
				Save();
				return Prefs(level, false);
			}
			case "M_SAVE_PREFS": {
				Level level = Int("id") == 0 ? NewLevel() : FindLevel();
				if (Has("name")) level.Name = Str("name");
				if (Has("parent")) level.Parent = Int("parent");
				if (Has("tobuild")) level.ToBuild = Bool("tobuild");
				if (Has("ustars") || Has("ucomplexity")) Rate(level);
				level.Date = Now();
				Save();
				return Prefs(level, false);
			}
			case "M_CLONE_LEVEL": {
				Level src = FindLevel();
				Level copy = NewLevel();
				copy.Name = src.Name;
				copy.Parent = src.Parent;
				copy.Data = src.Data?.DeepClone();
				copy.Date = Now();
				Save();
				return Prefs(copy, true);
			}
			case "M_REMOVE_LEVEL":
				_data.Levels.Remove(FindLevel());
				Save();
				return new JsonObject { ["id"] = Int("id") };
			case "M_MOVE_LEVEL": {
				Level level = FindLevel();
				level.Parent = Int("pid");
				Save();
				return Prefs(level, false);
			}
			case "M_FOLDER_SAVE": {
				Folder dir;
				if (Int("fid") == 0) {
					dir = new Folder { Id = _data.NextFolderId++ };
					_data.Dirs.Add(dir);
				} else {
					dir = FindFolder();
				}
				if (Has("name")) dir.Name = Str("name");
				if (Has("pid")) dir.Parent = Int("pid");
				Save();
				return new JsonObject { ["fid"] = dir.Id, ["id"] = dir.Id, ["name"] = dir.Name, ["parent"] = dir.Parent };
			}
			case "M_FOLDER_DELETE": {
				// What the folder held moves up into its parent.
				Folder dir = FindFolder();
				_data.Dirs.Remove(dir);
				foreach (Folder d in _data.Dirs.Where(d => d.Parent == dir.Id)) d.Parent = dir.Parent;
				foreach (Level l in _data.Levels.Where(l => l.Parent == dir.Id)) l.Parent = dir.Parent;
				Save();
				return new JsonObject { ["fid"] = dir.Id };
			}
			case "M_SUBMIT_SCORE": {
				Dictionary<string, TopEntry> board;
				if (!_data.Tops.TryGetValue(Str("tid"), out board)) {
					board = new Dictionary<string, TopEntry>();
					_data.Tops[Str("tid")] = board;
				}
				TopEntry e;
				if (!board.TryGetValue(Uid(), out e)) {
					e = new TopEntry { Uscore = Int("uscore") };
					board[Uid()] = e;
				}
				e.Uname = Str("uname");
				e.Uavatar = Int("uavatar");
				e.Uscore = Math.Max(e.Uscore, Int("uscore"));
				Save();
				return Top();
			}
			case "M_GET_TOP":
				return Top();
			case "M_SUBMIT_BLITZ_SCORE":
				_data.Blitz[Uid()] = new BlitzEntry {
					Uname = Str("uname"), Uavatar = Int("uavatar"), Uwins = Int("uwins"),
					Udailywins = Int("udailywins"), Uleague = Int("uleague"), Day = Today()
				};
				Save();
				return BlitzTop();
			case "M_GET_BLITZ_TOP":
				return BlitzTop();
			case "M_SUBMIT_PROGRESS": {
				JsonNode progress = JsonNode.Parse(Str("uprogress"));
				if (!(progress is JsonObject)) throw new Fail(400, "uprogress is not an object");
				_data.Progress[Uid()] = progress;
				Save();
				return progress.DeepClone();
			}
			case "M_GET_PROGRESS": {
				JsonNode progress;
				return _data.Progress.TryGetValue(Uid(), out progress) ? progress.DeepClone() : new JsonObject();
			}
			default:
				throw new Fail(400, "unknown method");
			}
		}

		// Form fields (all arrive as text).
		bool Has(string key)
		{
			return _f.ContainsKey(key);
		}

		string Str(string key)
		{
			string v;
			return _f.TryGetValue(key, out v) ? v : "";
		}

		double Num(string key)
		{
			double v;
			return double.TryParse(Str(key).Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0;
		}

		int Int(string key)
		{
			return (int)Math.Round(Num(key));
		}

		bool Bool(string key)
		{
			string v = Str(key).Trim().ToLowerInvariant();
			return v == "true" || v == "1";
		}

		string Uid()
		{
			if (Str("uid") == "") throw new Fail(400, "no uid");
			return Str("uid");
		}

		static string Now()
		{
			return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		static string Today()
		{
			return DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
		}

		// Levels and folders.
		Level FindLevel()
		{
			Level level = _data.Levels.FirstOrDefault(l => l.Id == Int("id"));
			if (level == null) throw new Fail(404, "no level " + Str("id"));
			return level;
		}

		Folder FindFolder()
		{
			Folder dir = _data.Dirs.FirstOrDefault(d => d.Id == Int("fid"));
			if (dir == null) throw new Fail(404, "no folder " + Str("fid"));
			return dir;
		}

		Level NewLevel()
		{
			var level = new Level { Id = _data.NextLevelId++ };
			level.Name = "Level " + level.Id;
			_data.Levels.Add(level);
			return level;
		}

		void Rate(Level level)
		{
			string device = Str("device");
			if (device == "") return;
			double[] own;
			if (!level.Ratings.TryGetValue(device, out own)) own = new double[2];
			if (Has("ustars")) own[0] = Num("ustars");
			if (Has("ucomplexity")) own[1] = Num("ucomplexity");
			if (own[0] == 0 && own[1] == 0) level.Ratings.Remove(device);
			else level.Ratings[device] = own;
		}

		// The asking device's own rating and the average over the devices that gave one.
		JsonObject Prefs(Level level, bool withData)
		{
			double[] own;
			if (!level.Ratings.TryGetValue(Str("device"), out own)) own = new double[2];
			var hash = new JsonObject {
				["id"] = level.Id, ["name"] = level.Name, ["date"] = level.Date,
				["ustars"] = own[0], ["stars"] = Average(level, 0),
				["ucomplexity"] = own[1], ["complexity"] = Average(level, 1),
				["parent"] = level.Parent, ["tobuild"] = level.ToBuild ? 1 : 0
			};
			if (withData) hash["data"] = level.Data?.DeepClone() ?? new JsonObject();
			return hash;
		}

		static double Average(Level level, int index)
		{
			double[] given = level.Ratings.Values.Select(r => r[index]).Where(v => v != 0).ToArray();
			return given.Length == 0 ? 0 : given.Average();
		}

		JsonArray Dirs()
		{
			return new JsonArray(_data.Dirs.Select(d => (JsonNode)new JsonObject {
				["id"] = d.Id, ["name"] = d.Name, ["parent"] = d.Parent
			}).ToArray());
		}

		// Tournament top of tid: best score per uid, best first.
		JsonObject Top()
		{
			string tid = Str("tid");
			Dictionary<string, TopEntry> board;
			if (!_data.Tops.TryGetValue(tid, out board)) board = new Dictionary<string, TopEntry>();
			var world = board.OrderByDescending(p => p.Value.Uscore).ToList();
			var friends = new HashSet<string> { Str("uid") };
			try {
				var list = JsonNode.Parse(Str("friends")) as JsonArray;
				if (list != null) foreach (JsonNode id in list) if (id != null) friends.Add(id.ToString());
			} catch (JsonException) {
			}
			Func<KeyValuePair<string, TopEntry>, JsonNode> row = p => new JsonObject {
				["uid"] = p.Key, ["uname"] = p.Value.Uname, ["uavatar"] = p.Value.Uavatar,
				["uscore"] = p.Value.Uscore, ["tid"] = TidValue(tid)
			};
			var reply = new JsonObject {
				["world"] = new JsonArray(world.Select(row).ToArray()),
				["friends"] = new JsonArray(world.Where(p => friends.Contains(p.Key)).Select(row).ToArray()),
				["uplace"] = world.FindIndex(p => p.Key == Str("uid")) + 1
			};
			if (world.Count > 0) reply["winner"] = row(world[0]);
			if (board.ContainsKey(Str("uid"))) reply["user"] = row(world.First(p => p.Key == Str("uid")));
			return reply;
		}

		static JsonNode TidValue(string tid)
		{
			long n;
			return long.TryParse(tid, out n) ? JsonValue.Create(n) : JsonValue.Create(tid);
		}

		// Blitz tops: world by wins, today's by daily wins, the asked league by wins.
		JsonObject BlitzTop()
		{
			string uid = Str("uid"), today = Today();
			BlitzEntry me;
			_data.Blitz.TryGetValue(uid, out me);
			int league = Has("uleague") ? Int("uleague") : me != null ? me.Uleague : 0;
			Func<BlitzEntry, int> daily = e => e.Day == today ? e.Udailywins : 0;
			var world = _data.Blitz.OrderByDescending(p => p.Value.Uwins).ToList();
			var day = _data.Blitz.Where(p => p.Value.Day == today).OrderByDescending(p => p.Value.Udailywins).ToList();
			var same = world.Where(p => p.Value.Uleague == league).ToList();
			Func<KeyValuePair<string, BlitzEntry>, JsonNode> row = p => new JsonObject {
				["uid"] = p.Key, ["uname"] = p.Value.Uname, ["uavatar"] = p.Value.Uavatar,
				["uwins"] = p.Value.Uwins, ["udailywins"] = daily(p.Value), ["uleague"] = p.Value.Uleague
			};
			var reply = new JsonObject {
				["world"] = new JsonArray(world.Select(row).ToArray()),
				["daily"] = new JsonArray(day.Select(row).ToArray()),
				["league"] = new JsonArray(same.Select(row).ToArray()),
				["world_place"] = world.FindIndex(p => p.Key == uid) + 1,
				["daily_place"] = day.FindIndex(p => p.Key == uid) + 1,
				["league_place"] = same.FindIndex(p => p.Key == uid) + 1
			};
			if (me != null) reply["user"] = row(new KeyValuePair<string, BlitzEntry>(uid, me));
			return reply;
		}
	}
}
