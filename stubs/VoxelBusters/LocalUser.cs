// Stand-in for VoxelBusters.NativePlugins.LocalUser (Native Plugins asset): the player is never signed in to a game service; sign-in answers with an error.
namespace VoxelBusters.NativePlugins
{
    public class LocalUser
    {
        public delegate void AuthenticationCompletion(bool _success, string _error);

        public bool IsAuthenticated
        {
            get { return false; }
        }

        public void Authenticate(AuthenticationCompletion _onCompletion)
        {
            if (_onCompletion != null)
            {
                _onCompletion(false, GameServices.NoServiceError);
            }
        }
    }
}
