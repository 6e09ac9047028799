/*
 * Spaces up to TextMeshes.Length labels evenly across a scroll, and slides the panel in and out
 * while its handles open and close the scroll.
 */
using UnityEngine;

public class UIPowerUpVisionPanel : SolvaraMonoBehaviour {
    #region Animation Consts
    /// <summary>
    /// Equals AnimateOut's 0.5 s delay plus its 0.3 s panel tween.
    /// </summary>
    public static readonly float ANIMATE_OUT_DURATION = 0.8f;
    static readonly float SCROLL_WIDTH = 1000f;
    public static readonly float PANEL_Y_COORDINATE;
    #endregion

    #region Text Mesh
    public tk2dTextMesh[] TextMeshes;
    #endregion

    #region Scroll UI
    public Transform LeftScrollHandle;
    public Transform RightScrollHandle;
    #endregion

    #region Interface Methods

    public void DisplayNumTextMeshes(int count)
    {
        // Count + 1 sectors put labels on the inner boundaries: count 3 gives width 250 and x at
        // 250, 500 and 750. Labels beyond count are hidden, and a count past the array length
        // places only the labels that exist.
        float sectorWidth = SCROLL_WIDTH / (count + 1);
        for (int i = 0; i < TextMeshes.Length; ++i)
        {
            if (i < count)
            {
                TextMeshes[i].gameObject.SetActive(true);
                TextMeshes[i].transform.localPosition = new Vector3((i+1) * sectorWidth,
                                                                    TextMeshes[i].transform.localPosition.y,
                                                                    TextMeshes[i].transform.localPosition.z);
            }
            else
                TextMeshes[i].gameObject.SetActive(false);
        }

    }
    /// <summary>
    /// Resets both handles to x 0 and the panel to x -400. It then tweens the panel 400 right over
    /// 0.5 s and, after 0.25 s, moves the right handle SCROLL_WIDTH right to open the scroll.
    /// </summary>
    public void AnimateIn()
    {
        LeftScrollHandle.localPosition = new Vector3(0, 0, LeftScrollHandle.localPosition.z);
        transform.localPosition = new Vector3(-400, transform.localPosition.y, transform.localPosition.z);
        RightScrollHandle.localPosition = new Vector3(0, RightScrollHandle.localPosition.y, RightScrollHandle.localPosition.z);

        Go.to(transform, 0.5f, new TweenConfig().localPosition(new Vector3(400, 0, 0), true).setEaseType(EaseType.QuadOut));
        Go.to(RightScrollHandle, 0.75f, new TweenConfig().localPosition(new Vector3(SCROLL_WIDTH, 0, 0), true).setEaseType(EaseType.QuadIn).setDelay(0.25f));
    }

    /// <summary>
    /// The left handle sweeps SCROLL_WIDTH right over 0.75 s, closing the scroll, while the panel
    /// waits 0.5 s and then moves another 400 right.
    /// </summary>
    public void AnimateOut()
    {
        Go.to(LeftScrollHandle, 0.75f, new TweenConfig().localPosition(new Vector3(SCROLL_WIDTH, 0, 0), true).setEaseType(EaseType.QuadOut));
        Go.to(transform, 0.3f, new TweenConfig().localPosition(new Vector3(400, 0, 0), true).setEaseType(EaseType.QuadIn).setDelay(0.5f));
    }
    #endregion
}
