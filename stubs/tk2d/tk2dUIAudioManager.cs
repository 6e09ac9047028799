// Stand-in for the game's tk2d UI audio manager (Play with pitch and Stop are the game's additions): no sound
// device, so playing and stopping do nothing.
using UnityEngine;

public class tk2dUIAudioManager : MonoBehaviour
{
    static tk2dUIAudioManager instance;

    // The scene's audio manager; one is made when there is none.
    public static tk2dUIAudioManager Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<tk2dUIAudioManager>();
            if (instance == null)
                instance = new GameObject("tk2dUIAudioManager").AddComponent<tk2dUIAudioManager>();
            return instance;
        }
    }

    public void Play(AudioClip clip)
    {
        Play(clip, 1f);
    }

    public void Play(AudioClip clip, float pitch)
    {
    }

    public void Stop()
    {
    }
}
