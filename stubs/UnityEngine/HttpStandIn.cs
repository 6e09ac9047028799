// Stand-in for the game's servers (no socket is opened), host-facing: the time page answers the engine's clock, the
// score server's two pages keep each player's best score in the save folder; every other page fails.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class HttpStandIn
    {
        // Handed in by the host from the game: the score server's address and its cipher, (text, iv) => text.
        public static string ScoreServerUrl;
        public static Func<string, string, string> Encrypt, Decrypt;

        static string ScoresFile { get { return Application.persistentDataPath + "/scoreServer.json"; } }

        // Time page (url contains "getServerUnixTime"): the Unix seconds (UTC) when the run started plus the real time the
        // engine has counted since. Score pages (under ScoreServerUrl) read the posted form. Any other url: "no server here".
        public static bool TryGet(string url, WWWForm form, out string text, out string error)
        {
            text = null;
            error = "no server here";
            if (url != null && url.Contains("getServerUnixTime"))
                text = (Time.startedAt.ToUnixTimeSeconds() + (long)Time.realtimeSinceStartup).ToString();
            else if (ScoreServerUrl != null && url == ScoreServerUrl + "/score/send.php")
                text = Answer(form, Send);
            else if (ScoreServerUrl != null && url == ScoreServerUrl + "/score/getRecords.php")
                text = Answer(form, Records);
            else
                return false;
            error = text == null ? "bad request" : null;
            return text != null;
        }

        // The request's "data" decrypted with its "iv"; null (an error) when a field is missing or does not decrypt.
        static string Answer(WWWForm form, Func<JsonElement, string, string> page)
        {
            string data = form == null ? null : form.Field("data");
            string iv = form == null ? null : form.Field("iv");
            if (data == null || iv == null)
                return null;
            try
            {
                using (JsonDocument request = JsonDocument.Parse(Decrypt(data, iv)))
                    return page(request.RootElement, iv);
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidOperationException || e is KeyNotFoundException || e is System.Security.Cryptography.CryptographicException)
            {
                return null;
            }
        }

        // {"fbId": id, "score": n}: keeps the higher of n and the stored score.
        static string Send(JsonElement request, string iv)
        {
            Dictionary<string, int> scores = Scores();
            string id = request.GetProperty("fbId").GetString();
            int score = request.GetProperty("score").GetInt32();
            int stored;
            scores[id] = scores.TryGetValue(id, out stored) ? Math.Max(stored, score) : score;
            File.WriteAllText(ScoresFile, JsonSerializer.Serialize(scores));
            return "true";
        }

        // ["id", ...]: the stored [{"fbid": id, "score": n}, ...] of those ids, encrypted with the request's iv.
        static string Records(JsonElement request, string iv)
        {
            Dictionary<string, int> scores = Scores();
            var found = new List<Dictionary<string, object>>();
            foreach (string id in request.EnumerateArray().Select(e => e.GetString()).Distinct())
                if (id != null && scores.ContainsKey(id))
                    found.Add(new Dictionary<string, object> { { "fbid", id }, { "score", scores[id] } });
            return Encrypt(JsonSerializer.Serialize(found), iv);
        }

        static Dictionary<string, int> Scores()
        {
            return File.Exists(ScoresFile) ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(ScoresFile)) : new Dictionary<string, int>();
        }
    }
}
