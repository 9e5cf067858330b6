// Stand-in for Steamworks.NET (the Steam platform service): the signed-in user's Steam ID.
// Steam is not rebuilt: it behaves as Steam not running, so every query throws, until a
// caller sets a signed-in user.
using System;

namespace Steamworks
{
    public struct CSteamID
    {
        private readonly ulong steamID;

        public CSteamID(ulong steamID)
        {
            this.steamID = steamID;
        }

        public override string ToString()
        {
            return steamID.ToString();
        }
    }

    public static class SteamUser
    {
        // The user signed in to Steam; null while Steam is not running.
        public static CSteamID? SignedInUser { get; set; }

        public static CSteamID GetSteamID()
        {
            if (SignedInUser == null) throw new InvalidOperationException("Steamworks is not initialized: Steam is not running.");
            return SignedInUser.Value;
        }
    }
}
