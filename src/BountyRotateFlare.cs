/*
 * Gives each flare a random starting angle, then spins it one full turn every 8 seconds, looping
 * without end.
 */
using UnityEngine;

public class BountyRotateFlare : MonoBehaviour {
	public Transform[] flares;

	// Use this for initialization
	void Start () {
		for(int fa = 0; fa < flares.Length; ++fa) {
			flares[fa].localRotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));

			Go.to(flares[fa], 8f, new TweenConfig().localRotation(new Vector3(0, 0, 360), true).setIterations(-1));
		}
	}
}
