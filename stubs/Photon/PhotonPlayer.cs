// Stand-in for PUN classic's PhotonPlayer, Room, RoomOptions and TypedLobby: the local player, the other players of its room (StandIn.PhotonRoom) and the room it is in.
using System.Collections.Generic;

public class PhotonPlayer
{
    public PhotonPlayer(bool isLocal, int actorID, string name)
    {
        IsLocal = isLocal;
        ID = actorID;
        NickName = name;
    }

    public int ID { get; internal set; }
    public string NickName { get; set; }
    public bool IsLocal { get; }
    public bool IsMasterClient => PhotonNetwork.masterClient == this;

    public static PhotonPlayer Find(int ID) => PhotonNetwork.FindPlayer(ID);

    public override string ToString() => string.Format("#{0:00} '{1}'", ID, NickName);
}

public class Room
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int masterClientId;

    internal Room(string roomName, RoomOptions options)
    {
        Name = roomName;
        options = options ?? new RoomOptions();
        MaxPlayers = options.MaxPlayers;
        IsOpen = options.IsOpen;
        IsVisible = options.IsVisible;
    }

    public string Name { get; }
    public int PlayerCount => players.Count;
    public int MaxPlayers { get; set; }
    public bool IsOpen { get; set; }
    public bool IsVisible { get; set; }

    public override string ToString() => string.Format("Room: '{0}' {1},{2} {4}/{3} players.", Name, IsVisible ? "visible" : "hidden", IsOpen ? "open" : "closed", MaxPlayers, PlayerCount);
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsOpen { get; set; } = true;
    public bool IsVisible { get; set; } = true;
}

public class TypedLobby
{
    public string Name;

    public TypedLobby() { }
    public TypedLobby(string name) { Name = name; }
}
