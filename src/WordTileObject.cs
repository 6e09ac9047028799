/*
 * One letter tile on the board: it shows a letter, its score and an optional multiplier, and
 * registers itself in a TileBoard cell. MyStart places it in a cell and fills shared sprite-ID
 * caches on first use; the drop, appear and clear methods move it between cells or off the board
 * while keeping the board's record and _tileBoardSettledPosition in step. Selection, finger-follow
 * and shake effects run as tweens held in fields, so a new effect can finish or destroy the old
 * one. Cleared tiles fly off and return to an object pool, and OnEnable resets their look for
 * reuse.
 */
using System;
using System.Collections;
using UnityEngine;

public class WordTileObject : SolvaraMonoBehaviour
{
	public tk2dBaseSprite BackgroundSprite;
	public tk2dTextMesh AlphabetTextMesh;
	public tk2dTextMesh PointsTextMesh;
	public tk2dBaseSprite MultiplierSprite;
	public GameObject MultiplierSpriteGO;
	public tk2dBaseSprite AttachmentSprite;
	public GameObject AttachmentSpriteGO;

	public char DisplayAlphabet
	{
		get
		{
			return this._displayedAlphabet;
		}
	}

	public PointInt TileBoardSettledPosition
	{
		get
		{
			return this._tileBoardSettledPosition;
		}
	}

	public bool IsSettled
	{
		get
		{
			// Settled means not falling and not shaking from AnimateTileTriggered; the closing
			// blast in TimeController only picks settled tiles.
			return this._velocity == 0f && (this._awaitingClearTileTween == null || this._awaitingClearTileTween.state != TweenState.Running);
		}
	}

	public int Multiplier
	{
		get
		{
			return this._multiplier;
		}
		set
		{
			// Values above 5 are clamped to 5; sprite IDs are stored from x2 upward, so x2 uses
			// index 0 and x5 uses index 3.
			this._multiplier = Mathf.Min(value, WordTileObject.MAX_MULTIPLIER);
			if (this._multiplier == 1)
			{
				this.MultiplierSpriteGO.SetActive(false);
				return;
			}
			this.MultiplierSpriteGO.SetActive(true);
			this.MultiplierSprite.spriteId = WordTileObject._multiplierSpriteIds[this._multiplier - 2];
		}
	}

	public virtual void MyStart(TileBoard tileBoard, PointInt tilePosition, char alphabet, int multiplier = 1, WordTileObject.Attachment attachment = WordTileObject.Attachment.Null)
	{
		// The sprite-ID caches are static, with -1 or null meaning not yet looked up, so the first
		// tile started fills them and every later tile reuses them.
		if (WordTileObject._unselectedSpriteId < 0)
		{
			WordTileObject._unselectedSpriteId = this.BackgroundSprite.GetSpriteIdByName("tileNormal");
		}
		if (WordTileObject._greenSpriteId < 0)
		{
			WordTileObject._greenSpriteId = this.BackgroundSprite.GetSpriteIdByName("tileGreen");
		}
		if (WordTileObject._lightedSpriteId < 0)
		{
			WordTileObject._lightedSpriteId = this.BackgroundSprite.GetSpriteIdByName("tileLighted");
		}
		if (WordTileObject._multiplierSpriteIds == null)
		{
			WordTileObject._multiplierSpriteIds = new int[WordTileObject.MAX_MULTIPLIER - 1];
			for (int i = 0; i < WordTileObject._multiplierSpriteIds.Length; i++)
			{
				WordTileObject._multiplierSpriteIds[i] = this.MultiplierSprite.GetSpriteIdByName("tileMultiplier" + (i + 2));
			}
		}
		this.BackgroundSprite.spriteId = WordTileObject._unselectedSpriteId;
		// The tile is parented to the board before its local position is set, so that position is
		// in board space.
		base.transform.parent = tileBoard.transform;
		this._parentTileboard = tileBoard;
		this._tileBoardSettledPosition = tilePosition;
		base.transform.localPosition = this._parentTileboard.TileToLocalPoint(tilePosition, default(Vector3));
		this._displayedAlphabet = alphabet;
		this.AlphabetTextMesh.text = alphabet.ToString();
		this.AlphabetTextMesh.Commit();
		this.PointsTextMesh.text = AlphabetData.GetScoreForAlphabet(alphabet).ToString();
		this.PointsTextMesh.Commit();
		// Set through the property so the multiplier sprite is shown or hidden.
		this.Multiplier = multiplier;
		this.AttachmentSpriteGO.SetActive(false);
	}

