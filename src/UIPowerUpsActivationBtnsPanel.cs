/*
 * Builds one activation button per loaded power-up, reusing a template for the first and cloning
 * it for the rest, and sets each icon and badge. Visible buttons are lined up centred, 300 units
 * apart. MyStart fills the button array the other methods read, so it must run first. Reset
 * destroys the clones and drops the array, so MyStart must run again before further use.
 */
using UnityEngine;

public class UIPowerUpsActivationBtnsPanel : SolvaraMonoBehaviour
{
    public GameObject PowerUpBtnInstance;
    public tk2dTextMesh TapToActivateTextMesh;

    #region Layout Consts
    static readonly float SPACING_BETW_BTNS = 300f;
    static readonly float SPACING_BETW_BTNS_HALF = SPACING_BETW_BTNS / 2f;
    #endregion

    #region Private Vars
    private UIPowerUpActivationBtn[] _powerUpBtns;
    #endregion

    #region Public Properties
    public UIPowerUpActivationBtn[] PowerUpBtns { get { return _powerUpBtns; } }
    #endregion

    #region Main Methods
    /// <summary>
    /// BadgeCounter is read at the same indices as powerUpsToLoad, so it needs at least as many
    /// entries. With no power-ups the template is hidden and the array stays empty.
    /// </summary>
    public void MyStart(PowerUpsEnum[] powerUpsToLoad, int[] badgeCounter)
    {
        _powerUpBtns = new UIPowerUpActivationBtn[powerUpsToLoad.Length];

        if (powerUpsToLoad.Length > 0)
        {
            _powerUpBtns[0] = PowerUpBtnInstance.GetComponent<UIPowerUpActivationBtn>();
            TapToActivateTextMesh.gameObject.SetActive(true);
        }
        else
        {
            PowerUpBtnInstance.gameObject.SetActive(false);
            return;
        }
        for (int i = 1; i < powerUpsToLoad.Length; ++i)
        {
            // Clones start as copies of the template; AlignButtons sets their final positions.
            GameObject copy = Instantiate(PowerUpBtnInstance);
            copy.transform.parent = transform;

            _powerUpBtns[i] = copy.GetComponent<UIPowerUpActivationBtn>();
        }
        // set icon sprites
        for (int i = 0; i < powerUpsToLoad.Length; ++i)
        {
            _powerUpBtns[i].powerUpIconSprite.SetSprite(PowerUpsData.GetIconSpriteName(powerUpsToLoad[i]));
            // A badge is shown only for counts above 1; 0 or 1 hides it.
            if (badgeCounter[i] <= 1)
            {
                _powerUpBtns[i].badgeCountParentObj.SetActive(false);
            }
            else
            {
                _powerUpBtns[i].badgeCountParentObj.SetActive(true);
                _powerUpBtns[i].badgeCountTextMesh.text = badgeCounter[i].ToString();
                _powerUpBtns[i].badgeCountTextMesh.Commit();
            }
        }
    }
    /// <summary>
    /// Destroys the cloned buttons' GameObjects; the template in slot 0 stays for the next MyStart.
    /// </summary>
    public void Reset()
    {
        for (int i = 1; i < _powerUpBtns.Length; ++i)
            Destroy(_powerUpBtns[i].gameObject);
        _powerUpBtns = null;
    }
    #endregion

    #region Button Manipulation
    public void DisableButton(UIPowerUpActivationBtn btn)
    {
        btn.gameObject.SetActive(false);
    }
    public void UpdateButtonBadge(UIPowerUpActivationBtn btn, int count)
    {
        if (count <= 1)
        {
            btn.badgeCountParentObj.SetActive(false);
        }
        else
        {
            btn.badgeCountParentObj.SetActive(true);
            btn.badgeCountTextMesh.text = count.ToString();
            btn.badgeCountTextMesh.Commit();
        }
    }
    /// <summary>
    /// Counts active buttons, then spaces them SPACING_BETW_BTNS apart centred on x 0, using the
    /// template's y and z: three active give -300, 0 and 300, and one gives 0. With none active the
    /// tap prompt is hidden. A button under an inactive parent counts as inactive.
    /// </summary>
    public void AlignButtons()
    {
        // shift buttons so they are aligned
        int activeBtns = 0;
        for (int i = 0; i < _powerUpBtns.Length; ++i)
        {
            if (_powerUpBtns[i].gameObject.activeInHierarchy)
                activeBtns++;
        }
        if (activeBtns <= 0)
            TapToActivateTextMesh.gameObject.SetActive(false);

        int counter = 0;
        float startPosX = -SPACING_BETW_BTNS_HALF * (activeBtns - 1);
        for (int i = 0; i < _powerUpBtns.Length; ++i)
        {
            if (!_powerUpBtns[i].gameObject.activeInHierarchy)
                continue;
            _powerUpBtns[i].transform.localPosition = new Vector3(startPosX + counter * SPACING_BETW_BTNS, PowerUpBtnInstance.transform.localPosition.y, PowerUpBtnInstance.transform.localPosition.z);
            counter++;
        }

    }
    /// <summary>
    /// Rocks the button between absolute z rotations of +30 and -30 degrees, 11 steps of 0.07 s
    /// each, then back to 0, about 0.84 s in all.
    /// </summary>
    public void ShakeBtn(UIPowerUpActivationBtn btn)
    {
        Tween tw1 = new Tween(btn.transform, 0.07f, new TweenConfig().rotation(new Vector3(0, 0, 30), false));
        Tween tw2 = new Tween(btn.transform, 0.07f, new TweenConfig().rotation(new Vector3(0, 0, -30), false));
        Tween tw3 = new Tween(btn.transform, 0.07f, new TweenConfig().rotation(Vector3.zero, false));

        TweenChain chain = new TweenChain();

        chain.append(tw1).append(tw2).append(tw1).append(tw2).append(tw1).append(tw2).append(tw1).append(tw2).append(tw1).append(tw2).append(tw1).append(tw3);

        chain.play();
    }
    #endregion
    #region Debug Display Methods
    /// <summary>
    /// In the editor, draws three 40 by 40 boxes at -300, 0 and 300 from the template, the layout
    /// AlignButtons gives three buttons.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        {
            float startPosX = -1 * SPACING_BETW_BTNS;
            for (int i = 0; i < 3; ++i)
            {
                Gizmos.DrawWireCube(new Vector3(startPosX + i * SPACING_BETW_BTNS, 0, 0) + PowerUpBtnInstance.transform.position, new Vector3(40, 40, 0));
            }
        }
    }
    #endregion
}
