/*
 * Shows a long scrolling list with only ScrollListDisplayCount item objects: the template plus
 * clones. As the content scrolls, each object is moved to the row it now stands for, and
 * OnUpdateScrollItem is raised so the listener can fill it. Initialise must run first, because it
 * builds the objects and subscribes to scrolling. SetContentLength sets the scroll extent.
 * RefreshContent repositions the objects after a scroll, and RefreshRows forces an update for a
 * range of rows. The first visible row is found by dividing the content's offset by
 * SpacingBetwElements.
 */
using UnityEngine;

public class tk2dUIQuickScrollableArea : SolvaraMonoBehaviour
{
	/// <summary>
	/// Receives the row index and the reused item object that now shows that row.
	/// </summary>
	public delegate void OnUpdateScrollItemHandler(int rowIdx, SolvaraMonoBehaviour scrollItemBase);

	public tk2dUIScrollableArea ScrollableArea;

	public SolvaraMonoBehaviour ScrollItemTemplate;

	public float SpacingBetwElements;

	/// <summary>
	/// Number of item objects. It must be at least 1, because Initialise stores the template at
	/// index 0.
	/// </summary>
	public int ScrollListDisplayCount;

	private bool _isInitialised;

	private Transform _contentTransform;

	private SolvaraMonoBehaviour[] _scrollListItemInstances;

	private float _scrollItemInstanceOffset;

	public SolvaraMonoBehaviour[] ScrollListItemInstances
	{
		get
		{
			return _scrollListItemInstances;
		}
	}

	public bool IsInitialised
	{
		get
		{
			return _isInitialised;
		}
	}

	/// <summary>
	/// Rotates which object serves which row. For example, with offset 1 and five objects, row 0
	/// uses object 1.
	/// </summary>
	public int ScrollItemsOffset { get; set; }

	/// <summary>
	/// On the X axis the content moves negative as it scrolls, hence the negation. For example, y =
	/// 250 with spacing 100 truncates to row 2.
	/// </summary>
	public int CurDisplayedFirstElemIndex
	{
		get
		{
			if (ScrollableArea.scrollAxes == tk2dUIScrollableArea.Axes.XAxis)
			{
				return (int)(-_contentTransform.localPosition.x / SpacingBetwElements);
			}
			return (int)(_contentTransform.localPosition.y / SpacingBetwElements);
		}
	}

	public event OnUpdateScrollItemHandler OnUpdateScrollItem;

	public void Initialise()
	{
		// The guard keeps repeated calls from cloning again or subscribing twice.
		if (!_isInitialised)
		{
			_isInitialised = true;
			_contentTransform = ScrollItemTemplate.transform.parent;
			if (ScrollableArea.scrollAxes == tk2dUIScrollableArea.Axes.YAxis)
			{
				// Rows are placed relative to the template's starting position along the scroll
				// axis.
				_scrollItemInstanceOffset = ScrollItemTemplate.transform.localPosition.y;
			}
			else
			{
				_scrollItemInstanceOffset = ScrollItemTemplate.transform.localPosition.x;
			}
			_scrollListItemInstances = new SolvaraMonoBehaviour[ScrollListDisplayCount];
			_scrollListItemInstances[0] = ScrollItemTemplate;
			for (int i = 1; i < ScrollListDisplayCount; i++)
			{
				Vector3 position = ScrollItemTemplate.transform.position;
				if (ScrollableArea.scrollAxes == tk2dUIScrollableArea.Axes.XAxis)
				{
					// Clones go right on the X axis and down (negative y) on the Y axis, one
					// spacing per index.
					position = ScrollItemTemplate.transform.position + new Vector3(SpacingBetwElements * i, 0f, 0f);
				}
				else
				{
					position = ScrollItemTemplate.transform.position + new Vector3(0f, -SpacingBetwElements * i, 0f);
				}
				_scrollListItemInstances[i] = Object.Instantiate(ScrollItemTemplate, position, Quaternion.identity);
				// Clones are placed in world space and then parented under the scrolled content.
				_scrollListItemInstances[i].transform.parent = _contentTransform;
			}
			ScrollableArea.OnScroll += HandleScrolling;
		}
	}

	public void SetContentLength(int numRows)
	{
		// For example, 20 rows at spacing 100 give a content length of 2000.
		ScrollableArea.ContentLength = numRows * SpacingBetwElements;
	}

	private void HandleScrolling(tk2dUIScrollableArea obj)
	{
		if (base.gameObject.activeInHierarchy)
		{
			RefreshContent();
		}
	}

