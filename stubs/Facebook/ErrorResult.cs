// Stand-in for a failed Facebook SDK result: the error text, and {"error": {"message": ...}} as raw text and as a dictionary.
using System.Collections.Generic;

namespace Facebook.Unity
{
    internal class ErrorResult : ILoginResult, IGraphResult, IShareResult
    {
        private readonly string _error;
        private readonly Dictionary<string, object> _dictionary;

        public ErrorResult(string error)
        {
            _error = error;
            Dictionary<string, object> details = new Dictionary<string, object>();
            details["message"] = error;
            _dictionary = new Dictionary<string, object>();
            _dictionary["error"] = details;
        }

        public string Error
        {
            get { return _error; }
        }

        public bool Cancelled
        {
            get { return false; }
        }

        public string RawResult
        {
            get { return "{\"error\":{\"message\":\"" + _error.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}}"; }
        }

        public IDictionary<string, object> ResultDictionary
        {
            get { return _dictionary; }
        }
    }
}
