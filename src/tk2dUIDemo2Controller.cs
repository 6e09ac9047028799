/*
 * Cycles a tk2dUILayout through six bounds presets, animating each step with ScaleLayout. Start
 * fills slot 0 with the layout's own bounds, and LateUpdate keeps the last slot at the camera's
 * screen extents.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class tk2dUIDemo2Controller : tk2dUIBaseDemoController 
{
	public tk2dUILayout SizeLayout;
	
	private int currentIndex = 0;
	private readonly Vector3[] minBounds = {
		Vector3.zero,
		new Vector3(-0.8f, -0.7f, 0),
		new Vector3(-0.9f, -0.9f, 0),
		new Vector3(-1, -0.9f, 0),
		new Vector3(-1, -1, 0),
		Vector3.zero
	};
	private readonly Vector3[] maxBounds = {
		Vector3.one,
		new Vector3(0.8f, 0.7f, 0),
		new Vector3(0.9f, 0.9f, 0),
		new Vector3(0.6f, 0.7f, 0),
		new Vector3(1, 1, 0),
		Vector3.one
	};

	private bool active = true;
	
	void Start() {
		minBounds[0] = SizeLayout.GetMinBounds();
		maxBounds[0] = SizeLayout.GetMaxBounds();
    }
	
	private IEnumerator CycleSize() {
		// The active flag drops requests while a resize is running.
		if (!active) { yield break; }
		
		active = false;
		
		// With six entries, index 5 wraps back to 0.
		currentIndex = (currentIndex + 1) % minBounds.Length;
        Vector3 min = minBounds[currentIndex];
        Vector3 max = maxBounds[currentIndex];
        yield return StartCoroutine(ScaleLayout(SizeLayout, min, max, 0.15f));
		
		active = true;
	}
	
    void LateUpdate() {
        int index = minBounds.Length - 1;
        // Set is called on the array element itself, so the stored vector changes; calling it on a
        // copied local would not.
        minBounds[index].Set(tk2dCamera.Instance.ScreenExtents.xMin, tk2dCamera.Instance.ScreenExtents.yMin, 0);
        maxBounds[index].Set(tk2dCamera.Instance.ScreenExtents.xMax, tk2dCamera.Instance.ScreenExtents.yMax, 0);
    }
}
