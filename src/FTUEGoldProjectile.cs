/*
 * Aims a gold projectile at a point _yOffsetFromCenter above the centre of the enclosing
 * FTUEAnimBoard, launches it on Start, and removes only this component, not its object, after
 * _SecondsToDestroy.
 */
using UnityEngine;

public class FTUEGoldProjectile : MonoBehaviour
{
	[SerializeField]
	private GoldProjectile _projectile;

	[SerializeField]
	private float _yOffsetFromCenter;

	[SerializeField]
	private float _SecondsToDestroy;

	[SerializeField]
	private GameObject _eggBreakEffect;

	private void Start()
	{
		if ( _projectile != null )
		{
			var animBoard = transform.GetComponentInParent( typeof( FTUEAnimBoard ) );
			if ( animBoard != null )
			{
				Vector3 destination = animBoard.transform.TransformPoint(0, _yOffsetFromCenter, 0);
				_projectile.ProjectileDestination = destination;
			}

			_projectile.AnimateToDestination();
		}

		Destroy( this, _SecondsToDestroy );
	}
}