	/// <summary>
	/// Walks the visible window of rows and maps each row to an object by (row + offset) mod count.
	/// For example, five objects, offset 0 and first row 7 send rows 7 to 11 to objects 2, 3, 4, 0,
	/// 1. An object is moved and the event raised only when it is not already at its row's
	/// position, unless bruteforce is set. Small scrolls within one row therefore cost nothing.
	/// </summary>
	public void RefreshContent(bool bruteforce = false)
	{
		int firstIndex = 0;
		if (ScrollableArea.scrollAxes == tk2dUIScrollableArea.Axes.XAxis)
		{
			firstIndex = (int)(-_contentTransform.localPosition.x / SpacingBetwElements);
		}
		else
		{
			firstIndex = (int)(_contentTransform.localPosition.y / SpacingBetwElements);
		}
		for (int i = 0; i < _scrollListItemInstances.Length; i++)
		{
			int rowIdx = firstIndex + i;
			int instanceIdx = (rowIdx + ScrollItemsOffset) % ScrollListDisplayCount;
			// Negative rows appear when the list is dragged past its start. They are skipped,
			// which also keeps the modulo from producing a negative index.
			if (rowIdx >= 0)
			{
				float step = ((ScrollableArea.scrollAxes != tk2dUIScrollableArea.Axes.XAxis) ? -SpacingBetwElements : SpacingBetwElements);
				// For example, on the Y axis with spacing 100 and a template offset of -50, row 7
				// lands at -750.
				float targetPos = rowIdx * step + _scrollItemInstanceOffset;
				if (bruteforce || (ScrollableArea.scrollAxes == tk2dUIScrollableArea.Axes.XAxis && !Mathf.Approximately(_scrollListItemInstances[instanceIdx].transform.localPosition.x, targetPos)) || (ScrollableArea.scrollAxes == tk2dUIScrollableArea.Axes.YAxis && !Mathf.Approximately(_scrollListItemInstances[instanceIdx].transform.localPosition.y, targetPos)))
				{
					// Starting from the template's position keeps the other two axes the same as
					// the template's.
					Vector3 localPosition = ScrollItemTemplate.transform.localPosition;
					if (ScrollableArea.scrollAxes == tk2dUIScrollableArea.Axes.XAxis)
					{
						localPosition.x = targetPos;
					}
					else
					{
						localPosition.y = targetPos;
					}
					_scrollListItemInstances[instanceIdx].transform.localPosition = localPosition;
					if (this.OnUpdateScrollItem != null)
					{
						this.OnUpdateScrollItem(rowIdx, _scrollListItemInstances[instanceIdx]);
					}
				}
			}
		}
	}

	/// <summary>
	/// Repositions and re-raises the event for visible rows between fromIdx and toIdx inclusive,
	/// whether or not they have moved. Rows outside the visible window are left alone.
	/// </summary>
	public void RefreshRows(int fromIdx, int toIdx)
	{
		int firstIndex = 0;
		if (ScrollableArea.scrollAxes == tk2dUIScrollableArea.Axes.XAxis)
		{
			firstIndex = (int)(-_contentTransform.localPosition.x / SpacingBetwElements);
		}
		else
		{
			firstIndex = (int)(_contentTransform.localPosition.y / SpacingBetwElements);
		}
		for (int i = 0; i < _scrollListItemInstances.Length; i++)
		{
			int rowIdx = firstIndex + i;
			// The same mapping as RefreshContent, ScrollItemsOffset included.
			int instanceIdx = (rowIdx + ScrollItemsOffset) % ScrollListDisplayCount;
			if (rowIdx >= 0)
			{
				float step = ((ScrollableArea.scrollAxes != tk2dUIScrollableArea.Axes.XAxis) ? -SpacingBetwElements : SpacingBetwElements);
				float targetPos = rowIdx * step + _scrollItemInstanceOffset;
				if (rowIdx >= fromIdx && rowIdx <= toIdx)
				{
					Vector3 localPosition = ScrollItemTemplate.transform.localPosition;
					if (ScrollableArea.scrollAxes == tk2dUIScrollableArea.Axes.XAxis)
					{
						localPosition.x = targetPos;
					}
					else
					{
						localPosition.y = targetPos;
					}
					_scrollListItemInstances[instanceIdx].transform.localPosition = localPosition;
					if (this.OnUpdateScrollItem != null)
					{
						this.OnUpdateScrollItem(rowIdx, _scrollListItemInstances[instanceIdx]);
					}
				}
			}
		}
	}
}
