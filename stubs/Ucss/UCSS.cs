// Stand-in for Ucss.UCSS (the UCSS web-service asset): the entry to its HTTP calls.
namespace Ucss
{
    public static class UCSS
    {
        private static readonly HTTPProtocol _http = new HTTPProtocol();

        public static HTTPProtocol HTTP
        {
            get { return _http; }
        }
    }
}
