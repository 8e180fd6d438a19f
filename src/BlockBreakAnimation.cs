/*
 * Plays a fly-apart effect on a set of sprite pieces. Start records each piece's local position,
 * scale and rotation. OnSpawned uses LeanTween to call StartEffect after StartDelay, and
 * StartEffect puts those recorded values and the start alpha back and resets the clock. Update
 * then moves, scales, turns and fades every piece each frame until the elapsed time passes
 * Duration. BreakDirections is matched to BreakPieces by index.
 */
using UnityEngine;

public class BlockBreakAnimation : MonoBehaviour 
{
	public SpriteRenderer[] BreakPieces;
	public Vector2[] BreakDirections;
	public float Gravity;
	public float StartVelocity;
	public float Duration;
	public float StartDelay;
	public float StartAlpha = 1.0f;
	public float EndAlpha   = 0.0f;
	public AnimationCurve ScaleCurve;
	
	private Vector3[] _breakPieceInitialPositions;
	private Vector3[] _breakPieceInitialScale;
	private Quaternion[] _breakPieceInitialRotations;
	
	private SpriteRenderer _spriteRenderer;
	
	bool _playMoveAnimation;
	float _animationTime;
	
	void Start () 
	{
		if (BreakPieces != null)
		{
			// Both arrays must have the same length, because Update reads BreakDirections[i] for
			// every piece.
			Assert.That(BreakPieces.Length > 0 , "No break pieces assigned to " + this.gameObject.name);
			Assert.That(BreakPieces.Length == BreakDirections.Length , "Directions must be set for each peice for " + this.gameObject.name);
			_breakPieceInitialPositions = new Vector3[BreakPieces.Length];	
			_breakPieceInitialScale = new Vector3[BreakPieces.Length];	
			_breakPieceInitialRotations = new Quaternion[BreakPieces.Length];
			
			for (int i=0; i< BreakPieces.Length; i++)
			{
				_breakPieceInitialPositions[i] = BreakPieces[i].transform.localPosition;
				_breakPieceInitialScale[i] = BreakPieces[i].transform.localScale;
				_breakPieceInitialRotations[i] = BreakPieces[i].transform.localRotation;
			}
		}
	}
	
	
	
	
	void	OnSpawned()
	{
		LeanTween.delayedCall(this.gameObject, StartDelay, (() => StartEffect()));
	}
	
	void Update () 
	{
		if (_playMoveAnimation && BreakPieces != null)
		{			
			for (int i=0; i< BreakPieces.Length; i++)
			{
				var transform = BreakPieces[i].transform;
				
				Vector3 direction = BreakDirections[i];
				
				Vector3 v0 = direction.normalized * StartVelocity * _animationTime;
				// Together with v0, this gives a travel of direction * StartVelocity * t * (1 - t
				// / (2 * Duration)), so the piece slows down as it goes. For example, with
				// StartVelocity 2 and Duration 1, at t = 1 the piece has moved 1 unit rather than
				// 2.
				Vector3 slowDown = -v0 * (_animationTime / Duration) * 0.5f;
				Vector3 combinedV0 = v0 + slowDown;			
				
				// This is a constant downward fall of 0.5 * Gravity * t², added on top of the
				// directional motion.
				Vector3 gravityOffset = 0.5f * Vector3.down * Gravity * _animationTime * _animationTime;
				
				var localPosition = _breakPieceInitialPositions[i] + combinedV0 + gravityOffset;
				
				transform.localPosition = localPosition;
				
				// The scale is set outright to 1 plus the curve value, so the scale recorded in
				// Start is not used here. Z stays at 1.
				float scaleExtentsMax = 1f + ScaleCurve.Evaluate(_animationTime / Duration);
				var scaleExtents = new Vector3(scaleExtentsMax, scaleExtentsMax, 1f);
				BreakPieces[i].transform.localScale = scaleExtents;
				
				// The piece turns about Z by up to 90 degrees by the end, against the sign of the
				// direction's x. A direction with x = 1 ends at -90 degrees.
				var rotationVector = new Vector3(0,0, 90f * -BreakDirections[i][0] * (_animationTime/Duration));
				BreakPieces[i].transform.rotation = Quaternion.Euler(rotationVector);
				
				var color = BreakPieces[i].color;
				
				BreakPieces[i].color = new Color(color.r, color.g, color.b, 1f - (_animationTime / Duration));
			}
						
			// Time advances after the pose is applied, so the last pose drawn has t at or below
			// Duration.
			_animationTime += Time.deltaTime;
			
			if (_animationTime > Duration)
				_playMoveAnimation = false;
		}		
	}
	
	public void	StartEffect()
	{
		_playMoveAnimation = true;
		_animationTime = 0;
		
		ResetAlpha();
		
		for (int i=0; i< BreakPieces.Length; i++)
		{
			// The recorded arrays exist only after Start has run with BreakPieces assigned.
			if( _breakPieceInitialPositions != null && _breakPieceInitialRotations != null && _breakPieceInitialScale != null )
			{	
				BreakPieces[i].transform.localPosition = _breakPieceInitialPositions[i];
				BreakPieces[i].transform.localScale = _breakPieceInitialScale[i];
				BreakPieces[i].transform.localRotation = _breakPieceInitialRotations[i];
			}
		}
		
	}
	
	void ResetAlpha()
	{
		foreach(SpriteRenderer spriteRenderer in BreakPieces)
		{
			if(spriteRenderer != null) 
			{
				Color color = spriteRenderer.color;
				spriteRenderer.color = new Color(color.r, color.g, color.b, StartAlpha);
			}
		}
	}
	
}
