/*
 * Virtualised word list: a fixed pool of ScrollListDisplayCount rows is recycled to show any
 * window of the user's word library, filtered by the search text and the toggle. Awake builds the
 * pool and hooks the toggle, search box, scroll area, letter bookmark and row buttons. Each hook
 * recounts words or recomputes a start index, then calls RefreshContent, which places and fills
 * only the rows that need it. A row click opens DictionaryMeaningPanel with that row's word.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DictionaryPanel : SolvaraMonoBehaviour
{
    public tk2dCameraAnchor CameraAnchor;

    public tk2dUIItem Bookmark;

    public tk2dUIScrollableArea ScrollableArea;

    public DictionaryScrollItem ScrollItemInstance;

    public tk2dUIToggleButton ToggleBtn;

    public tk2dUISelectText SearchInput;
    public GameObject EmptySearchFieldGO;
	public tk2dUISelectText DictionarySearchBox;

    /// <summary>
    /// Row height: row n sits at y = -n × spacing, and content length is word count × spacing, e.g.
    /// 250 words at 40 give 10000.
    /// </summary>
    public float SpacingBetwElements = 40;

    public int ScrollListDisplayCount = 10;

    UserWordsLibrary _userWordLibrary;

    Transform _contentTransform;

    DictionaryScrollItem[] _scrollListItemInstances;

    float _scrollableAreaStartY;

    /// <summary>
    /// Number of words matching the current filter; it bounds every window and scroll calculation.
    /// </summary>
    int _totalWordCount;

    /// <summary>
    /// Job running the bookmark drag loop while the bookmark is held; null once released.
    /// </summary>
    Job _bookmarkPressedJob;

    #region monobehaviours

    void Awake()
    {
        // define globals
        _userWordLibrary = UserWordsLibrary.Instance;
        _contentTransform = ScrollItemInstance.transform.parent;

        // generate instance
        _scrollListItemInstances = new DictionaryScrollItem[ScrollListDisplayCount];
        _scrollListItemInstances[0] = ScrollItemInstance;
        for(int i=1; i< ScrollListDisplayCount; i++)
        {
            // Clones start at the template's world position and are reparented under the content
            // transform so they scroll with it.
            _scrollListItemInstances[i] = Instantiate(ScrollItemInstance, ScrollItemInstance.transform.position, Quaternion.identity);
            _scrollListItemInstances[i].transform.parent = _contentTransform;
        }

        // add events
        ToggleBtn.OnToggle += (tk2dUIToggleButton a) => 
        {
            // update the content length
            if (SearchInput.Text.Length > 0) {
                // The toggle and search handlers both recount with the current filter, resize the
                // content and redraw every row, since the filtered list changed.
                _totalWordCount = _userWordLibrary.CountWordLibrary(SearchInput.Text, !ToggleBtn.IsOn);
            } else {
                _totalWordCount = _userWordLibrary.CountWordLibrary(null, !ToggleBtn.IsOn);
            }
            
            ScrollableArea.ContentLength = _totalWordCount * SpacingBetwElements;

            // update the contents
            RefreshContent(true);
        };

        SearchInput.OnTextChange += (tk2dUISelectText a) => 
        {	
            if (SearchInput.Text.Length > 0) {
                _totalWordCount = _userWordLibrary.CountWordLibrary(SearchInput.Text, !ToggleBtn.IsOn);
            } else {
                _totalWordCount = _userWordLibrary.CountWordLibrary(null, !ToggleBtn.IsOn);
            }

            if (SearchInput.Text.Length > 0)
            {
                EmptySearchFieldGO.SetActive(false);
            }
            else
            {
                EmptySearchFieldGO.SetActive(true);
            }

            // update the content length
            ScrollableArea.ContentLength = _totalWordCount * SpacingBetwElements;
            // update the contents
            RefreshContent(true);
        };

        Bookmark.OnDownUIItem += HandleBookmarkOnDownUIItem;
        Bookmark.OnReleaseUIItem += HandleBookmarkOnReleaseUIItem;

        ScrollableArea.OnScroll += HandleScrollableAreaOnScroll;

        // init params
        _scrollableAreaStartY = _contentTransform.localPosition.y;

        // set events on scroll list items
        for(int i =0; i < ScrollListDisplayCount; i++)
        {
            // crate the closure
            int index = i;
            // Each closure keeps its own slot number. The meaning panel opens while the new tag is
            // still showing, so it treats the word as new; the tag is then hidden and the list
            // redrawn.
            _scrollListItemInstances[i].Btn.OnClick += () => {
                // show read new word prompt
                PullDictionaryMeaning(index);
                
                // set is_read as false if marked					
                if(_scrollListItemInstances[index].NewTag.activeInHierarchy)
                {
                    _scrollListItemInstances[index].NewTag.SetActive(false);
                    
                    RefreshContent(true);
                }
            };
        }

        // The initial count passes the search text as is, while the handlers pass null for empty
        // text.
        _totalWordCount = _userWordLibrary.CountWordLibrary(SearchInput.Text, !ToggleBtn.IsOn);
        ScrollableArea.ContentLength = _totalWordCount * SpacingBetwElements;
    }

    #endregion
    #region callback events

    /// <summary>
    /// Returns while inactive; otherwise the start index is how many whole rows the content has
    /// moved from its start y, e.g. 130 units at spacing 40 gives 3.
    /// </summary>
    void HandleScrollableAreaOnScroll(tk2dUIScrollableArea obj)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        int startIndex = (int)((_contentTransform.localPosition.y - _scrollableAreaStartY) / SpacingBetwElements);

        RefreshContent(startIndex);
    }

    void HandleBookmarkOnDownUIItem (tk2dUIItem obj)
    {
        // Starts a per-frame loop that follows the finger while the bookmark is held.
        _bookmarkPressedJob = Job.Make(HandleBookmarkPressedLoopCoroutine(obj));
    }

    void HandleBookmarkOnReleaseUIItem (tk2dUIItem obj)
    {
        if (_bookmarkPressedJob != null)
        {
            _bookmarkPressedJob.Kill();
        }

        _bookmarkPressedJob = null;
    }

    /// <summary>
    /// Each frame maps the touch's vertical distance from the bookmark's position to a letter,
    /// splitting the collider height into 26 slices counted from char 65 ('A'). E.g. a height of
    /// 520 gives 20 per slice, so a distance of 45 gives 2 and 'C'.
    /// </summary>
    IEnumerator HandleBookmarkPressedLoopCoroutine (tk2dUIItem obj)
    {
        while (true)
        {
            Vector3 worldPos = CameraAnchor.AnchorCamera.ScreenToWorldPoint(obj.Touch.position);
            int alphaNum = 65 + (int) (Mathf.Abs(worldPos.y - Bookmark.transform.position.y) / (Bookmark.GetComponent<Collider>().bounds.size.y / 26));

            char alpha = (char) alphaNum;

            int wordStartIndex = _userWordLibrary.GetWordStartIdx(alpha) + 1; // add one to offset the header

            // The scroll value is the letter's first row as a share of the scrollable length, e.g.
            // index 50 of 200 words at spacing 40 gives 2000 / (8000 - 400 visible) ≈ 0.26.
            float scrollToY = _totalWordCount > 0 ? ScrollableArea.ContentLength * ((float) wordStartIndex / (float) _totalWordCount) : 0f;
            ScrollableArea.Value = scrollToY / (ScrollableArea.ContentLength - ScrollableArea.VisibleAreaLength);

            RefreshContent(wordStartIndex);

            yield return null;
        }
    }

    #endregion
    #region public functions

    /// <summary>
    /// Redraws every row and syncs the empty-search placeholder on each enable.
    /// </summary>
    void OnEnable()
    {
        RefreshContent(true);

        ToggleBtn.IsOn = ToggleBtn.IsOn;

        if (SearchInput.Text.Length > 0)
        {
            EmptySearchFieldGO.SetActive(false);
        }
        else
        {
            EmptySearchFieldGO.SetActive(true);
        }
    }

    #endregion
    #region private functions

    // call this function to refresh the content to be displayed
    void RefreshContent(bool bruteforce = false)
    {
        // Derives the first visible word from how far the content has scrolled.
        int startIndex = (int)((_contentTransform.localPosition.y - _scrollableAreaStartY) / SpacingBetwElements);

        RefreshContent(startIndex, bruteforce);
    }

    // explicit start index is specified 
    void RefreshContent(int listStartIdx, bool bruteforce = false)
    {
        // reset the position
        if(listStartIdx + ScrollListDisplayCount > _totalWordCount)
        {
            // Clamps the window so it ends at the last word, e.g. 25 words, 10 rows and start 20
            // give 15; a brute-force refresh also pins the scroll to the bottom.
            listStartIdx = _totalWordCount - ScrollListDisplayCount;
            if (bruteforce)
            {
                ScrollableArea.Value = 1;
            }
        }
        if(listStartIdx < 0)
        {
            // With fewer words than rows the start above goes negative, so it is raised to 0 and a
            // brute-force refresh pins the scroll to the top.
            listStartIdx = 0;
            if (bruteforce)
            {
                ScrollableArea.Value = 0;
            }
        }

        // if bruteforce, we will update all of the content
        for(int i = 0; i < _scrollListItemInstances.Length; i++)
        {
            int index = listStartIdx + i;
            // A word index maps to a fixed slot by modulo, so scrolling by one row moves only the
            // slot that wraps, e.g. start 3 with 10 rows uses slots 3 to 9, then 0 to 2.
            int loopedIndex = index % ScrollListDisplayCount;

            if (index < 0)
            {
                _scrollListItemInstances[Mathf.Abs(loopedIndex)].gameObject.SetActive(false);
                continue;
            }
            else if (index >= _totalWordCount)
            {
                _scrollListItemInstances[Mathf.Abs(loopedIndex)].gameObject.SetActive(false);
                continue;
            }
            else
            {
                float newPositionY = index * -SpacingBetwElements;
                
                // check if bruteforce update is needed
                if (!bruteforce)
                {
                    // checks if update is necessary
                    if(_scrollListItemInstances[loopedIndex].transform.localPosition.y == newPositionY &&
                        _scrollListItemInstances[loopedIndex].gameObject.activeInHierarchy)
                    {
                        // Non-brute refreshes skip slots already placed for this index and shown;
                        // brute refreshes rewrite all of them, which the filter and tag changes
                        // rely on.
                        continue;
                    }
                }

                // update the position
                Vector3 posRef = ScrollItemInstance.transform.localPosition;
                // Only y changes; x and z come from the template row.
                posRef.y = newPositionY;
                _scrollListItemInstances[loopedIndex].transform.localPosition = posRef;

                // if no value, either go to the end of the word library or simply dont display anything
                string word = null;
                UserWord uWord = null;
                // Words are fetched by filtered index with the search text, or null when it is
                // empty, and the toggle's inverted state.
                if (SearchInput.Text != null && SearchInput.Text.Length > 0) {
                    uWord = _userWordLibrary.GetWord(index, SearchInput.Text, !ToggleBtn.IsOn);
                } else {
                    uWord = _userWordLibrary.GetWord(index, null, !ToggleBtn.IsOn);
                }
                if (uWord != null)
                {
                    word = uWord.Word;
                }

                // No word for the index hides the slot.
                if (word == null)
                {     
                    _scrollListItemInstances[loopedIndex].gameObject.SetActive(false);
                    continue;
                }
                else
                {
                    _scrollListItemInstances[loopedIndex].gameObject.SetActive(true);

                    _scrollListItemInstances[loopedIndex].Word.text = word;
                    _scrollListItemInstances[loopedIndex].Word.Commit();

                    _scrollListItemInstances[loopedIndex].NewTag.SetActive(uWord.NewWord);
                }
            }
        }
    }

    /// <summary>
    /// Opens the meaning panel with the slot's shown word, taking its new state from the tag.
    /// </summary>
    void PullDictionaryMeaning(int index)
    {
        DictionaryMeaningPanel.Instance.FillInContent(_scrollListItemInstances[index].Word.text, _scrollListItemInstances[index].NewTag.activeInHierarchy);
        DictionaryMeaningPanel.Instance.AnimateIn();
    }

    #endregion
}
