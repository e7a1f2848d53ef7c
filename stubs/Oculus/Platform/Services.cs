// Stand-in for the Oculus Platform SDK's Entitlements, Users, Achievements and Leaderboards: the entitlement check always refuses; the local user "Player" keeps achievements and leaderboard entries in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Oculus.Platform.Models;

namespace Oculus.Platform
{
    public enum LeaderboardFilterType { None }

    public enum LeaderboardStartAt { Top, CenteredOnViewer }

    public static class Entitlements
    {
        // A licence check: this copy is never entitled.
        public static Request IsUserEntitledToApplication()
        {
            if (!Core.Check()) return null;
            return new Request(new Message(Message.MessageType.Entitlement_GetIsViewerEntitled, new Error(0, "The user is not entitled to this application.", 403)));
        }
    }

    public static class Users
    {
        internal static readonly User LoggedIn = new User(1, "Player");

        public static Request<User> GetLoggedInUser()
        {
            if (!Core.Check()) return null;
            return new Request<User>(new Message<User>(Message.MessageType.User_GetLoggedInUser, LoggedIn));
        }
    }

    public static class Achievements
    {
        // The achievements the user has reached, in order, and those unlocked.
        static readonly List<string> names = new List<string>();
        static readonly HashSet<string> unlocked = new HashSet<string>();

        public static Request<AchievementUpdate> Unlock(string name)
        {
            if (!Core.Check()) return null;
            if (string.IsNullOrEmpty(name))
                return new Request<AchievementUpdate>(new Message<AchievementUpdate>(Message.MessageType.Achievements_Unlock, null, new Error(0, "An achievement name is required.", 400)));
            if (!names.Contains(name)) names.Add(name);
            bool just = unlocked.Add(name);
            return new Request<AchievementUpdate>(new Message<AchievementUpdate>(Message.MessageType.Achievements_Unlock, new AchievementUpdate(just, name)));
        }

        // The progress of every achievement the user has made progress on.
        public static Request<AchievementProgressList> GetAllProgress()
        {
            if (!Core.Check()) return null;
            var list = names.Select(n => new AchievementProgress(n, unlocked.Contains(n))).ToList();
            return new Request<AchievementProgressList>(new Message<AchievementProgressList>(Message.MessageType.Achievements_GetAllProgress, new AchievementProgressList(list)));
        }

        internal static void ResetState() { names.Clear(); unlocked.Clear(); }
    }

    // Boards are created by their first entry and rank the lowest score first (the game's boards hold race times).
    public static class Leaderboards
    {
        sealed class Entry { public User user; public long score; public long order; }

        static readonly Dictionary<string, List<Entry>> boards = new Dictionary<string, List<Entry>>();
        static long writeCounter;

        static List<Entry> Ranked(List<Entry> board) => board.OrderBy(e => e.score).ThenBy(e => e.order).ToList();

        // Keeps the user's best score unless forceUpdate; the answer says whether the stored score changed.
        public static Request<bool> WriteEntry(string leaderboardName, long score, byte[] extraData = null, bool forceUpdate = false)
        {
            if (!Core.Check()) return null;
            if (string.IsNullOrEmpty(leaderboardName))
                return new Request<bool>(new Message<bool>(Message.MessageType.Leaderboard_WriteEntry, false, new Error(0, "A leaderboard name is required.", 400)));
            if (!boards.TryGetValue(leaderboardName, out var board)) boards[leaderboardName] = board = new List<Entry>();
            var mine = board.FirstOrDefault(e => e.user.ID == Users.LoggedIn.ID);
            bool update = mine == null || forceUpdate || score < mine.score;
            if (update)
            {
                if (mine == null) board.Add(mine = new Entry { user = Users.LoggedIn });
                mine.score = score;
                mine.order = ++writeCounter;
            }
            return new Request<bool>(new Message<bool>(Message.MessageType.Leaderboard_WriteEntry, update));
        }

        // Top: the first `limit` ranks; CenteredOnViewer: `limit` ranks around the user's, an error if the user has no entry.
        public static Request<LeaderboardEntryList> GetEntries(string leaderboardName, int limit, LeaderboardFilterType filter, LeaderboardStartAt startAt)
        {
            if (!Core.Check()) return null;
            if (leaderboardName == null || !boards.TryGetValue(leaderboardName, out var board))
                return Failed("Leaderboard not found: " + leaderboardName);
            var ranked = Ranked(board);
            int first = 0;
            if (startAt == LeaderboardStartAt.CenteredOnViewer)
            {
                int mine = ranked.FindIndex(e => e.user.ID == Users.LoggedIn.ID);
                if (mine < 0) return Failed("The viewer has no entry on leaderboard " + leaderboardName);
                first = Math.Max(0, mine - limit / 2);
            }
            var entries = new List<LeaderboardEntry>();
            for (int i = first; i < ranked.Count && entries.Count < limit; i++)
                entries.Add(new LeaderboardEntry(i + 1, ranked[i].score, ranked[i].user));
            return new Request<LeaderboardEntryList>(new Message<LeaderboardEntryList>(Message.MessageType.Leaderboard_GetEntries, new LeaderboardEntryList(entries)));
        }

        static Request<LeaderboardEntryList> Failed(string why) =>
            new Request<LeaderboardEntryList>(new Message<LeaderboardEntryList>(Message.MessageType.Leaderboard_GetEntries, null, new Error(0, why, 404)));

        internal static void ResetState() => boards.Clear();
    }
}
