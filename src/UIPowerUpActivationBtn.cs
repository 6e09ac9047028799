/*
 * Holds one power-up button's tap item, icon sprite and badge count display.
 */
using UnityEngine;

public class UIPowerUpActivationBtn : MonoBehaviour
{
    public tk2dUIItem uiItem;
    public tk2dSprite powerUpIconSprite;
    public tk2dTextMesh badgeCountTextMesh;
    public GameObject badgeCountParentObj;
}
