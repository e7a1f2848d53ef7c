// Stand-in controls for the other clients of an online room (no other client runs here): another player joins or leaves the room this process is in,
// as PUN's join and leave events report it (the lowest actor number left takes over as master client), and the RPCs sent to them are kept.
using System.Collections.Generic;
using UnityEngine;

public static partial class PhotonNetwork
{
    internal static List<StandIn.PhotonRoom.Rpc> SentRpcs => S.sent;

    internal static PhotonPlayer JoinRemote(string nickName)
    {
        var s = S;
        if (s.room == null || s.offline) { Debug.LogError("Another player can only join an online room this client is in."); return null; }
        int id = 1;
        foreach (var p in s.room.players) id = Mathf.Max(id, p.ID + 1);
        var player = new PhotonPlayer(false, id, nickName);
        s.room.players.Add(player);
        SendMonoMessage("OnPhotonPlayerConnected", player);
        return player;
    }

    internal static void LeaveRemote(PhotonPlayer player)
    {
        var s = S;
        if (s.room == null || player.IsLocal || !s.room.players.Remove(player)) return;
        if (s.room.masterClientId == player.ID)
        {
            PhotonPlayer next = null;
            foreach (var p in s.room.players) if (next == null || p.ID < next.ID) next = p;
            s.room.masterClientId = next.ID;
            foreach (var view in ViewsSnapshot()) if (view.ownerId == 0) view.currentMasterID = next.ID;
            SendMonoMessage("OnMasterClientSwitched", next);
        }
        SendMonoMessage("OnPhotonPlayerDisconnected", player);
    }
}

namespace StandIn
{
    public static class PhotonRoom
    {
        // An RPC sent to another player of the room: its view, method and arguments as they travelled.
        public sealed class Rpc
        {
            public readonly PhotonPlayer to;
            public readonly int viewID;
            public readonly string method;
            public readonly object[] args;
            internal Rpc(PhotonPlayer to, int viewID, string method, object[] args) { this.to = to; this.viewID = viewID; this.method = method; this.args = args; }
        }

        // Another client joins the online room this process is in (OnPhotonPlayerConnected), with the next actor number.
        public static PhotonPlayer Join(string nickName) => PhotonNetwork.JoinRemote(nickName);

        // That client leaves (OnMasterClientSwitched first if it was the master, then OnPhotonPlayerDisconnected).
        public static void Leave(PhotonPlayer player) => PhotonNetwork.LeaveRemote(player);

        public static IReadOnlyList<Rpc> Sent => PhotonNetwork.SentRpcs;
    }
}
