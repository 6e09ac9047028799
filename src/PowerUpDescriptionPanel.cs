/*
 * Shows one power-up in a floating panel: its icon, its enum name as the title, and its short
 * description followed by the abilities at the user's current upgrade level.
 */
using UnityEngine;

public class PowerUpDescriptionPanel : SolvaraMonoSingletonFloatingPanel<PowerUpDescriptionPanel>
{
  public tk2dUIItem CloseBtn;
  public tk2dTextMesh Title;
  public tk2dBaseSprite PowerUpIcon;
  public tk2dTextMesh Description;

  private bool _isInitialised;

  public override void AnimateIn()
  {
    base.AnimateIn();

    // Subscribes the close handler only once, so reopening the panel doesn't stack duplicate
    // AnimateOut handlers.
    if (!_isInitialised)
    {
      _isInitialised = true;
      CloseBtn.OnClick += () => { AnimateOut(); };
    }
  }

  public void UpdateUI(PowerUpsEnum powerUp)
  {
    PowerUpIcon.SetSprite(PowerUpsData.GetIconSpriteName(powerUp));
    Title.text = powerUp.ToString();
    Title.Commit();

    int level = PowerUpsData.GetUserUpgradeLevel(powerUp);

    Description.text = PowerUpsData.GetShortDescriptionForPowerUp(powerUp) + ".\n\n" +
                       PowerUpsData.GetPowerUpCurrentAbilitiesDescription(powerUp, level);
    Description.Commit();
  }
}
