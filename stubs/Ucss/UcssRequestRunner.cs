// Stand-in helper for the UCSS web-service asset: a behaviour kept across scene loads that runs the pending requests as coroutines.
using UnityEngine;

namespace Ucss
{
    internal class UcssRequestRunner : MonoBehaviour
    {
        private static UcssRequestRunner _instance;

        // Made again when the previous one was destroyed.
        public static UcssRequestRunner Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject go = new GameObject("UcssRequestRunner");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<UcssRequestRunner>();
                }
                return _instance;
            }
        }
    }
}