	public virtual bool ClearTile(Vector3 epicenter)
	{
		// Pending shake and finger tweens are destroyed first so they cannot move the tile once it
		// starts flying off.
		if (this._awaitingClearTileTween != null)
		{
			this._awaitingClearTileTween.destroy();
			this._awaitingClearTileTween = null;
		}
		if (this._animateFingerLeaveTileTween != null)
		{
			this._animateFingerLeaveTileTween.destroy();
			this._animateFingerLeaveTileTween = null;
		}
		// If the board no longer lists this tile at its settled cell, nothing animates and the
		// caller gets false.
		if (!this.RemoveItselfFromTileBoard())
		{
			return false;
		}
		float timeRequired;
		this.AnimateOutOfTileBoard(epicenter, out timeRequired);
		// The object goes back to the pool only after the fly-off time.
		ObjectPoolManager.RecycleToPool(base.gameObject, timeRequired);
		return true;
	}

	public void AnimateSelected()
	{
		this.BackgroundSprite.spriteId = WordTileObject._lightedSpriteId;
		// Running appear or selection tweens are finished first so two scale tweens don't fight;
		// the new one springs to 1.1 with an elastic ease over 0.7 s.
		if (this._appearAtPositionTween != null && this._appearAtPositionTween.state == TweenState.Running)
		{
			this._appearAtPositionTween.complete();
		}
		if (this._animateSelectedOrDeselectedTween != null && this._animateSelectedOrDeselectedTween.state == TweenState.Running)
		{
			this._animateSelectedOrDeselectedTween.complete();
		}
		TweenFlow tweenFlow = new TweenFlow();
		tweenFlow.insert(0f, Go.to(base.transform, 0.7f, new TweenConfig().scale(new Vector3(1.1f, 1.1f, 1f), false).setEaseType(EaseType.ElasticOut)));
		tweenFlow.play();
		this._animateSelectedOrDeselectedTween = tweenFlow;
	}

	public void TurnToGreen()
	{
		this.BackgroundSprite.spriteId = WordTileObject._greenSpriteId;
	}

	public void TurnToLighted()
	{
		this.BackgroundSprite.spriteId = WordTileObject._lightedSpriteId;
	}

	public void AnimateDeselected()
	{
		this.BackgroundSprite.spriteId = WordTileObject._unselectedSpriteId;
		if (this._animateSelectedOrDeselectedTween != null && this._animateSelectedOrDeselectedTween.state == TweenState.Running)
		{
			this._animateSelectedOrDeselectedTween.complete();
		}
		this._animateSelectedOrDeselectedTween = Go.to(base.transform, 0.7f, new TweenConfig().scale(Vector3.one, false).setEaseType(EaseType.ElasticOut));
	}

	public void AnimateScaleUpNAppearAtPosition(float delay = 0f)
	{
		// Removing and then setting the same cell makes the board record point at this tile; the
		// tile then grows from zero scale after the given delay.
		this._parentTileboard.RemoveTile(this._tileBoardSettledPosition);
		this._parentTileboard.SetTile(this._tileBoardSettledPosition, this);
		base.transform.localScale = Vector3.zero;
		this._appearAtPositionTween = Go.to(base.transform, WordTileObject.ANIM_TIME_TO_APPEAR_AT_POSITION, new TweenConfig().scale(Vector3.one, false).setEaseType(EaseType.ElasticOut).setDelay(delay));
	}

	public void AnimateDropDownInTileBoard(PointInt tilePosition, float delay = 0f)
	{
		// The board record and settled position move to the new cell at once, before the tile is
		// seen falling.
		this._parentTileboard.RemoveTile(this._tileBoardSettledPosition);
		this._parentTileboard.SetTile(tilePosition, this);
		this._tileBoardSettledPosition = tilePosition;
		this._targetLocalPosition = this._parentTileboard.TileToLocalPoint(tilePosition, default(Vector3));
		base.StartCoroutine(this.AnimateDropDownInTileBoardDelayedCoroutine(delay));
	}

	private IEnumerator AnimateDropDownInTileBoardDelayedCoroutine(float delay)
	{
		// If a drop is already running, no new one starts; the running one reads
		// _targetLocalPosition every frame, so it lands on the new target anyway. The delay only
		// applies when a new drop starts.
		if (this._dropDownJob == null || this._dropDownJob.Completed)
		{
			if (delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}
			this._dropDownJob = new Job(this.AnimateDropDownInTileBoardCoroutine());
		}
		yield break;
	}

	public void AnimateTileTriggered()
	{
		if (this._animateFingerLeaveTileTween != null && this._animateFingerLeaveTileTween.state == TweenState.Running)
		{
			this._animateFingerLeaveTileTween.complete();
		}
		TweenFlow tweenFlow = new TweenFlow();
		// Shakes position and z rotation for 1 s; storing the flow as _awaitingClearTileTween
		// keeps IsSettled false until it ends.
		tweenFlow.insert(0f, Go.to(base.transform, 1f, new TweenConfig().shake(new Vector3(20f, 20f, 0f), ShakeType.Position, 0, true)));
		tweenFlow.insert(0f, Go.to(base.transform, 1f, new TweenConfig().shake(new Vector3(0f, 0f, 10f), ShakeType.Eulers, 0, true)));
		tweenFlow.play();
		this._awaitingClearTileTween = tweenFlow;
	}

