/*
 * Loads the game's sound clips from Resources once in Awake and plays them through the tk2d UI
 * audio manager at full volume, one method per panel or hint event and one switch for power-ups.
 */
using UnityEngine;

public class AudioController : SolvaraMonoSingleton<AudioController> {

    private AudioClip _panelSlideInAudio;
    private AudioClip _panelSlideOutAudio;
        
    private AudioClip _shuffleAudio;
    private AudioClip _freezeAudio;
    private AudioClip _inspirationScrollAudio;    
    private AudioClip _frenzyAudio;
    private AudioClip _visionArrowAppearAudio;
    private AudioClip _hintAudio;
    
    /// <summary>
    /// All clips are loaded here, so the Play methods only work after this singleton has run Awake;
    /// a missing asset or one that is not an AudioClip leaves its field null.
    /// </summary>
    protected override void Awake() {
        _panelSlideInAudio = Resources.Load("Audio/panelSlideIn") as AudioClip;
        _panelSlideOutAudio = Resources.Load("Audio/panelSlideOut") as AudioClip;                
        _visionArrowAppearAudio = Resources.Load("Audio/visionArrowAppear") as AudioClip;
        _freezeAudio = Resources.Load("Audio/freeze") as AudioClip;
        _inspirationScrollAudio = Resources.Load("Audio/inspiration") as AudioClip;
        _frenzyAudio = Resources.Load("Audio/frenzy") as AudioClip;
        _shuffleAudio = Resources.Load("Audio/shuffle") as AudioClip;
		_hintAudio = Resources.Load("Audio/hint") as AudioClip;
    }
    
    public void PlayPanelSlideOut() {
        // The second argument, 1.0f, is the full volume used by every call in this class.
        tk2dUIAudioManager.Instance.Play(_panelSlideOutAudio, 1.0f);
    }

    public void PlayPanelSlideIn() {
        tk2dUIAudioManager.Instance.Play(_panelSlideInAudio, 1.0f);
    }
	
    public void PlayHintAudioClip() {
        tk2dUIAudioManager.Instance.Play(_hintAudio, 1.0f);
    }
    
    public void PlayAudioClip(PowerUpsEnum powerUpsEnum) {
        // Only the five listed power-ups have a sound; any other value, such as Null, plays
        // nothing.
        switch (powerUpsEnum) {
            case PowerUpsEnum.Inspiration:
                tk2dUIAudioManager.Instance.Play(_inspirationScrollAudio, 1.0f);
                break;
            case PowerUpsEnum.Frenzy:
                tk2dUIAudioManager.Instance.Play(_frenzyAudio, 1.0f);
                break;
            case PowerUpsEnum.Freeze:
                tk2dUIAudioManager.Instance.Play(_freezeAudio, 1.0f);
                break;
            case PowerUpsEnum.Shuffle:
                tk2dUIAudioManager.Instance.Play(_shuffleAudio, 1.0f);
                break;
            case PowerUpsEnum.Vision:
                tk2dUIAudioManager.Instance.Play(_visionArrowAppearAudio, 1.0f);
                break;
        }
    }
}
