/*
 * A pause panel with buttons to resume, to toggle audio and to leave for the main menu. Its button
 * handlers are hooked up on the first AnimateIn only, and _isInitialised stops later openings from
 * adding them again. Both resuming and leaving set Time.timeScale back to 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PausePanel : SolvaraMonoSingletonFloatingPanel<PausePanel>
{

    public tk2dUIItem ResumeBtn;
    public tk2dUIItem AudioBtn;
    public tk2dTextMesh AudioBtnTextMesh;
    public tk2dUIItem BackToMainMenuBtn;
    public tk2dUIItem CloseBtn;

    bool _isInitialised = false;

    public override void AnimateIn()
    {
        base.AnimateIn();

        if (!_isInitialised)
        {
            _isInitialised = true;
            UpdateAudioBtnText();
            ResumeBtn.OnClick += CloseAndUnPause;
            CloseBtn.OnClick += CloseAndUnPause;
            AudioBtn.OnClick += ToggleAudio;
            BackToMainMenuBtn.OnClick += ReturnToMainMenu;
        }
    }

    void ToggleAudio()
    {
        UserDataManager.Instance.Data.IsAudioOn = !UserDataManager.Instance.Data.IsAudioOn;
        // The saved flag sets the listener volume to exactly 1 or 0.
        AudioListener.volume = UserDataManager.Instance.Data.IsAudioOn ? 1 : 0;

        UpdateAudioBtnText();
    }

    void UpdateAudioBtnText()
    {
        // The label reads the listener volume, not the saved flag, so it shows what is actually
        // audible.
        AudioBtnTextMesh.text = "Audio: " + (AudioListener.volume > 0 ? "On" : "Off");
    }

    void CloseAndUnPause()
    {
        var powerups = PowerUpsController.Instance.PowerUps;
        // Replays the sound of any Freeze or Frenzy power-up that is still running when play
        // resumes.
        foreach(var pu in powerups)
        {
            if (pu is PowerUpFreeze && pu.IsRunning())
            {
                AudioController.Instance.PlayAudioClip(PowerUpsEnum.Freeze);
            }
            if (pu is PowerUpFrenzy && pu.IsRunning())
            {
                AudioController.Instance.PlayAudioClip(PowerUpsEnum.Frenzy);
            }
        }

        Time.timeScale = 1;
        AnimateOut();
    }

    void ReturnToMainMenu()
    {
        // Time.timeScale carries across scene loads, so it is reset before leaving to keep the
        // menu from starting paused.
        Time.timeScale = 1;
        TimeController.Instance.StopAudioCountdown();
        ScoreController.Instance.EndGame();

        FadeCamera.FadeOut(
          delegate() { SceneManager.LoadScene("MainMenuScene"); },
          .3f);
    }
}