	public void AnimateFingerOverTile()
	{
		Job.Make(this.AnimateFingerOverTileLoopCoroutine());
	}

	private IEnumerator AnimateFingerOverTileLoopCoroutine()
	{
		if (mainCamera==null)
		{
			mainCamera = Camera.main;
		}
		// Loops while mouse button 0 is held; each frame the tile either follows the pointer or
		// springs back.
		while (Input.GetMouseButton(0))
		{
			PointInt tilePoint = PointInt.Zero;
			// The tile only follows while the pointer is over its own cell.
			if (this._parentTileboard.WorldToTilePoint(Camera.main.ScreenToWorldPoint(Input.mousePosition), out tilePoint, true) && tilePoint == this._tileBoardSettledPosition)
			{
				if (this._animateFingerLeaveTileTween != null)
				{
					this._animateFingerLeaveTileTween.destroy();
					this._animateFingerLeaveTileTween = null;
				}
				Vector3 screenPos = mainCamera.ScreenToWorldPoint(Input.mousePosition);
				screenPos.z = -0.1f;
				Vector3 originalPos = this._parentTileboard.TileToWorldPoint(this._tileBoardSettledPosition, default(Vector3));
				Vector3 deltaPos = screenPos-originalPos;
				// The target is 70% of the way from the cell centre to the pointer, so a pointer
				// 20 units right of centre puts the tile 14 right; the Lerp factor deltaTime * 100
				// is above 1 at normal frame rates and is clamped, so the tile usually jumps
				// straight there.
				transform.position = Vector3.Lerp(transform.position, deltaPos * 0.7f + originalPos, Time.deltaTime * 100f);
				yield return null;
			}
			else
			{
				// The spring-back starts once while the pointer is off the cell, not every frame.
				if (this._animateFingerLeaveTileTween == null)
				{
					this.AnimateFingerLeaveTile();
				}
				yield return null;
			}
		}
		// On release the tile springs back unless a spring-back is already set.
		if (this._animateFingerLeaveTileTween == null)
		{
			this.AnimateFingerLeaveTile();
		}
		yield break;
	}

	public void AnimateFingerLeaveTile()
	{
		if (this._animateFingerLeaveTileTween != null && this._animateFingerLeaveTileTween.state == TweenState.Running)
		{
			this._animateFingerLeaveTileTween.complete();
		}
		// Springs to the cell's world position over 0.5 s.
		this._animateFingerLeaveTileTween = Go.to(base.transform, 0.5f, new TweenConfig().position(this._parentTileboard.TileToWorldPoint(this._tileBoardSettledPosition, default(Vector3)), false).setEaseType(EaseType.ElasticOut));
	}

	private IEnumerator AnimateDropDownInTileBoardCoroutine()
	{
		for (;;)
		{
			// Velocity is distance per frame: gravity times deltaTime is added each frame and the
			// tile then moves by the whole velocity.
			this._velocity += -GameGlobals.GRAVITY * Time.deltaTime;
			// The drop stops before a step would pass the target, then the tile snaps onto it and
			// velocity goes to zero, which makes IsSettled true again.
			if (base.transform.localPosition.y + this._velocity - this._targetLocalPosition.y < 0f)
			{
				break;
			}
			base.transform.Translate(new Vector3(0f, this._velocity, 0f), Space.Self);
			yield return null;
		}
		base.transform.localPosition = this._targetLocalPosition;
		this._velocity = 0f;
		yield break;
	}

