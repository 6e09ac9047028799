// Stand-in for tk2d's progress bar: a fill value kept between 0 and 1; nothing is drawn.
using UnityEngine;

public class tk2dUIProgressBar : MonoBehaviour
{
    [SerializeField] float percent;

    public float Value
    {
        get { return percent; }
        set { percent = Mathf.Clamp01(value); }
    }
}
