// Stand-in for ExitGames.Client.Photon.Hashtable: Photon's key/value table, whose indexer answers null for a missing key.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }
        public Hashtable(int x) : base(x) { }

        public new object this[object key]
        {
            get { TryGetValue(key, out object value); return value; }
            set { base[key] = value; }
        }
    }
}
