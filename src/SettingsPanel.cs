/*
 * Settings dialog with audio and notification toggles and the app version. Setup runs only on the
 * first AnimateIn. Each toggle flips its stored value, then UpdateUI sets the buttons again from
 * storage.
 */
using UnityEngine;

public class SettingsPanel : SolvaraMonoSingletonFloatingPanel<SettingsPanel>
{
    public Transform[] Rows;
    public tk2dUIToggleButton AudioBtn;
    public tk2dUIToggleButton NotificationBtn;
    public tk2dUIItem CloudSaveBtn;
    public tk2dUIItem CloudLoadBtn;
    public tk2dTextMesh VersionTextMesh;
    public tk2dUIItem CloseBtn;
    private bool _isInitialised;

    public override void AnimateIn()
    {
        base.AnimateIn();
        if (!_isInitialised)
        {
            _isInitialised = true;
            UpdateUI();
            CloseBtn.OnClick += AnimateOut;
            NotificationBtn.OnToggle += HandleNotificationBtnOnToggle;
            AudioBtn.OnToggle += HandleAudioBtnOnToggle;
            // Rows 0 and 1 take the positions of rows 1 and 2, with row 1's position read before
            // it is overwritten. Rows 2 and 3 are then hidden.
            Rows[0].transform.localPosition = Rows[1].transform.localPosition;
            Rows[1].transform.localPosition = Rows[2].transform.localPosition;
            Rows[2].gameObject.SetActive(false);
            Rows[3].gameObject.SetActive(false);
            VersionTextMesh.text = "v" + Application.version;
        }
    }

    private void HandleNotificationBtnOnToggle(tk2dUIToggleButton obj)
    {
        // A missing key reads as 1, so notifications count as on until first toggled. The new
        // value is saved immediately.
        if (PreviewLabs.PlayerPrefs.GetInt("NotificationOn", 1) > 0)
        {
            PreviewLabs.PlayerPrefs.SetInt("NotificationOn", 0);
        }
        else
        {
            PreviewLabs.PlayerPrefs.SetInt("NotificationOn", 1);
        }
        PreviewLabs.PlayerPrefs.Save();
        UpdateUI();
    }

    private void HandleAudioBtnOnToggle(tk2dUIToggleButton obj)
    {
        UserDataManager.Instance.Data.IsAudioOn = !UserDataManager.Instance.Data.IsAudioOn;
        // Sets the global listener volume to full or silent to match the flag.
        AudioListener.volume = UserDataManager.Instance.Data.IsAudioOn ? 1f : 0f;
        UpdateUI();
    }

    private void UpdateUI()
    {
        AudioBtn.IsOn = UserDataManager.Instance.Data.IsAudioOn;
        if (PreviewLabs.PlayerPrefs.GetInt("NotificationOn", 1) > 0)
        {
            NotificationBtn.IsOn = true;
        }
        else
        {
            NotificationBtn.IsOn = false;
        }
    }

}
