// Stand-in for a Facebook SDK result: the answer as a dictionary and as raw JSON text ({"cancelled": true} for a closed dialog),
// or an error ({"error": {"message": ...}}).
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.Unity
{
    internal class Result : ILoginResult, IGraphResult, IShareResult
    {
        private readonly string _error;
        private readonly Dictionary<string, object> _dictionary;

        public Result(Dictionary<string, object> answer)
        {
            _dictionary = answer;
        }

        public Result(string error)
        {
            _error = error;
            _dictionary = new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", error } } } };
        }

        public string Error
        {
            get { return _error; }
        }

        public bool Cancelled
        {
            get { return _error == null && _dictionary.ContainsKey("cancelled"); }
        }

        public string RawResult
        {
            get { return JsonSerializer.Serialize(_dictionary); }
        }

        public IDictionary<string, object> ResultDictionary
        {
            get { return _dictionary; }
        }
    }
}
