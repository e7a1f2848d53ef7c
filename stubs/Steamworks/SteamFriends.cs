// Stand-in for Steamworks.NET's SteamUser, SteamFriends and SteamUtils: the local user "Player" without an avatar; the overlay only prints what it would show (nothing is bought).
using UnityEngine;

namespace Steamworks
{
    public static class SteamUser
    {
        internal static readonly CSteamID LocalID = new CSteamID(76561197960265729UL);

        public static CSteamID GetSteamID()
        {
            SteamAPI.Check();
            return LocalID;
        }
    }

    public static class SteamFriends
    {
        internal static string LocalName = "Player";

        public static string GetPersonaName()
        {
            SteamAPI.Check();
            return LocalName;
        }

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            SteamAPI.Check();
            return steamIDFriend == SteamUser.LocalID ? LocalName : "[unknown]";
        }

        // 0: the user has no avatar image.
        public static int GetSmallFriendAvatar(CSteamID steamIDFriend) { SteamAPI.Check(); return 0; }
        public static int GetMediumFriendAvatar(CSteamID steamIDFriend) { SteamAPI.Check(); return 0; }
        public static int GetLargeFriendAvatar(CSteamID steamIDFriend) { SteamAPI.Check(); return 0; }

        public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag)
        {
            SteamAPI.Check();
            Debug.Log("[Steam overlay] store page of app " + nAppID + " (" + eFlag + ")");
        }

        public static void ActivateGameOverlayToWebPage(string pchURL)
        {
            SteamAPI.Check();
            Debug.Log("[Steam overlay] web page " + pchURL);
        }
    }

    public static class SteamUtils
    {
        // No image handle is valid: there are no avatar images.
        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
        {
            SteamAPI.Check();
            pnWidth = 0; pnHeight = 0;
            return false;
        }

        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
        {
            SteamAPI.Check();
            return false;
        }
    }
}

namespace StandIn
{
    // The stand-in's control of the signed-in Steam user: the persona name the client reports ("Player" again after Engine.Reset).
    public static class Steam
    {
        public static void SetPersonaName(string name) { _ = Steamworks.SteamAPI.GameID; Steamworks.SteamFriends.LocalName = name; }
    }
}
