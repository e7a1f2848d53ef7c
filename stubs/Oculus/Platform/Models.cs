// Stand-in for the Oculus Platform SDK's data models (Oculus.Platform.Models) that the game reads.
using System.Collections;
using System.Collections.Generic;

namespace Oculus.Platform.Models
{
    public class User
    {
        public readonly ulong ID;
        public readonly string OculusID;

        internal User(ulong id, string oculusID) { ID = id; OculusID = oculusID; }
    }

    public class LeaderboardEntry
    {
        public readonly int Rank;
        public readonly long Score;
        public readonly User User;

        internal LeaderboardEntry(int rank, long score, User user) { Rank = rank; Score = score; User = user; }
    }

    public class AchievementProgress
    {
        public readonly string Name;
        public readonly bool IsUnlocked;

        internal AchievementProgress(string name, bool isUnlocked) { Name = name; IsUnlocked = isUnlocked; }
    }

    public class AchievementUpdate
    {
        public readonly bool JustUnlocked;
        public readonly string Name;

        internal AchievementUpdate(bool justUnlocked, string name) { JustUnlocked = justUnlocked; Name = name; }
    }

    public class DeserializableList<T> : IList<T>
    {
        protected List<T> _Data;

        public int Count => _Data.Count;
        public bool IsReadOnly => ((IList<T>)_Data).IsReadOnly;
        public T this[int index] { get => _Data[index]; set => _Data[index] = value; }
        public int IndexOf(T obj) => _Data.IndexOf(obj);
        public void Insert(int index, T obj) => _Data.Insert(index, obj);
        public void RemoveAt(int index) => _Data.RemoveAt(index);
        public void Add(T item) => _Data.Add(item);
        public void Clear() => _Data.Clear();
        public bool Contains(T item) => _Data.Contains(item);
        public void CopyTo(T[] array, int arrayIndex) => _Data.CopyTo(array, arrayIndex);
        public bool Remove(T item) => _Data.Remove(item);
        public IEnumerator<T> GetEnumerator() => _Data.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _Data.GetEnumerator();
    }

    public class LeaderboardEntryList : DeserializableList<LeaderboardEntry>
    {
        internal LeaderboardEntryList(List<LeaderboardEntry> entries) { _Data = entries; }
    }

    public class AchievementProgressList : DeserializableList<AchievementProgress>
    {
        internal AchievementProgressList(List<AchievementProgress> progress) { _Data = progress; }
    }
}
