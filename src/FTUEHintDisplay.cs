/*
 * Decides what hint an FTUE object shows: on Start it reads the FTUEObject's HintContext and, by
 * MyHintDisplaySetting, leaves the default cycle alone, locks to the context hint, swaps in a hint
 * built from inspector coordinates, or disables hints. The nullable coordinate properties store
 * their value as a plain field plus a has-value flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class FTUEHintDisplay : MonoBehaviour
{
	public enum HintDisplaySetting
	{
		DefaultHintCycle,
		LockToFirstHintInDefaultCycle,
		MyCustomHint,
		NoHint,
	}

	public HintDisplaySetting MyHintDisplaySetting = HintDisplaySetting.DefaultHintCycle;

	[SerializeField] Vector2Int _customSource;
	[SerializeField] bool _sourceHasValue;

	[SerializeField] Vector2Int _customDestination;
	[SerializeField] bool _destinationHasValue;

	public List<Vector2Int> CustomMatchCoordinates = new List<Vector2Int>();

	FTUEObject _associatedFtue;
	public float DelayDuration = 0;

	/// <summary>
	/// Setting null only clears the flag; the last coordinate stays stored and returns if the flag
	/// is set again.
	/// </summary>
	public Vector2Int? SourceCoordinate { set {
			if ( value == null )
				_sourceHasValue = false;
			else
			{
				_sourceHasValue = true;
				_customSource = value.Value;
			}
		} 
		get
		{
			if ( _sourceHasValue )
				return _customSource;
			else
				return null;
		}
	}



	public Vector2Int? DestinationCoordinate { set {
			if ( value == null )
				_destinationHasValue = false;
			else
			{
				_destinationHasValue = true;
				_customDestination = value.Value;
			}
		} 
		get
		{
			if ( _destinationHasValue )
				return _customDestination;
			else
				return null;
		}
	}


	void Start()
	{
		_associatedFtue = GetComponent< FTUEObject >();
		// Without an FTUEObject on the same object nothing can be configured, so the object is
		// deactivated.
		Assert.That( _associatedFtue != null, "Force coaching was not set up correctly, needs to be on a ftue object" );

		if ( _associatedFtue != null )
		{
			SetFromHintContext( _associatedFtue.HintContext );
		}
		else
		{
			gameObject.SetActive( false );
		}

	}

	void SetFromHintContext( Hint hint )
	{
		switch ( MyHintDisplaySetting )
		{
			case HintDisplaySetting.DefaultHintCycle:
			break;

			case HintDisplaySetting.LockToFirstHintInDefaultCycle:
	      if ( hint != null )
	        _associatedFtue.ChangeHint( hint, DelayDuration );
			break;

			case HintDisplaySetting.MyCustomHint:
			Hint customHint = ToHint();
			if ( customHint != null )
				_associatedFtue.ChangeHint( customHint, DelayDuration );
			break;

			case HintDisplaySetting.NoHint:
			_associatedFtue.DisableHint();
			break;

			default:
			Log.Error( this, "unhandled case" + hint.ToString() );
			break;
		}
	}

	/// <summary>
	/// Returns null unless both source and destination are set; the path lists the custom match
	/// coordinates followed by the destination, so two match cells give three entries.
	/// </summary>
	Hint ToHint()
	{
		Hint myHint = null;
		if ( SourceCoordinate != null && DestinationCoordinate != null ) 
		{
			var sequenceCount = CustomMatchCoordinates.Count + 1;
			var hintCoords = new List< Vector2Int >( sequenceCount );
			for ( int i = 0; i < CustomMatchCoordinates.Count; i++ )
			 hintCoords.Add( CustomMatchCoordinates[i] );
			hintCoords.Add( DestinationCoordinate.Value );

			var hint = new Hint( hintCoords, new List<BlockTypes> (),
				Hint.HintPriority.RANDOM_MATCH,
				SourceCoordinate.Value.x, SourceCoordinate.Value.y,
				DestinationCoordinate.Value.x, DestinationCoordinate.Value.y
				);

			myHint = hint;
		}
		return myHint;
	}
}
