/*
 * Drives the third demo's animations: on start it hides CustomMessage, keeping its position as the
 * pop-in target, slides the instructions in from 10 units along their up axis, and three seconds
 * later slides them to 10 units below rest. Toggle buttons tilt on X, and the popup sequence
 * shakes AreYouSurePopup and, after 0.3 seconds, raises CustomMessage from y = -2.5 to its saved
 * spot; closing reverses that slide and hides it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class tk2dUIDemo3Controller : tk2dUIBaseDemoController 
{
    public Transform AreYouSurePopup;
    public Transform CustomMessage;
    public Transform instructions;

    private Vector3 customMessagePopin = Vector3.zero;

    // Use this for initialization
    IEnumerator Start()
    {
        customMessagePopin = CustomMessage.position;
        ResetPopupTweenHandlers();

        var instructionsRestPos = instructions.position;
        instructions.position = instructions.position + instructions.up * 10;
        StartCoroutine(EaseOutTransform(instructions, instructionsRestPos, 1.0f));

        yield return new WaitForSeconds(3f);

        StartCoroutine(EaseOutTransform(instructions, instructionsRestPos - instructions.up * 10, 1.0f));
    }

    public void ToggleCase(tk2dUIToggleButton button) {
        // The button is tilted to -66 degrees on X when on and back to 0 when off, over 0.5
        // seconds.
        float angle = button.IsOn ? -66 : 0;
        StartCoroutine(EaseOutTransform(button.transform, angle, 0.5f));
    }

    IEnumerator PopupArYouSure() {
        StartCoroutine(ShakeTransform(AreYouSurePopup, Vector3.one, Vector3.one, 1.0f));
        yield return new WaitForSeconds(0.3f);
        SetupTweenHandlersForPopup();
    }

    void SetupTweenHandlersForPopup() {
        CustomMessage.gameObject.SetActive(true);
        Vector3 v = customMessagePopin;
        v.y = -2.5f;
        CustomMessage.position = v;
        StartCoroutine(EaseOutTransform(CustomMessage, customMessagePopin, 0.15f));
    }

    IEnumerator ClosePopupWithCustomMessage() {
        Vector3 v = customMessagePopin;
        v.y = -2.5f;
        // Waits for the slide to finish before hiding, so the message is seen leaving.
        yield return StartCoroutine(EaseOutTransform(CustomMessage, v, 0.15f));
        ResetPopupTweenHandlers();
    }

    void ResetPopupTweenHandlers() {
        CustomMessage.gameObject.SetActive(false);
    }
}
