// Stand-in for Facebook.Unity.FB (Facebook SDK): Init calls back; a login signs in one local player (the user running
// the program) for the rest of the run (EngineHost.Reset starts a new run), unless a test has the user cancel it; the
// Graph API answers "/me" and "/me/friends" (nobody else is here) and errors otherwise; a share is done at once.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    public static class FB
    {
        internal static bool loggedIn;

        // Test hook: while set, the user cancels each login dialog (no error, no sign-in); EngineHost.Reset clears it.
        public static bool CancelLoginForTest;

        public static bool IsLoggedIn
        {
            get { return loggedIn; }
        }

        // The local player's id: nine digits that stay the same for the same user name.
        private static string UserId
        {
            get
            {
                uint hash = 2166136261;
                foreach (char c in Environment.UserName)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return (100000000 + hash % 900000000).ToString();
            }
        }

        public static void Init(InitDelegate onInitComplete)
        {
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            loggedIn |= !CancelLoginForTest;
            if (callback != null)
            {
                callback(new Result(CancelLoginForTest ? new Dictionary<string, object> { { "cancelled", true } } : new Dictionary<string, object> { { "user_id", UserId } }));
            }
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Result result;
            if (loggedIn && query == "/me")
            {
                result = new Result(new Dictionary<string, object> { { "id", UserId }, { "name", Environment.UserName } });
            }
            else if (loggedIn && query == "/me/friends")
            {
                result = new Result(new Dictionary<string, object> { { "data", new List<object>() } });
            }
            else
            {
                result = new Result(loggedIn ? "Unknown query " + query : "Not logged in.");
            }
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            if (callback != null)
            {
                callback(new Result(new Dictionary<string, object> { { "posted", true } }));
            }
        }
    }
}
