using UnityEngine;

/// <summary>
/// Moves a Transform's world position by a delta over the tween, adding each tick's step to where
/// the transform is now, so several of these on one transform at once add up.
/// </summary>
public class SolvaraGoKitMoveAddTransformTweenProperty : AbstractTweenProperty
{
	#region Variables

	private readonly Vector3 _delta;
	private Transform _target;
	// The part of the delta already moved.
	private Vector3 _moved;

	#endregion

	#region Methods

	public SolvaraGoKitMoveAddTransformTweenProperty(Vector3 delta) : base(true)
	{
		_delta = delta;
	}

	public override bool validateTarget(object target)
	{
		return target is Transform;
	}

	public override void prepareForUse()
	{
		_target = (Transform)_ownerTween.target;
		_moved = Vector3.zero;
	}

	public override void tick(float totalElapsedTime)
	{
		Vector3 wanted = _delta * _easeFunction(totalElapsedTime, 0f, 1f, _ownerTween.duration);
		_target.position += wanted - _moved;
		_moved = wanted;
	}

	#endregion
}
