/*
 * Shows a fixed-size pool of LabScrollItem rows inside a tk2d scrollable area, listing either
 * power-up upgrades or premium items depending on the current tab. OnEnable builds the pool once
 * by cloning the template row, and hooks the scroll and tab events. Scroll events, tab changes and
 * Refresh all turn the content offset into the index of the top visible row and pass it to
 * RefreshContent. RefreshContent maps each visible row index onto a pool slot by modulo, positions
 * that row and pushes the matching data into it, so only ScrollListDisplayCount row objects ever
 * exist.
 */
using UnityEngine;

public class LabPanel : SolvaraMonoSingleton<LabPanel>
{
    public tk2dUIItem UpgradeTabBtn;
    public tk2dUIItem GoodStuffTabBtn;
    public tk2dUIScrollableArea ScrollableArea;
    public LabScrollItem ScrollItemInstance;
    /// <summary>
    /// Size of the row pool; every visible row index is mapped onto one of these slots.
    /// </summary>
    public int ScrollListDisplayCount = 5;
    public float SpacingBetwElements = 300f;
    private Transform _contentTransform;
    /// <summary>
    /// Content offset captured on the first enable; the scroll position is always measured relative
    /// to it.
    /// </summary>
    private float _scrollableAreaStartY;
    private LabScrollItem[] _scrollListItemInstances;
    private Tabs _curTab;

    public enum Tabs
    {
        Upgrades,
        GoodStuff
    }

    private bool _isInitialised;

    public void Refresh()
    {
        // Truncating division gives the top row: a content offset of 650 above the start, with 300
        // spacing, yields row 2.
        int scrollListItemIdxStartFromTop =
            (int)((_contentTransform.localPosition.y - _scrollableAreaStartY) / SpacingBetwElements);
        // Forced refresh, so rows whose position has not changed still receive fresh data, for
        // example after a purchase.
        RefreshContent(scrollListItemIdxStartFromTop, true);
    }

    void OnEnable()
    {
        if (!_isInitialised)
        {
            _isInitialised = true;
            ScrollableArea.OnScroll += HandleScrollableAreaOnScroll;
            UpgradeTabBtn.OnClick += () => { SetTab(Tabs.Upgrades); };
            GoodStuffTabBtn.OnClick += () => { SetTab(Tabs.GoodStuff); };
            // The template row's parent is the scrolled content, so every clone shares that parent
            // and moves with the scroll.
            _contentTransform = ScrollItemInstance.transform.parent;
            _scrollableAreaStartY = _contentTransform.localPosition.y;
            _scrollListItemInstances = new LabScrollItem[ScrollListDisplayCount];
            _scrollListItemInstances[0] = ScrollItemInstance;
            _scrollListItemInstances[0].AttachLabPanelReference(this);
            for (int i = 1; i < _scrollListItemInstances.Length; i++)
            {
                _scrollListItemInstances[i] = Instantiate(ScrollItemInstance);
                _scrollListItemInstances[i].transform.parent = _contentTransform;
                _scrollListItemInstances[i].AttachLabPanelReference(this);
            }
        }

        if (UserDataManager.Instance.Data.TotalNumOfGamesPlayed > 3)
        {
            _curTab = UserDataManager.Instance.Data.TotalNumOfGamesPlayed < 3
                ? Tabs.Upgrades
                : Tabs.GoodStuff;
        }
        SetTab(_curTab);
    }

    private void HandleScrollableAreaOnScroll(tk2dUIScrollableArea obj)
    {
        // Scroll events are ignored while the panel is hidden.
        if (!gameObject.activeInHierarchy) return;
        int scrollListItemIdxStartFromTop =
            (int)((_contentTransform.localPosition.y - _scrollableAreaStartY) / SpacingBetwElements);
        RefreshContent(scrollListItemIdxStartFromTop);
    }

