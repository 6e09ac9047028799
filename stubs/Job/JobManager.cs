// Stand-in for the game's JobManager: the behaviour that hosts every Job's coroutine; made on demand and kept across scene loads.
using UnityEngine;

public class JobManager : MonoBehaviour
{
    private static JobManager _instance;

    // Made again when the previous one was destroyed (a destroyed object compares equal to null).
    public static JobManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("JobManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<JobManager>();
            }
            return _instance;
        }
    }
}
