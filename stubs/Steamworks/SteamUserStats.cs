// Stand-in for Steamworks.NET's SteamUserStats: the local user's achievements and the app's leaderboards, kept in memory.
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    public static class SteamUserStats
    {
        sealed class Entry { public CSteamID user; public int score; public int[] details; public long order; }

        sealed class Board
        {
            public SteamLeaderboard_t handle;
            public string name;
            public ELeaderboardSortMethod sort;
            public ELeaderboardDisplayType display;
            public readonly List<Entry> entries = new List<Entry>();

            // Best first by the board's sort method; equal scores keep the order they were set in.
            public List<Entry> Ranked() => (sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending
                ? entries.OrderByDescending(e => e.score) : entries.OrderBy(e => e.score)).ThenBy(e => e.order).ToList();

            public bool Better(int score, int than) => sort == ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending ? score > than : score < than;
        }

        static readonly List<string> achievementNames = new List<string>();
        static readonly Dictionary<string, bool> achieved = new Dictionary<string, bool>();
        static readonly List<string> achievedSinceStore = new List<string>();
        static readonly List<Board> boards = new List<Board>();
        static readonly Dictionary<ulong, List<(LeaderboardEntry_t entry, int[] details)>> downloads = new Dictionary<ulong, List<(LeaderboardEntry_t, int[])>>();
        static long setCounter;
        static ulong lastDownload;

        // ---- stats and achievements ----
        public static bool RequestCurrentStats()
        {
            SteamAPI.Check();
            SteamDispatch.Post(new UserStatsReceived_t { m_nGameID = SteamAPI.GameID, m_eResult = EResult.k_EResultOK, m_steamIDUser = SteamUser.LocalID });
            return true;
        }

        public static bool StoreStats()
        {
            SteamAPI.Check();
            SteamDispatch.Post(new UserStatsStored_t { m_nGameID = SteamAPI.GameID, m_eResult = EResult.k_EResultOK });
            foreach (var name in achievedSinceStore)
                SteamDispatch.Post(new UserAchievementStored_t { m_nGameID = SteamAPI.GameID, m_rgchAchievementName = name });
            achievedSinceStore.Clear();
            return true;
        }

        // An achievement is known once it has been set (the app's achievement list lives on Steam's servers).
        public static bool SetAchievement(string pchName)
        {
            SteamAPI.Check();
            if (string.IsNullOrEmpty(pchName)) return false;
            if (!achieved.ContainsKey(pchName)) achievementNames.Add(pchName);
            if (!achieved.TryGetValue(pchName, out var was) || !was) achievedSinceStore.Add(pchName);
            achieved[pchName] = true;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            SteamAPI.Check();
            pbAchieved = pchName != null && achieved.TryGetValue(pchName, out var a) && a;
            return pchName != null && achieved.ContainsKey(pchName);
        }

        public static uint GetNumAchievements()
        {
            SteamAPI.Check();
            return (uint)achievementNames.Count;
        }

        public static string GetAchievementName(uint iAchievement)
        {
            SteamAPI.Check();
            return iAchievement < achievementNames.Count ? achievementNames[(int)iAchievement] : "";
        }

        // ---- leaderboards ----
        public static SteamAPICall_t FindOrCreateLeaderboard(string pchLeaderboardName, ELeaderboardSortMethod eLeaderboardSortMethod, ELeaderboardDisplayType eLeaderboardDisplayType)
        {
            SteamAPI.Check();
            var board = Find(pchLeaderboardName);
            if (board == null && !string.IsNullOrEmpty(pchLeaderboardName)
                && eLeaderboardSortMethod != ELeaderboardSortMethod.k_ELeaderboardSortMethodNone && eLeaderboardDisplayType != ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNone)
            {
                board = new Board { handle = new SteamLeaderboard_t((ulong)boards.Count + 1), name = pchLeaderboardName, sort = eLeaderboardSortMethod, display = eLeaderboardDisplayType };
                boards.Add(board);
            }
            return FindResult(board);
        }

        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
        {
            SteamAPI.Check();
            return FindResult(Find(pchLeaderboardName));
        }

        public static string GetLeaderboardName(SteamLeaderboard_t hSteamLeaderboard)
        {
            SteamAPI.Check();
            return Get(hSteamLeaderboard)?.name ?? "";
        }

        // KeepBest keeps the user's better score by the board's sort method; ForceUpdate always replaces it.
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            SteamAPI.Check();
            var result = new LeaderboardScoreUploaded_t { m_hSteamLeaderboard = hSteamLeaderboard, m_nScore = nScore };
            var board = Get(hSteamLeaderboard);
            if (board == null || eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodNone)
                return SteamDispatch.Queue(result);
            var me = SteamUser.LocalID;
            var ranked = board.Ranked();
            int previous = ranked.FindIndex(e => e.user == me) + 1;
            var mine = board.entries.FirstOrDefault(e => e.user == me);
            bool replace = mine == null || eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate || board.Better(nScore, mine.score);
            if (replace)
            {
                if (mine == null) board.entries.Add(mine = new Entry { user = me });
                result.m_bScoreChanged = (byte)(previous == 0 || mine.score != nScore ? 1 : 0);
                mine.score = nScore;
                mine.details = pScoreDetails == null ? new int[0] : pScoreDetails.Take(System.Math.Max(0, cScoreDetailsCount)).ToArray();
                mine.order = ++setCounter;
            }
            result.m_bSuccess = 1;
            result.m_nGlobalRankPrevious = previous;
            result.m_nGlobalRankNew = board.Ranked().FindIndex(e => e.user == me) + 1;
            return SteamDispatch.Queue(result);
        }

        // Global: ranks nRangeStart..nRangeEnd (from 1); GlobalAroundUser: offsets from the user's rank, nothing if the user has no entry.
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
        {
            SteamAPI.Check();
            var list = new List<(LeaderboardEntry_t, int[])>();
            var board = Get(hSteamLeaderboard);
            if (board != null)
            {
                var ranked = board.Ranked();
                int from = nRangeStart, to = nRangeEnd;
                if (eLeaderboardDataRequest == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser)
                {
                    int mine = ranked.FindIndex(e => e.user == SteamUser.LocalID) + 1;
                    if (mine == 0) to = from - 1;
                    else { from += mine; to += mine; }
                }
                for (int rank = System.Math.Max(1, from); rank <= to && rank <= ranked.Count; rank++)
                {
                    var e = ranked[rank - 1];
                    list.Add((new LeaderboardEntry_t { m_steamIDUser = e.user, m_nGlobalRank = rank, m_nScore = e.score, m_cDetails = e.details.Length }, e.details));
                }
            }
            var entries = new SteamLeaderboardEntries_t(++lastDownload);
            downloads[entries.m_SteamLeaderboardEntries] = list;
            return SteamDispatch.Queue(new LeaderboardScoresDownloaded_t { m_hSteamLeaderboard = hSteamLeaderboard, m_hSteamLeaderboardEntries = entries, m_cEntryCount = list.Count });
        }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            SteamAPI.Check();
            pLeaderboardEntry = default;
            if (!downloads.TryGetValue(hSteamLeaderboardEntries.m_SteamLeaderboardEntries, out var list) || index < 0 || index >= list.Count) return false;
            pLeaderboardEntry = list[index].entry;
            if (pDetails != null)
                for (int i = 0; i < list[index].details.Length && i < cDetailsMax && i < pDetails.Length; i++) pDetails[i] = list[index].details[i];
            return true;
        }

        static Board Find(string name) => boards.FirstOrDefault(b => b.name == name);

        static Board Get(SteamLeaderboard_t handle) => boards.FirstOrDefault(b => b.handle.m_SteamLeaderboard == handle.m_SteamLeaderboard);

        static SteamAPICall_t FindResult(Board board) => SteamDispatch.Queue(new LeaderboardFindResult_t
        {
            m_hSteamLeaderboard = board?.handle ?? default,
            m_bLeaderboardFound = (byte)(board != null ? 1 : 0)
        });

        internal static void ResetState()
        {
            achievementNames.Clear(); achieved.Clear(); achievedSinceStore.Clear();
            boards.Clear(); downloads.Clear();
        }
    }
}
