/*
 * Plays a particle effect, with an optional sound, each time the object is enabled, then returns
 * the object to the pool after the system's duration. The first enable, before any disable, only
 * caches the component and returns.
 */
using UnityEngine;

public class ParticleEffectHandler : SolvaraMonoBehaviour
{
    public ParticleSystem ParticleSystemObj;
    public AudioClip AudioClipOnEnable;

    bool _waitingForPoolerToDisable = true;

    void OnDisable()
    {
        _waitingForPoolerToDisable = false;
    }
    void OnEnable()
    {
        if (ParticleSystemObj == null) ParticleSystemObj = GetComponent<ParticleSystem>();
        if (_waitingForPoolerToDisable)
        {
            return;
        }

        ParticleSystemObj.Play();
        if (AudioClipOnEnable != null)
            tk2dUIAudioManager.Instance.Play(AudioClipOnEnable);
        ObjectPoolManager.RecycleToPool(gameObject, ParticleSystemObj.main.duration);
    }
}
