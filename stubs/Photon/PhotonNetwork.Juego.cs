// Stand-in for the game's own additions to its modified PUN PhotonNetwork: the matchmaking version (base + mode or friends' room code) and disconnecting.
using UnityEngine;

public static partial class PhotonNetwork
{
    // The base of the game's PUN version; "1.9" is the live one (the game reports abandons only there).
    public static string versionPUNInicio { get => S.versionPUNInicio; set => S.versionPUNInicio = value; }

    // The mode or room code last applied: 1 random race, 2 special event, a 5-digit code for a race with friends.
    public static int versionPUNModo => S.versionPUNModo;

    // Only clients with the same game version meet, so applying a mode or code picks who can be matched.
    public static void AplicarVersionPUN(int version)
    {
        S.versionPUNModo = version;
        gameVersion = versionPUNInicio + "_" + version;
    }

    // A new friends' room code: five digits.
    public static int GenerarVersionPUN() => Random.Range(10000, 100000);

    // Leaves the room (if in one) and disconnects.
    public static void Desconectarse()
    {
        if (inRoom) LeaveRoomCore();
        Disconnect();
    }

    public static void Disconect() => Disconnect();
}
