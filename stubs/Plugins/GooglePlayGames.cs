// Stand-in for the Google Play Games plug-in (a sign-in service): the local player signs in,
// scores and achievement progress are kept in memory and listed by the Show...UI calls
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
		internal readonly Dictionary<string, long> scores = new Dictionary<string, long>();
		internal readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

		// Makes it Social's active platform
		public static PlayGamesPlatform Activate()
		{
			// Each call creates a new platform with empty score and achievement tables. The Google
			// Play Games plug-in's Activate makes its one shared instance the active platform
			// instead.
			PlayGamesPlatform platform = new PlayGamesPlatform();
			Social.Active = platform;
			return platform;
		}

		public ILocalUser localUser { get { return user; } }

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (user.authenticated)
				scores[board] = score;
			callback(user.authenticated);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (user.authenticated)
				achievements[achievementID] = progress;
			callback(user.authenticated);
		}

		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			callback(achievements.Select(a => (IAchievement)new Achievement { id = a.Key, percentCompleted = a.Value }).ToArray());
		}

		public void ShowLeaderboardUI()
		{
			Debug.Log("Leaderboards: " + string.Join(", ", scores.Select(s => s.Key + " " + s.Value)));
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("Achievements: " + string.Join(", ", achievements.Select(a => a.Key + " " + a.Value + "%")));
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	// Signing in always succeeds for the local player
	public class PlayGamesLocalUser : ILocalUser
	{
		public bool authenticated { get; private set; }
		public string userName { get { return Environment.UserName; } }
		public string id { get { return "g" + BitConverter.ToUInt32(SHA256.HashData(Encoding.UTF8.GetBytes(userName))); } }
		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			callback(true);
		}
	}

	class Achievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }
	}
}
