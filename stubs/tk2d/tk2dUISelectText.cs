// Stand-in for the game's tk2d text field (tk2dUISelectText): holds a text that the host sets (standing for
// typing); each set raises OnTextChange.
using System;
using UnityEngine;

public class tk2dUISelectText : MonoBehaviour
{
    [SerializeField] string text = "";

    public event Action<tk2dUISelectText> OnTextChange;

    public string Text
    {
        get { return text; }
        set
        {
            text = value ?? "";
            if (OnTextChange != null) OnTextChange(this);
        }
    }
}
