// Stand-in for VoxelBusters.NativePlugins.LocalUser (Native Plugins asset): sign-in signs the local player in for the rest of the run (EngineHost.Reset starts a new run).
namespace VoxelBusters.NativePlugins
{
    public class LocalUser
    {
        public delegate void AuthenticationCompletion(bool _success, string _error);

        internal static bool signedIn;

        public bool IsAuthenticated
        {
            get { return signedIn; }
        }

        public void Authenticate(AuthenticationCompletion _onCompletion)
        {
            signedIn = true;
            if (_onCompletion != null)
            {
                _onCompletion(true, null);
            }
        }
    }
}
