// Stand-in for the Facebook SDK (a sign-in service): a local profile logs in, the Graph API answers from it
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult
	{
		IDictionary<string, object> ResultDictionary { get; }
	}
	public interface IShareResult : IResult
	{
		string PostId { get; }
	}

	class Result : ILoginResult, IGraphResult, IShareResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
		public string PostId { get; set; }
	}

	public class AccessToken
	{
		public string UserId { get; private set; }
		internal string UserName;
		public static AccessToken CurrentAccessToken { get; private set; }

		// The local player's profile
		internal static void LogIn()
		{
			string user = Environment.UserName;
			CurrentAccessToken = new AccessToken { UserId = BitConverter.ToUInt32(SHA256.HashData(Encoding.UTF8.GetBytes(user))).ToString(), UserName = user };
		}
		internal static void LogOut() { CurrentAccessToken = null; }
	}

	public static class FB
	{
		static int posts;
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity, string authResponse)
		{
			IsInitialized = true;
			onInitComplete();
		}

		public static void ActivateApp() { Debug.Log("FB: app activated"); }

		/// <summary>
		/// Ignores the permissions and logs in the local profile at once with no dialog, so the
		/// result has no error and is never cancelled. The SDK instead asks the user, and the login
		/// may fail or be cancelled.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			AccessToken.LogIn();
			callback(new Result());
		}

		public static void LogOut() { AccessToken.LogOut(); }

		// Answers "/me?fields=..." with the logged in profile's fields
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			AccessToken token = AccessToken.CurrentAccessToken;
			// Only "/me?fields=" is answered, and the method is ignored. The SDK sends any Graph
			// path to the server.
			if (token == null || !query.StartsWith("/me?fields="))
			{
				callback(new Result { Error = "Unsupported request: " + query });
				return;
			}
			Dictionary<string, object> profile = new Dictionary<string, object> { { "id", token.UserId }, { "name", token.UserName }, { "email", token.UserName + "@localhost" } };
			Dictionary<string, object> answer = new Dictionary<string, object>();
			foreach (string field in query.Substring("/me?fields=".Length).Split(','))
				answer[field] = profile[field];
			callback(new Result { ResultDictionary = answer });
		}

		public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
		{
			Debug.Log("FB: shared " + contentURL + " \"" + contentDescription + "\"");
			callback(new Result { PostId = "post_" + (++posts) });
		}
	}
}