	private void AnimateOutOfTileBoard(Vector3 epicenterWorldSpace, out float timeRequired)
	{
		base.transform.localPosition += Vector3.back;
		float riseHeight = UnityEngine.Random.Range(300f, 400f);
		// Rise and fall times come from d = g t^2 / 2, so t = sqrt(2d / g); the rise eases out and
		// the fall eases in, as for a thrown object.
		float riseTime = Mathf.Sqrt(2f * riseHeight / GameGlobals.GRAVITY);
		// The fall covers the rise height plus the tile's world height plus half the screen height
		// and one tile width.
		float fallDistance = Screen.height / 2 + riseHeight + base.transform.position.y + TileBoard.TILE_WIDTH;
		float fallTime = Mathf.Sqrt(2f * fallDistance / GameGlobals.GRAVITY);
		Go.to(base.transform, riseTime, new TweenConfig().addTweenProperty(new SolvaraGoKitMoveAddTransformTweenProperty(new Vector3(0f, riseHeight, 0f))).setEaseType(EaseType.QuadOut));
		Go.to(base.transform, fallTime, new TweenConfig().addTweenProperty(new SolvaraGoKitMoveAddTransformTweenProperty(new Vector3(0f, -fallDistance, 0f))).setEaseType(EaseType.QuadIn).setDelay(riseTime));
		// Horizontal drift is the tile's x distance from the epicentre plus a random offset
		// between -400 and 400, so tiles scatter away from the blast point.
		Go.to(base.transform, riseTime + fallTime, new TweenConfig().addTweenProperty(new SolvaraGoKitMoveAddTransformTweenProperty(new Vector3(base.transform.position.x - epicenterWorldSpace.x + UnityEngine.Random.Range(-400, 400), 0f, 0f))));
		// Spins 45 to 180 degrees, with the sign set by which side of the epicentre the tile is
		// on.
		Go.to(base.transform, riseTime + fallTime, new TweenConfig().rotation(new Vector3(0f, 0f, Mathf.Sign(epicenterWorldSpace.x - base.transform.position.x) * UnityEngine.Random.Range(45f, 180f)), false));
		SolvaraGoKit.TweenTk2dInstancesAlphaRecursively(base.gameObject, riseTime + fallTime, 0f, null, 0f, true);
		Go.to(base.transform, riseTime + fallTime, new TweenConfig().scale(UnityEngine.Random.Range(1.1f, 1.5f), false));
		// The caller waits this long before recycling the object.
		timeRequired = riseTime + fallTime;
	}

	protected bool RemoveItselfFromTileBoard()
	{
		// The tile is unparented even when the method then returns false.
		base.transform.parent = null;
		if (this._parentTileboard.GetTile(this._tileBoardSettledPosition) != this)
		{
			Debug.LogWarning("Should not reach here");
			return false;
		}
		if (this._parentTileboard.RemoveTile(this._tileBoardSettledPosition) != null)
		{
			this._parentTileboard = null;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Tween references are dropped on disable so a pooled tile starts with none.
	/// </summary>
	private void OnDisable()
	{
		this._appearAtPositionTween = null;
		this._awaitingClearTileTween = null;
		this._animateSelectedOrDeselectedTween = null;
		this._animateFingerLeaveTileTween = null;
	}

	private void OnEnable()
	{
		// Restores full alpha on every sprite and text colour and resets rotation and scale,
		// undoing the fly-off fade, spin and scale before a pooled tile is reused.
		tk2dBaseSprite[] sprites = base.GetComponentsInChildren<tk2dBaseSprite>();
		tk2dTextMesh[] textMeshes = base.GetComponentsInChildren<tk2dTextMesh>();
		for (int i = 0; i < sprites.Length; i++)
		{
			Color color = sprites[i].color;
			sprites[i].color = new Color(color.r, color.g, color.b, 1f);
		}
		for (int j = 0; j < textMeshes.Length; j++)
		{
			Color color = textMeshes[j].color;
			textMeshes[j].color = new Color(color.r, color.g, color.b, 1f);
			color = textMeshes[j].color2;
			textMeshes[j].color2 = new Color(color.r, color.g, color.b, 1f);
		}
		base.transform.rotation = Quaternion.identity;
		base.transform.localScale = Vector3.one;
	}
	private static Camera mainCamera;
	private static readonly int MAX_MULTIPLIER = 5;
	private static int _unselectedSpriteId = -1;
	private static int _greenSpriteId = -1;
	private static int _lightedSpriteId = -1;
	private static float ANIM_TIME_TO_APPEAR_AT_POSITION = 1f;
	private Vector3 _targetLocalPosition = Vector3.zero;
	private char _displayedAlphabet;
	private int _multiplier;
	private WordTileObject.Attachment _attachment;
	protected TileBoard _parentTileboard;
	protected PointInt _tileBoardSettledPosition;
	protected AbstractTween _awaitingClearTileTween;
	private static int[] _multiplierSpriteIds;
	private AbstractTween _animateSelectedOrDeselectedTween;
	private AbstractTween _appearAtPositionTween;
	Vector3 damp;
	private AbstractTween _animateFingerLeaveTileTween;
	private Job _dropDownJob;
	private float _velocity;
	/// <summary>
	/// Changes only the remembered cell, not the board's record or the tile's position.
	/// </summary>
	public void UpdateSettledPosition(PointInt newTilePosition)
	{
		this._tileBoardSettledPosition = newTilePosition;
	}

	public enum Attachment
	{
		Null,
		Coin,
		Exp,
		Frenzy,
		Frost,
		Inspiration
	}
}
