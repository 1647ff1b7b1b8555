// Stand-in for the Google Play Games plug-in: a local player who always signs in, and
// leaderboards kept in memory for the life of the process. No service is reached.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();
		// The best score reported to each leaderboard id.
		public readonly Dictionary<string, long> scores = new Dictionary<string, long>();

		public static void Activate() => Social.Active = Instance;

		public ILocalUser localUser => this;

		public void Authenticate(Action<bool> callback) => callback(true);

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			scores[board] = Math.Max(score, scores.GetValueOrDefault(board));
			callback(true);
		}

		public void ShowLeaderboardUI()
		{
			foreach(var (board, score) in scores)
				Console.WriteLine("Leaderboard " + board + ": " + score);
		}
	}
}
