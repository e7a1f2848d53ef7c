// Stand-in for Unity's Social API (Game Center): a local user and in-memory scores and achievement progress.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface IScore
    {
        string leaderboardID { get; set; }
        long value { get; set; }
        DateTime date { get; }
        string formattedValue { get; }
        string userID { get; }
        int rank { get; }
        void ReportScore(Action<bool> callback);
    }
}
namespace UnityEngine
{
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public string userName { get; private set; } = "";
            public string id { get; private set; } = "0";
            public bool authenticated { get; private set; }
            public void Authenticate(Action<bool> callback)
            {
                userName = "Player"; id = "1"; authenticated = true;
                callback?.Invoke(true);
            }
        }

        sealed class Score : IScore
        {
            public string leaderboardID { get; set; }
            public long value { get; set; }
            public DateTime date { get; internal set; }
            public string formattedValue => value.ToString();
            public string userID { get; internal set; }
            public int rank { get; internal set; }
            public void ReportScore(Action<bool> callback) => Social.ReportScore(value, leaderboardID, callback);
        }

        static LocalUser user = new LocalUser();
        static readonly List<Score> scores = new List<Score>();
        static readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

        public static ILocalUser localUser => user;

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated) { callback?.Invoke(false); return; }
            scores.Add(new Score { leaderboardID = board, value = score, date = DateTime.Now, userID = user.id });
            callback?.Invoke(true);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!user.authenticated) { callback?.Invoke(false); return; }
            achievements[achievementID] = achievements.TryGetValue(achievementID, out double old) ? Math.Max(old, progress) : progress;
            callback?.Invoke(true);
        }

        public static void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            Score[] board = scores.Where(s => s.leaderboardID == leaderboardID).OrderByDescending(s => s.value).ToArray();
            for (int i = 0; i < board.Length; i++) board[i].rank = i + 1;
            callback?.Invoke(board);
        }

        public static void ShowAchievementsUI() { }
        public static void ShowLeaderboardUI() { }

        internal static void ResetState() { user = new LocalUser(); scores.Clear(); achievements.Clear(); }
    }
}
