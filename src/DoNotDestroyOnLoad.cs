/*
 * Keeps this component's object alive across scene loads once it awakens.
 */
using UnityEngine;

public class DoNotDestroyOnLoad : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(this);
    }
}
