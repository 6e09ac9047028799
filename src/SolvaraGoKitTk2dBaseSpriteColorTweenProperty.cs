/*
 * Tweens a tk2dBaseSprite's colour over time. prepareForUse must run before any tick: it takes the
 * sprite from the owning tween and records its colour at that moment as the start. Each tick turns
 * the elapsed time into an eased fraction and sets every RGBA channel to start plus that fraction
 * of the way to the stored end colour.
 */
using UnityEngine;

/// <summary>
/// Tweens a tk2dBaseSprite's colour from its value when the tween starts to the given colour.
/// </summary>
public class SolvaraGoKitTk2dBaseSpriteColorTweenProperty : AbstractTweenProperty
{
	#region Variables

	private readonly Color _endValue;
	private tk2dBaseSprite _target;
	private Color _startValue;

	#endregion

	#region Methods

	public SolvaraGoKitTk2dBaseSpriteColorTweenProperty(Color endValue)
	{
		_endValue = endValue;
	}

	public override bool validateTarget(object target)
	{
		return target is tk2dBaseSprite;
	}

	public override void prepareForUse()
	{
		_target = (tk2dBaseSprite)_ownerTween.target;
		_startValue = _target.color;
	}

	public override void tick(float totalElapsedTime)
	{
		// The ease turns elapsed time into a fraction of the way from start to end. With a linear
		// ease, 0.5 s of a 1 s tween gives 0.5, so a red of 0.2 heading to 1 is set to 0.6.
		float eased = _easeFunction(totalElapsedTime, 0f, 1f, _ownerTween.duration);
		_target.color = new Color(
			_startValue.r + (_endValue.r - _startValue.r) * eased,
			_startValue.g + (_endValue.g - _startValue.g) * eased,
			_startValue.b + (_endValue.b - _startValue.b) * eased,
			_startValue.a + (_endValue.a - _startValue.a) * eased);
	}

	#endregion
}
