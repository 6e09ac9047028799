// Stand-in for the game's servers (no socket is opened), host-facing: the time page answers, every other page fails.
using System;

namespace UnityEngine
{
    public static class HttpStandIn
    {
        // Time page (url contains "getServerUnixTime"): the current Unix seconds (UTC). Any other url: "no server here".
        public static bool TryGet(string url, out string text, out string error)
        {
            if (url != null && url.Contains("getServerUnixTime"))
            {
                text = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
                error = null;
                return true;
            }
            text = null;
            error = "no server here";
            return false;
        }
    }
}
