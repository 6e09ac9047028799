/*
 * Provides shared tweening helpers for the demo controllers, each run as a coroutine started on
 * this component. Panels are registered once into a dictionary keyed by Transform that stores
 * their rest pose; Bounce and ZoomOffScreen look that pose up, registering on first use, and drive
 * the five-argument EaseOutTransform to animate in from, or out to, an offset, shrunk and tilted
 * pose. The other coroutines ease layout bounds, an X angle or a world position with SmoothStep,
 * or jitter a transform with decaying random noise, and each one snaps to its exact target once
 * its loop ends.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class tk2dUIBaseDemoController : MonoBehaviour
{
    /// <summary>
    /// Rest pose recorded for a panel: local position, local scale and the local Z angle only.
    /// </summary>
    class DefaultRestPosition
    {
        public Vector3 position;
        public Vector3 scale;
        public float rotation;
    }

    /// <summary>
    /// Entries are added with Add, so each Transform may be registered only once; a second
    /// registration of the same Transform throws.
    /// </summary>
    private Dictionary<Transform, DefaultRestPosition> dictionary = new Dictionary<Transform, DefaultRestPosition>();

    /// <summary>
    /// Snaps the world position to the pixel grid, records the local pose, then leaves the object
    /// inactive, so a registered panel stays hidden until Bounce shows it.
    /// </summary>
    protected void RegisterInitialTransform(Transform t) {
		ClampTransformToPixelPerfect(t);
		SetActive_Local(t);
        DefaultRestPosition defaultRestPosition = new DefaultRestPosition();
        defaultRestPosition.position = t.localPosition;
        defaultRestPosition.scale = t.localScale;
        defaultRestPosition.rotation = t.localEulerAngles.z; // We only want to rotate around Z
        dictionary.Add(t, defaultRestPosition);

        SetInactive_Local(t);
    }

    protected void Bounce(Transform t) {
        if (!dictionary.ContainsKey(t)) { RegisterInitialTransform(t); }
        
        DefaultRestPosition defaultRestPosition = dictionary[t];
        SetActive_Local(t);

        // zoom it out
        t.localPosition = new Vector3(-5, 0, 0);
        t.localScale = Vector3.zero;
        t.localEulerAngles = new Vector3(0, 0, 10);

        // Eases from local x -5, zero scale and a 10 degree Z tilt back to the recorded rest pose
        // over 0.3 seconds.
        StartCoroutine(EaseOutTransform(t, 0.3f, defaultRestPosition.position, defaultRestPosition.scale, defaultRestPosition.rotation));
    }

    protected void ZoomOffScreen(Transform t) {
        if (!dictionary.ContainsKey(t)) { RegisterInitialTransform(t); }

        StartCoroutine(ZoomOffScreenCoroutine(t));
    }

    private IEnumerator ZoomOffScreenCoroutine(Transform t)
	{
		// Waiting on the inner coroutine means the object is deactivated only after it has shrunk
		// to zero scale at local x 5.
		yield return StartCoroutine(EaseOutTransform(t, 0.3f, new Vector3(5, 0, 0), Vector3.zero, -10));
        SetInactive_Local(t);
    }

    /// <summary>
    /// Moves both corners from the layout's current bounds with SmoothStep, so the change starts
    /// and ends slowly, timed by tk2dUITime.deltaTime; a time of zero or less skips the loop and
    /// sets the target bounds at once.
    /// </summary>
    protected IEnumerator ScaleLayout(tk2dUILayout layout, Vector3 targetMinBound, Vector3 targetMaxBound, float time) {
        Vector3 oldMin = layout.GetMinBounds();
        Vector3 oldMax = layout.GetMaxBounds();

        float t = 0.0f;
        float u;
        Vector3 min, max;
        while (t < time) {
			u = Mathf.SmoothStep(0.0f, 1.0f, Mathf.Clamp01(t / time));
			min = Vector3.Lerp(oldMin, targetMinBound, u);
			max = Vector3.Lerp(oldMax, targetMaxBound, u);
            layout.SetBounds(min, max);
            yield return null;
            // Advanced after the yield, so the first frame shows u = 0, and the SetBounds after
            // the loop covers any overshoot on the last frame.
            t += tk2dUITime.deltaTime;
        }
        layout.SetBounds(targetMinBound, targetMaxBound);
    }

    protected IEnumerator EaseOutTransform(Transform t, float xAngle, float time) {
        float startAngle = t.localEulerAngles.x;

        // localEulerAngles reports angles from 0 to 360, so a stored -66 reads back as 294;
        // subtracting 360 restores -66, so easing back to 0 passes through -33 rather than through
        // 147.
        if (startAngle > 0.0f) { startAngle -= 360.0f; }

        float timer = 0.0f;
        float ease, xAng;
        while (timer < time) {
            ease = Mathf.SmoothStep(0.0f, 1.0f, Mathf.Clamp01(timer / time));
            xAng = Mathf.Lerp(startAngle, xAngle, ease);
            // Y and Z are written as 0, so any other rotation on the transform is replaced.
            t.localEulerAngles = new Vector3(xAng, 0, 0);
            yield return null;
            timer += Time.deltaTime;
        }
        t.localEulerAngles = new Vector3(xAngle, 0, 0);
    }

    protected IEnumerator EaseOutTransform(Transform t, Vector3 targetPosition, float time) {
        Vector3 startPos = t.position;

        float timer = 0.0f;
        float ease;
        while (timer < time) {
            ease = Mathf.SmoothStep(0.0f, 1.0f, Mathf.Clamp01(timer / time));
            t.position = Vector3.Lerp(startPos, targetPosition, ease);
            yield return null;
            timer += Time.deltaTime;
        }
        t.position = targetPosition;
    }

    /// <summary>
    /// Each frame restores the start pose, then adds an offset whose direction is a unit-sphere
    /// sample scaled by translateConstraint and whose length falls linearly from 0.01 to 0, plus a
    /// random rotation falling from 2 degrees to 0; at halfway these are 0.005 units and 1 degree.
    /// </summary>
    protected IEnumerator ShakeTransform(Transform t, Vector3 translateConstraint, Vector3 rotationConstraint, float time) {
        Vector3 pos = t.position;
        Quaternion rot = t.rotation;
        float timer = 0.0f;
        float ease, easeInv;
        while (timer < time) {
            ease = Mathf.Clamp01(timer / time);
            easeInv = 1.0f - ease;
            t.position = pos + Vector3.Scale(UnityEngine.Random.onUnitSphere, translateConstraint).normalized * easeInv * 0.01f;
            // Resetting to the saved rotation first keeps the random Rotate calls from piling up
            // across frames.
            t.rotation = rot;
            t.Rotate(Vector3.Scale(UnityEngine.Random.onUnitSphere, rotationConstraint), 2.0f * easeInv);
            yield return null;
            timer += Time.deltaTime;
        }
        t.position = pos;
        t.rotation = rot;
    }

    /// <summary>
    /// Uses a sine ease-out, sin(fraction * pi / 2), which moves fast and then slows; at half the
    /// time it is about 0.71 of the way. Only the Z angle is interpolated, while X and Y keep their
    /// starting values.
    /// </summary>
    protected IEnumerator EaseOutTransform(Transform transform, float time, Vector3 toPos, Vector3 toScale, float toRotation) {
        Vector3 fromPos = transform.localPosition;
        Vector3 fromScale = transform.localScale;
        Vector3 fromRotation = transform.localEulerAngles;
        float fromRot = fromRotation.z;

        float timer = 0.0f;
        float ease;
        while (timer < time) {
            ease = Mathf.Clamp01(timer / time);
            ease = Mathf.Sin(ease * Mathf.PI * 0.5f);
            transform.localPosition = Vector3.Lerp(fromPos, toPos, ease);
            transform.localScale = Vector3.Lerp(fromScale, toScale, ease);
            fromRotation.z = Mathf.Lerp(fromRot, toRotation, ease);
            transform.localEulerAngles = fromRotation;
            yield return null;
            timer += tk2dUITime.deltaTime;
        }
        fromRotation.z = toRotation;
        transform.localPosition = toPos;
        transform.localScale = toScale;
        transform.localEulerAngles = fromRotation;
    }

    protected void SetActive_Local(Transform transform, bool isActive) {
        transform.gameObject.SetActive(isActive);
    }

    protected void SetActive_Local(Transform transform) {
        transform.gameObject.SetActive(true);
    }

    protected void SetInactive_Local(Transform transform) {
        transform.gameObject.SetActive(false);
    }

    /// <summary>
    /// Works on world position: x goes to multiples of 2, y to whole units, and z is kept.
    /// </summary>
    protected void ClampTransformToPixelPerfect(Transform transform) {
        Vector3 pos = transform.position;
        // C# % keeps the dividend's sign, so the remainder is taken off toward zero. x = 5.3 becomes
        // 4 and y = -2.4 becomes -2.
        pos.y = pos.y - pos.y % 1.0f;
        pos.x = pos.x - pos.x % 2.0f;
        transform.position = pos;
    }
}
