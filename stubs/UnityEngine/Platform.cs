// Stand-in for the Unity engine's platform services: PlayerPrefs (a JSON file), Application, Screen,
// SystemInfo, Resources (blank placeholder textures), WWW/WWWForm (real HTTP) and Social with its local
// platform (UnityEngine.SocialPlatforms).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	// Kept in memory; Save writes the file named by PLAYERPREFS (default playerprefs.json), read on first use.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> data;

		static string FilePath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("PLAYERPREFS");
				return string.IsNullOrEmpty(p) ? "playerprefs.json" : p;
			}
		}

		static Dictionary<string, object> Data
		{
			get
			{
				if (data != null) return data;
				data = new Dictionary<string, object>();
				if (!File.Exists(FilePath)) return data;
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
					foreach (JsonProperty kind in doc.RootElement.EnumerateObject())
						foreach (JsonProperty p in kind.Value.EnumerateObject())
							data[p.Name] = kind.Name == "int" ? p.Value.GetInt32() : (object)p.Value.GetString();
				return data;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) { object v; return Data.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return Data.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
		public static void SetInt(string key, int value) { Data[key] = value; }
		public static void SetString(string key, string value) { Data[key] = value ?? ""; }
		public static bool HasKey(string key) { return Data.ContainsKey(key); }
		public static void DeleteKey(string key) { Data.Remove(key); }
		// PlayerLoop.Reset: what was not saved is gone, as when the process ends; the file is read again.
		internal static void Forget() { data = null; }

		public static void Save()
		{
			var file = new SortedDictionary<string, SortedDictionary<string, object>>();
			foreach (string kind in new[] { "int", "string" }) file[kind] = new SortedDictionary<string, object>();
			foreach (KeyValuePair<string, object> p in Data) file[p.Value is int ? "int" : "string"][p.Key] = p.Value;
			File.WriteAllText(FilePath, JsonSerializer.Serialize(file, new JsonSerializerOptions { WriteIndented = true }));
		}
	}

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		// Reachable unless the host says otherwise.
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	public static class Screen
	{
		public static int sleepTimeout { get; set; }
	}

	public static class SystemInfo
	{
		public static readonly string deviceUniqueIdentifier = Convert.ToHexString(
			SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
	}

	// Missing art is a blank placeholder: every path gives one blank texture named after the path.
	public static class Resources
	{
		static readonly Dictionary<string, Texture2D> loaded = new Dictionary<string, Texture2D>();
		public static T Load<T>(string path) where T : Object
		{
			Texture2D t;
			if (!loaded.TryGetValue(path, out t)) loaded[path] = t = new Texture2D { name = path };
			return t as T;
		}
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	// The form POST is made at once, synchronously: the reply is there when the constructor returns.
	public class WWW
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
		public string text { get; private set; }
		public string error { get; private set; }

		public WWW(string url, WWWForm form)
		{
			try
			{
				var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form.fields) };
				HttpResponseMessage response = http.Send(request);
				text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				text = "";
				error = e.Message;
			}
		}
	}

	// The engine's own local platform: signs in a local user (PLAYER_ID / PLAYER_NAME), keeps what is reported.
	public static class Social
	{
		class LocalUser : ILocalUser
		{
			internal bool signedIn;
			public string id { get { return Environment.GetEnvironmentVariable("PLAYER_ID") ?? "local-player"; } }
			public string userName { get { return Environment.GetEnvironmentVariable("PLAYER_NAME") ?? "Player"; } }
			public bool authenticated { get { return signedIn; } }
			public IUserProfile[] friends { get { return new IUserProfile[0]; } }
			// Signing in takes a moment (half a second of simulated time), as on a device.
			public void Authenticate(Action<bool> callback)
			{
				PlayerLoop.later.Add(new KeyValuePair<double, Action>(PlayerLoop.now + 0.5, () => { signedIn = true; if (callback != null) callback(true); }));
			}
			public void LoadFriends(Action<bool> callback) { if (callback != null) callback(true); }
		}

		static readonly LocalUser user = new LocalUser();
		public static ILocalUser localUser { get { return user; } }
		// The last progress reported per achievement id.
		public static readonly Dictionary<string, double> ReportedProgress = new Dictionary<string, double>();

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (callback != null) callback(true);
		}
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			ReportedProgress[achievementID] = progress;
			if (callback != null) callback(true);
		}
		public static void ShowAchievementsUI() { Debug.Log("Social: achievements UI"); }
		internal static void SignOut() { user.signedIn = false; }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }
		string userName { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		IUserProfile[] friends { get; }
		void Authenticate(Action<bool> callback);
		void LoadFriends(Action<bool> callback);
	}
}
