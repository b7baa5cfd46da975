// Stand-in for Unity's services: Time, Debug, Application, PlayerPrefs, SystemInfo, Input and WWW
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		/// <summary>
		/// This draws nothing in this stub; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class Application
	{
		public static int loadedLevel { get; internal set; }

		// The scene changes at the end of the current frame
		public static void LoadLevel(int index) { Host.pendingScene = index; }
		public static void LoadLevel(string name) { LoadLevel(Host.scenes.FindIndex(s => s.Key == name)); }

		// No browser here: the address is logged
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	public static class PlayerPrefs
	{
		internal class Store
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}
		internal static Store store = new Store();
		internal static string file;

		internal static void Load(string path)
		{
			file = path;
			store = path != null && File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
		}

		public static int GetInt(string key, int defaultValue) { return store.Ints.TryGetValue(key, out int v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue) { return store.Floats.TryGetValue(key, out float v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue) { return store.Strings.TryGetValue(key, out string v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { store.Ints[key] = value; }
		public static void SetFloat(string key, float value) { store.Floats[key] = value; }
		public static void SetString(string key, string value) { store.Strings[key] = value; }

		// Writes to the file the host named
		public static void Save()
		{
			if (file != null)
				File.WriteAllText(file, JsonSerializer.Serialize(store));
		}
	}

	public static class SystemInfo
	{
		/// <summary>
		/// This returns the lower-cased machine name here, while Unity gives an identifier derived
		/// from the device's hardware.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return Environment.MachineName.ToLowerInvariant(); } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static Touch[] touches = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
	}

	// A real HTTP GET; done when the answer (or the failure) is in
	public class WWW
	{
		static readonly HttpClient Client = new HttpClient();
		readonly Task<HttpResponseMessage> request;
		string body;

		public WWW(string url) { request = Client.GetAsync(url); }

		public bool isDone { get { return request.IsCompleted; } }
		public string error
		{
			get
			{
				if (request.IsFaulted)
					return request.Exception.GetBaseException().Message;
				return request.Result.IsSuccessStatusCode ? null : (int)request.Result.StatusCode + " " + request.Result.ReasonPhrase;
			}
		}
		public string text { get { return body ?? (body = request.Result.Content.ReadAsStringAsync().Result); } }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}
}
