/*
 * Shows the user's bounty list as a scrolling column of rows, with an optional sign-in row at the
 * top. OnEnable builds one row per entry in UserDataManager.Instance.Data.Bounties, wires the
 * buttons and calls UpdatePositions; all of this happens on the first enable only. UpdatePositions
 * lays the rows out and fills them from the bounty data. Row buttons go to
 * HandleBountyButtonClickedEvent, which claims or skips through BountyService and then redraws
 * with UpdatePositions. Sign-in goes through NPBinding.GameServices, and messages go through
 * DialogFloatingPanel.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;

public class BountyPanel : MonoBehaviour
{
	public tk2dUIItem ClosePanelBtn;

	/// <summary>
	/// Distance in local units between consecutive rows; UpdatePositions subtracts it once per row,
	/// and the total becomes the scroll content length.
	/// </summary>
	public float _verticalSpaceBtwnEachScrollItem = 200;

	public tk2dSprite GooglePlayLogo;

	public BountyPlatformLoginScrollItem BountyPlatformLoginScrollItem;

	public BountyScrollItem _bountyItemScrollListItemInstance;

	public tk2dUIScrollableArea ScrollableArea;

	/// <summary>
	/// Row pool sized to the bounty array at first enable; slot i always shows Bounties[i], so the
	/// two lengths must stay equal.
	/// </summary>
	BountyScrollItem[] _scrollListItemInstances;

	bool _isInitialised;

	void OnEnable()
	{
		// Setup runs once per component; later enables return here, so rows are not rebuilt or
		// redrawn on reopening.
		if (_isInitialised)
			return;

		_isInitialised = true;

		BountyPlatformLoginScrollItem.UpdateUI();

		BountyService.Instance.UpdateBountyList();
	
		// generate instance
		_scrollListItemInstances = new BountyScrollItem[UserDataManager.Instance.Data.Bounties.Length];
		// The scene's template row becomes slot 0 and is cloned for the rest; clones are parented
		// beside the login row so they scroll with the same content.
		_scrollListItemInstances[0] = _bountyItemScrollListItemInstance;
		for(int i=1; i< _scrollListItemInstances.Length; i++)
		{
			BountyScrollItem newItem = Instantiate(_bountyItemScrollListItemInstance);
			_scrollListItemInstances[i] = newItem;
			_scrollListItemInstances[i].transform.parent = BountyPlatformLoginScrollItem.transform.parent;
		}
	
		for(int i =0; i < _scrollListItemInstances.Length; i++)
		{
			// Copy of the loop variable, so each closure keeps its own row number rather than the
			// final value of i.
			int index = i;
			_scrollListItemInstances[i].Button.OnClick += () => HandleBountyButtonClickedEvent(index);
		}
		

		BountyPlatformLoginScrollItem.ClaimBtn.OnClick += GoogleClaimBtn;
		ClosePanelBtn.OnClick += Leaderboard;
	
		GooglePlayLogo.SetSprite("googlePlayLogo");
		
		UpdatePositions();
	}

	void UpdatePositions()
	{
		float startY = _bountyItemScrollListItemInstance.transform.localPosition.y;
	
		bool addBountyLoginItem = false;

		// With no signed-in user, the login row stays and rows start at the template's y; when
		// signed in, the login row is hidden and the first bounty takes its place.
		if(NPBinding.GameServices.LocalUser.IsAuthenticated == false)
			addBountyLoginItem = true;

		// if we dont add BountyLoginItem, disable it
		if(!addBountyLoginItem)
		{
			startY = BountyPlatformLoginScrollItem.transform.localPosition.y;
			BountyPlatformLoginScrollItem.gameObject.SetActive(false);
		}

		for(int i =0; i < _scrollListItemInstances.Length; i++)
		{
			
			// position
			Vector3 posRef = _scrollListItemInstances[i].transform.localPosition;
			posRef.x = _bountyItemScrollListItemInstance.transform.localPosition.x;
			posRef.y = startY;
			posRef.z = _bountyItemScrollListItemInstance.transform.localPosition.z;
			_scrollListItemInstances[i].transform.localPosition = posRef;
			// Example: start y 0, three rows, spacing 200: rows sit at 0, -200 and -400, and
			// startY ends at -600.
			startY -= _verticalSpaceBtwnEachScrollItem;

			Bounty currBounty = UserDataManager.Instance.Data.Bounties[i];

			// A null entry keeps its position, so a gap is left, but its row is hidden.
			if(currBounty == null)
			{
				_scrollListItemInstances[i].gameObject.SetActive(false);
				continue;
			}

			_scrollListItemInstances[i].gameObject.SetActive(true);
			_scrollListItemInstances[i].TitleTextmesh.text = currBounty.Title;

			_scrollListItemInstances[i].IconSprite.SetSprite(currBounty.IconSpriteName);
			_scrollListItemInstances[i].IconSprite.scale = currBounty.IconSpriteSize;

			_scrollListItemInstances[i].RewardSprite.SetSprite(currBounty.RewardSpriteName);
			_scrollListItemInstances[i].RewardTextmesh.text = currBounty.Reward.ToString();

			// The button label follows the bounty state: a claimed bounty shows grey Claimed, a
			// complete but unclaimed one shows green Claim, and any other offers Skip.
			if(currBounty.IsComplete && currBounty.IsClaimed)
			{
				_scrollListItemInstances[i].ButtonTextmesh.text = "Claimed";
				_scrollListItemInstances[i].ButtonColourSprite.color = new Color(0.25f, 0.25f, 0.25f);
			}
			else if(currBounty.IsComplete)
			{
				_scrollListItemInstances[i].ButtonTextmesh.text = "Claim";
				_scrollListItemInstances[i].ButtonColourSprite.color = new Color(0f, 1f, 0f);
			}
			else
			{
				_scrollListItemInstances[i].ButtonTextmesh.text = "Skip";
				_scrollListItemInstances[i].ButtonColourSprite.color = new Color(0f, 1f, 1f);
			}

			// The text caps progress at the goal, e.g. progress 7 with goal 5 reads 5/5, while the
			// bar gets the raw ratio 1.4.
			_scrollListItemInstances[i].ProgressTextmesh.text = Mathf.Min(currBounty.Progress, currBounty.Goal) + "/" + currBounty.Goal;
			_scrollListItemInstances[i].ProgressBar.Value = (float)currBounty.Progress / (float)currBounty.Goal;

		}
	
		// Content length is the distance walked below zero, e.g. 600 after three rows from y 0; a
		// non-zero start y adds its own offset.
		ScrollableArea.ContentLength = -startY;
	}

	void GoogleClaimBtn()
	{
		// Does nothing when a user is already signed in.
		if(!NPBinding.GameServices.LocalUser.IsAuthenticated)
		{
			NPBinding.GameServices.LocalUser.Authenticate((_success, _error)=>{
				if (_success) {
					Debug.Log("Sign-In Successfully");
					Debug.Log("Local User Details : " + NPBinding.GameServices.LocalUser.ToString());
					UserDataManager.Instance.Data.IsSignedInGooglePlay = true;
					// The callback can arrive after the panel is destroyed; Unity's overloaded
					// null check is true then, so the layout is left alone.
					if(this != null)
					{
						UpdatePositions();
					}
					
				} else {
					Debug.Log("Sign-In Failed with error " + _error);
				}});
		}
		
	}

	/// <summary>
	/// Picks an action from the state of the bounty at that index. Claimed bounties get an info
	/// dialog, and complete ones are claimed only when the user is signed in. Incomplete ones are
	/// skipped at most once per 86400 of server time.
	/// </summary>
	void HandleBountyButtonClickedEvent(int index)
	{
		Bounty currBounty = UserDataManager.Instance.Data.Bounties[index];

		if(currBounty.IsComplete && currBounty.IsClaimed)
		{
			// bounty has been claimed
			DialogFloatingPanel.Instance.AnimateIn();
			DialogFloatingPanel.Instance.UpdatePanel("Bounty", "Get a new bounty tomorrow!", "Ok");
		}
		else if(currBounty.IsComplete)
		{
			// bounty is complete
			if(!NPBinding.GameServices.LocalUser.IsAuthenticated)
			{
				// ask for sign in
				DialogFloatingPanel.Instance.AnimateIn();
				DialogFloatingPanel.Instance.UpdatePanel("Bounty", "You have to sign in to Google Play Game Services to claim your bounty.", "Ok");
				// Added after AnimateIn's own close handler; DialogFloatingPanel.AnimateOut calls
				// DeleteOnClickEvents on the ok button when the dialog closes.
				DialogFloatingPanel.Instance.OkBtn.OnClick += GoogleClaimBtn;
			}
			else
			{
				if(BountyService.Instance.Claim(currBounty))
				{
					// show success prompt
					DialogFloatingPanel.Instance.AnimateIn();
					DialogFloatingPanel.Instance.UpdatePanel("Bounty", "Bounty claimed!", "Ok");
				}
				// update ui
				BountyService.Instance.UpdateBountyList();
				UpdatePositions();
			}
		}
		else
		{
			// skip
			if(currBounty.TimeSkipped + 86400 > GeneralService.Instance.TryGetServerTime)
			{
				// Reached while TimeSkipped plus 86400 is still ahead of the server time, e.g.
				// skipped at 1000 with server time 50000 gives 87400 > 50000.
				DialogFloatingPanel.Instance.AnimateIn();
				DialogFloatingPanel.Instance.UpdatePanel("Bounty", "You can only skip each bounty once a day.", "Ok");
			}
			else if(BountyService.Instance.Skip(currBounty))
			{
				UpdatePositions();
			}
			
		}
	}

	/// <summary>
	/// Bound to the close button: signed-in users see the achievements UI, and others are asked to
	/// sign in, with a dialog on failure. A successful sign-in only sets the flag and does not open
	/// the UI.
	/// </summary>
	void Leaderboard()
	{
		if (NPBinding.GameServices.LocalUser.IsAuthenticated == true) {
			NPBinding.GameServices.ShowAchievementsUI((_error) =>
				{
					if(_error != null)
					{
						Debug.Log("Game service show achievements error: " + _error);
					}	
				});
		}else{
			NPBinding.GameServices.LocalUser.Authenticate((_success, _error) => {
					if (_success) {
						Debug.Log("Game service auth success");
						UserDataManager.Instance.Data.IsSignedInGooglePlay = true;
					} else {
						DialogFloatingPanel.Instance.AnimateIn();
						DialogFloatingPanel.Instance.UpdatePanel("Game Services", "Unable to log in!", "Ok");
					}
				});
		}
	}
}
