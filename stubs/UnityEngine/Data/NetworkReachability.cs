// Stand-in for Unity's NetworkReachability enum (what Application.internetReachability reports).
namespace UnityEngine
{
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
}
