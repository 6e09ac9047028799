/*
 * Shared singleton dialog with a title, body text and zero, one or two buttons. Callers call
 * AnimateIn, then UpdatePanel, and may add their own OkBtn handlers. AnimateIn makes both buttons
 * close the dialog, and AnimateOut calls DeleteOnClickEvents on both buttons.
 */
using UnityEngine;

public class DialogFloatingPanel : SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>
{
	[SerializeField]
	private tk2dTextMesh Title;
    [SerializeField]
    private tk2dTextMesh DialogBoxText;
	public tk2dUIItem OkBtn;
    public tk2dUIItem CancelBtn;
	[SerializeField]
	private tk2dTextMesh OkayButtonText, CancelButtonText;

	#region implemented abstract members of PanelController

	public override void AnimateIn()
	{
		base.AnimateIn();

		// Added on each AnimateIn and cleared only in AnimateOut, so the two calls must alternate
		// to keep one close handler per button.
		OkBtn.OnClick += HandleBtnButtonPressedEvent;
        CancelBtn.OnClick += HandleBtnButtonPressedEvent;
	}

	public override void AnimateOut ()
	{
		base.AnimateOut ();

        OkBtn.DeleteOnClickEvents();
        CancelBtn.DeleteOnClickEvents();
	}

	#endregion
    
	#region callback events

	private void HandleBtnButtonPressedEvent()
	{
		AnimateOut();
	}

	#endregion

	#region public functions
	
	/// <summary>
	/// A null okBtnText hides both buttons; otherwise the ok label is set, and a non-null
	/// cancelBtnText adds the cancel button. The cancel label is left unchanged when none is given.
	/// </summary>
	public void UpdatePanel(string title, string dialogBoxText, string okBtnText, string cancelBtnText = null)
	{
		Title.text = title;
		Title.Commit();
		
		DialogBoxText.text = dialogBoxText;
		DialogBoxText.Commit();

		// if okBtnText is null, no button
		if(okBtnText == null)
		{
			// no button
			ShowNumButtons(0);
			return;
		}
		
		// if okBtnText is given, use ok button
		if(okBtnText != null)
		{
			OkayButtonText.text = okBtnText;
			OkayButtonText.Commit();
		}

		// if cancelBtnText is given, use cancel button
		if(cancelBtnText != null)
		{
			CancelButtonText.text = cancelBtnText;
			CancelButtonText.Commit();
			ShowNumButtons(2);
		}else {
			// else, just ok button
			ShowNumButtons(1);
		}
	}

	/// <summary>
	/// Two buttons sit at x -200 and x 200; a single ok button is centred at x 0, all at y -244.
	/// </summary>
	private void ShowNumButtons(int count)
	{
		if (count == 0) {
			OkBtn.gameObject.SetActive(false);
			CancelBtn.gameObject.SetActive(false);
			return;
		}
		
		OkBtn.gameObject.SetActive(true);

		if (count > 1)
			OkBtn.transform.localPosition = new Vector3(-200,-244,-0.2f);
		else
			OkBtn.transform.localPosition = new Vector3(0,-244,-0.2f);

		if (count > 1)
		{
			CancelBtn.gameObject.SetActive(true);
			CancelBtn.transform.localPosition = new Vector3(200,-244,-0.2f);
		}
		else 
			CancelBtn.gameObject.SetActive(false);
		
	}


#endregion
}