    public void SetTab(Tabs tab, int index = -1)
    {
        _curTab = tab;
        // The content length must follow the new tab's row count before refreshing, because
        // RefreshContent clamps against the same count.
        ScrollableArea.ContentLength = GetNumRowsTotal() * SpacingBetwElements;
        if (tab == Tabs.GoodStuff)
        {
            GoodStuffTabBtn.GetComponentInChildren<tk2dBaseSprite>().color = Color.white;
            UpgradeTabBtn.GetComponentInChildren<tk2dBaseSprite>().color = new Color(1f, 1f, 1f, 0.7f);
        }
        else
        {
            UpgradeTabBtn.GetComponentInChildren<tk2dBaseSprite>().color = Color.white;
            GoodStuffTabBtn.GetComponentInChildren<tk2dBaseSprite>().color = new Color(1f, 1f, 1f, 0.7f);
        }

        // A negative index keeps the current scroll offset; otherwise the content is moved so that
        // the given row sits at the top.
        if (index < 0)
        {
            int scrollListItemIdxStartFromTop =
                (int)((_contentTransform.localPosition.y - _scrollableAreaStartY) / SpacingBetwElements);
            RefreshContent(scrollListItemIdxStartFromTop, true);
        }
        else
        {
            Vector3 scrollableAreaWantedPos = _contentTransform.localPosition;
            scrollableAreaWantedPos.y = _scrollableAreaStartY + (index * SpacingBetwElements);
            _contentTransform.localPosition = scrollableAreaWantedPos;
            RefreshContent(index, true);
        }
    }

    private void RefreshContent(int listStartIdx, bool bruteforce = false)
    {
        // Clamps so the pool never runs past the last row; with fewer rows than slots the start
        // becomes negative, and those leading indices are hidden below.
        if (listStartIdx + ScrollListDisplayCount > GetNumRowsTotal())
        {
            listStartIdx = GetNumRowsTotal() - ScrollListDisplayCount;
        }

        for (var i = 0; i < _scrollListItemInstances.Length; i++)
        {
            int scrollListIdx = listStartIdx + i;
            // Each row index owns a fixed slot: with 5 slots, rows 2 and 7 both use slot 2, so
            // scrolling reuses the slot that just left the view.
            var modIdx = scrollListIdx % ScrollListDisplayCount;
            if (scrollListIdx < 0 || scrollListIdx >= GetNumRowsTotal())
            {
                // The C# remainder keeps the sign, so index -2 gives -2 and Abs turns it into slot
                // 2.
                _scrollListItemInstances[Mathf.Abs(modIdx)].gameObject.SetActive(false);
            }
            else
            {
                var scrollItem = _scrollListItemInstances[modIdx];
                float wantedYPos = scrollListIdx * -SpacingBetwElements;
                if (!bruteforce)
                {
                    // Without bruteforce, a slot that is already active at the right position is
                    // assumed to show the right data and is skipped.
                    if (scrollItem.transform.localPosition.y == wantedYPos && scrollItem.gameObject.activeInHierarchy)
                    {
                        continue;
                    }
                }

                // x and z come from the template row, so all clones line up in one column.
                Vector3 localPos = ScrollItemInstance.transform.localPosition;
                localPos.y = wantedYPos;
                scrollItem.transform.localPosition = localPos;
                scrollItem.gameObject.SetActive(true);

                if (_curTab == Tabs.Upgrades)
                {
                    // Row order follows the numeric values of PowerUpsEnum, from 0 up to Total.
                    PowerUpsEnum powerUpsEnum = (PowerUpsEnum) scrollListIdx;
                    scrollItem.UpdateData(powerUpsEnum);
                }
                else
                {
                    scrollItem.UpdateData(IAPData.GetPremiumItem(scrollListIdx));
                }
            }
        }
    }

    private int GetNumRowsTotal()
    {
        if (_curTab == Tabs.Upgrades)
            return (int)PowerUpsEnum.Total;
        return IAPData.MAX_INDEX;
    }
}
