using UnityEngine;

/// <summary>
/// Common base of the game's components. It declares no engine callbacks, so subclasses keep their
/// own private Awake, Start, OnEnable and OnDisable.
/// </summary>
public class SolvaraMonoBehaviour : MonoBehaviour
{
}
