// Stand-in for Facebook.Unity.FB (Facebook SDK): Init calls back; no one is ever logged in; login, Graph API and share calls answer with an error.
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
        private const string NoServiceError = "No sign-in service here.";

        public static bool IsLoggedIn
        {
            get { return false; }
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
            if (callback != null)
            {
                callback(new ErrorResult(NoServiceError));
            }
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            if (callback != null)
            {
                callback(new ErrorResult(NoServiceError));
            }
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            if (callback != null)
            {
                callback(new ErrorResult(NoServiceError));
            }
        }
    }
}
