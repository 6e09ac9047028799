/*
 * Asset data read by GameGlobals, holding the build number, defaulting to 1.
 */
using System;
using UnityEngine;

[Serializable]
public class GameGlobalsSO : ScriptableObject
{
	public int Build = 1;
}
