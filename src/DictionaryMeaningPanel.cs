/*
 * Floating panel that shows one word and its meaning in a scroll area. FillInContent formats the
 * meaning from WordLibrary text and sizes the scroll content to it. For a new word it also marks
 * the word read in UserWordsLibrary and starts a coroutine that flies an experience orb to the
 * header's level text and adds 5 experience. AnimateIn wires the background and close button to
 * AnimateOut once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DictionaryMeaningPanel : SolvaraMonoSingletonFloatingPanel<DictionaryMeaningPanel>
{
    public tk2dTextMesh Word;

    public tk2dTextMesh WordMeaning;

    public tk2dUIScrollableArea ScrollableArea;

    public GameObject NewWordTag;

    public Transform ExpOrbAttachmentPoint;

    public GameObject ExpOrbPrefab;
	
	public tk2dUIItem BackgroundExit;

    public tk2dUIItem CloseBtn;

    bool _isInitialised;

    #region implemented abstract members of PanelController

    public override void AnimateIn()
    {
        base.AnimateIn();
        
		if (!_isInitialised)
		{	
			_isInitialised = true;

            BackgroundExit.OnClick += AnimateOut;
            CloseBtn.OnClick += AnimateOut;
		}
    }
 
    #endregion
    #region public functions

    public void FillInContent(string word, bool newWord = false)
    {
        string meaning;

        // ReadText turns the library's raw text for the word into display text, returned through
        // meaning.
        WordLibraryMarkupFormatter.ReadText(
            word, 
            WordLibrary.Instance.GetTextString(word), 
            out meaning
        );
        this.Word.text = word.ToLower();
        this.Word.Commit();

        WordMeaning.text = meaning;
        WordMeaning.Commit();

        // Content length is the rendered height of the meaning text, and the scroll resets to the
        // top.
        ScrollableArea.ContentLength = WordMeaning.GetComponent<Renderer>().bounds.size.y;
        ScrollableArea.Value = 0;

        if (newWord)
        {
            NewWordTag.gameObject.SetActive(true);
            // mark word as read
            UserWordsLibrary.Instance.MarkWordRead(word);

            StartCoroutine(AnimateNewWordBonusesCoroutine());
        }
        else
        {
            NewWordTag.gameObject.SetActive(false);
        }
    }

    #endregion
    #region private functions
    
    /// <summary>
    /// The orb waits at the attachment point for the panel's animation duration less 0.1 seconds,
    /// then is detached to world space and sent along a curved path.
    /// </summary>
    IEnumerator AnimateNewWordBonusesCoroutine()
    {
        GameObject expOrbInstance = GameObject.Instantiate(ExpOrbPrefab);
        Transform expOrbInstTransform = expOrbInstance.transform;

        expOrbInstTransform.parent = ExpOrbAttachmentPoint;
        expOrbInstTransform.localPosition = Vector3.zero;
        ParticleSystem ps = expOrbInstance.GetComponentInChildren<ParticleSystem>();
        ps.Play();

        yield return new WaitForSeconds(_animationDuration - 0.1f);

        expOrbInstTransform.parent = null;



        Vector3 destination = HeaderPanel.Instance.PlayerLevelTextMesh.transform.position;
        Vector3 initPt = expOrbInstTransform.position;
        destination.z = initPt.z;
        Vector3 midPtLocal = (destination - initPt) / 2;
        // The middle control point is the halfway point pushed sideways by half its offset rotated
        // -90 degrees about z. For example, from (0,0) to (4,0) the half offset is (2,0), rotated
        // (0,-2), halved (0,-1), giving (2,-1).
        Vector3 midPt = midPtLocal + initPt + (Quaternion.Euler(0, 0, -90) * midPtLocal) * 0.5f;

        Go.to(
            expOrbInstTransform,
            1, // duration
            new TweenConfig()
                .positionPath(new GoSpline(new Vector3[] {
                    initPt,
                    midPt,
                    destination}, false),
                false // not local
            )
                .setEaseType(EaseType.CubicIn)
        );
        // Scale-up and fade start 0.9 seconds into the 1 second flight, as the orb nears the level
        // text.
        Go.to(
            expOrbInstTransform,
            0.7f,
            new TweenConfig()
                .scale(new Vector3(2,2,2), false)
                .setEaseType(EaseType.CubicOut)
                .setDelay(0.9f)
        );
        expOrbInstance.TweenTk2dInstancesAlphaRecursively(0.7f, 0, null, 0.9f);

        yield return new WaitForSeconds(0.9f);

        // Particles stop and 5 experience is added at the 0.9 second mark; the orb is destroyed
        // 0.9 seconds later.
        ps.Stop();

        UserDataManager.Instance.Data.Exp += 5;

        yield return new WaitForSeconds(0.9f);

        Destroy(expOrbInstance);
    }
    

    #endregion
}
