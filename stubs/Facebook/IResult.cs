// Stand-in for the Facebook SDK's result interfaces (Facebook.Unity.IResult and its login, Graph and share forms).
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        // Parsed the way the SDK's MiniJSON parses: objects are Dictionary<string, object>, arrays List<object>.
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
    }
}
