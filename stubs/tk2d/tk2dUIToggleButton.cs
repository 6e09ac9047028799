// Stand-in for tk2d's toggle button: every IsOn set raises OnToggle (DictionaryPanel's `IsOn = IsOn` relies on
// it), except a set made while an OnToggle handler runs, which only stores the value (SettingsPanel's handlers
// set IsOn back; raising there would recurse forever).
using System;
using UnityEngine;

public class tk2dUIToggleButton : MonoBehaviour
{
    static int raising;

    [SerializeField] bool isOn;

    public event Action<tk2dUIToggleButton> OnToggle;

    public bool IsOn
    {
        get { return isOn; }
        set
        {
            isOn = value;
            if (raising > 0 || OnToggle == null)
                return;
            raising++;
            try { OnToggle(this); }
            finally { raising--; }
        }
    }
}
