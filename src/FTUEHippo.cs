/*
 * Stages a hippo-and-frogs FTUE scene: Awake asks FTUEAnimalLoader for one hippo and _numFrogs
 * frogs, and the load callbacks collect them until checkAnimalsLoaded marks the assets ready.
 * Clips routed through OnClipStarted then make the hippo emerge while frogs fly onto it, shake it
 * and shoo one frog, idle underwater, or submerge it and shoo the rest. _numShooedFrogs is shared
 * by these steps, is reset on each reveal, and frogs leave in list order.
 */
using UnityEngine;
using System.Collections.Generic;

public class FTUEHippo : MonoBehaviour, IFTUEAnimListener
{
	[SerializeField] private int _numFrogs = 6;
	
	[SerializeField] private GameObject IdleEffectPrefab;
	[SerializeField] private GameObject EmergeEffectPrefab;
	[SerializeField] private GameObject SubmergeEffectPrefab;
	[SerializeField] private GameObject ShakeEffectPrefab;
	
	[SerializeField] private float _yOffsetFromCenter;
	
	private List<HippoFrogCreature> _frogs = new List<HippoFrogCreature>();
	/// <summary>
	/// Used both as a local offset when frogs are parented and, times 70, as the hop-away depth.
	/// </summary>
	private readonly Vector3 _frogZOffset = new Vector3( 0, 10, 0 );

	private EffectController _idleEffect;
	private EffectController _emergeEffect;
	private EffectController _submergeEffect;
	private EffectController _shakeEffect;
	
	private HippoCreature _hippoModel;
	private bool _areAssetsLoaded;
	private int _numShooedFrogs;

	/// <summary>
	/// The hippo is placed here when loaded, and hide tweens its z back to this -1.
	/// </summary>
	private readonly Vector3 _startLocalPos = new Vector3( 0.5f, 0.5f, -1f );

	private void Awake()
	{
		string hippoPrefabName = AnimalConfig.instance.GetAnimalPrefabName("hippo");
		FTUEAnimalLoader.Spawn( gameObject, hippoPrefabName, animalLoaded );

		string frogPrefabName = AnimalConfig.instance.GetAnimalPrefabName("frog");
		for ( int i = 0; i < _numFrogs; ++i )
			FTUEAnimalLoader.Spawn( gameObject, frogPrefabName, frogLoaded );
	}
	
	public void OnClipStarted( FTUEAnimClip clip )
	{
		if ( clip == null )
			return;

	  switch ( clip.Type )
	  {

	  case AnimationType.REVEAL:
	    reveal();
	    break;

	  case AnimationType.FROG:
	    triggerFrog( clip.Duration );
	    break;

	  case AnimationType.UNDERWATER:
			UnderwaterIdle();
	    break;

		case AnimationType.FADE:
			hide( clip.Duration );
			break;

	  default:
	    Log.Debug( this, "No animation handling for state: "+clip.Type.ToString() );
	    break;
	  }
	}

	private void UnderwaterIdle()
	{
		if (_hippoModel != null)
		{
			_hippoModel.PlayAnimation(HippoCreature.CreatureAnimations.SubmergeIdle);
		}
	}

	private void reveal()
	{
		if ( _areAssetsLoaded )
		{
			if ( _hippoModel != null )
			{
				_hippoModel.PlayAnimation( HippoCreature.CreatureAnimations.Reveal );
				SoundManager.PlaySFX("hippo_emerge",.55f,gameObject);
				_hippoModel.PlayAnimation( HippoCreature.CreatureAnimations.Reveal );
				// The hippo rises to z -3 over 0.33 seconds after a 0.66 second delay, the same
				// moment the idle effect starts.
				LeanTween.moveLocalZ( _hippoModel.gameObject, -3f, 0.33f ).setDelay( 0.66f );

				if ( _emergeEffect != null )
					_emergeEffect.PlayEffect();

				if ( _idleEffect != null )
					LeanTween.delayedCall( gameObject, 0.66f, () => { _idleEffect.PlayEffect(); } );

			}

			_numShooedFrogs = 0;
			
			Vector3[] frogPositions = null;
			if ( _hippoModel != null )
			{
				frogPositions = _hippoModel.GetFrogDestinationPositions();
			}
			// After one second each frog is placed at spawn point i modulo the count, so 6 frogs
			// over 4 points use points 0,1,2,3,0,1, then flies to hippo point (i+2) modulo that
			// count, shifted by 0.9 - 0.8i in x and -10 in z.
			LeanTween.delayedCall( gameObject, 1, () => {
				
				Vector3[] frogSpawnPositions = HippoView.GetSpawnLocations(_hippoModel.gameObject);
				if ( frogSpawnPositions != null && frogSpawnPositions.Length > 0 )
				{
					for ( int i = 0; i < _frogs.Count; ++i )
					{
						var frog = _frogs[ i ];
						Vector3 frogSpawnLocation = frogSpawnPositions[ i % frogSpawnPositions.Length ];
						frog.transform.position = frogSpawnLocation;
						frog.gameObject.SetActive( true );
						frog.transform.localScale = new Vector3( 170, 170, 170 );

						Vector3 frogPosition = frogPositions[ (i+2) % frogPositions.Length ];
						
						frogPosition = frogPosition + new Vector3( .9f - i * .8f, 0, -10f );
						frog.FlyToHippo( frogPosition );

					}
				}
			} );
		} 
	}
	
	private void triggerFrog( float durationSeconds )
	{
		if ( _areAssetsLoaded )
		{
			if ( _hippoModel != null )
			{
				_hippoModel.PlayAnimation( HippoCreature.CreatureAnimations.Shake );
			
				if ( _shakeEffect )
					_shakeEffect.PlayEffect();
			}

			// Only the next frog in order hops away per call, but every frog in the list is
			// startled.
			shooFrog( durationSeconds );
			
			for ( int i = 0; i < _frogs.Count; ++i )
			{
				if ( _frogs[ i ] != null )
					_frogs[ i ].Startle();
			}

		}
	}

	private void hide( float durationSeconds )
	{
		if ( _areAssetsLoaded )
		{
			if ( _hippoModel != null )
			{
				_hippoModel.PlayAnimation( HippoCreature.CreatureAnimations.Submerge );
				LeanTween.moveLocalZ( _hippoModel.gameObject, _startLocalPos.z, durationSeconds );


				if ( _submergeEffect != null )
					_submergeEffect.PlayEffect();
			}

			// Shoos every frog not yet sent away, so all are gone by the end of the submerge.
			while ( _numShooedFrogs < _frogs.Count )
			{
				shooFrog( durationSeconds );
			}
			
		}
	}
	
	private void shooFrog( float durationSeconds )
	{
		if ( _numShooedFrogs < _frogs.Count )
		{
			var froggy = _frogs[ _numShooedFrogs ];
			if ( froggy != null )
			{
				var animBoard = transform.GetComponentInParent( typeof( FTUEAnimBoard ) );
				if ( animBoard != null )
				{
					// -10 times 70 gives -700, so frogs hop to the board's point (0,0,-700) and
					// are deactivated after durationSeconds.
					float frogZPixels = 0 - _frogZOffset.y * 70;
					{
						Vector3 destination = animBoard.transform.TransformPoint(0, 0, frogZPixels);
						froggy.FtueHop( destination );
						LeanTween.delayedCall( gameObject, durationSeconds, () => {
							froggy.gameObject.SetActive( false );
						} );
					}
				}
				_numShooedFrogs++;
			}
		}
	}
	
	/// <summary>
	/// Adds HippoCreature when the loaded model lacks it, then sets parent, a (110,100,100) scale,
	/// a fixed rotation and _startLocalPos; afterwards every SpriteRenderer under this object at
	/// that moment has its sprite cleared.
	/// </summary>
	private void animalLoaded( GameObject animalObj )
	{
		if ( animalObj != null )
		{

			_hippoModel = animalObj.GetComponent< HippoCreature >();
			if ( _hippoModel == null )
			{
				_hippoModel = animalObj.AddComponent< HippoCreature >();
			}
			
			if ( _hippoModel != null )
			{				
				_hippoModel.transform.SetParent( transform );
				_hippoModel.transform.localScale = new Vector3( 110, 100, 100 );
				_hippoModel.transform.localPosition = Vector3.zero;
				_hippoModel.transform.rotation = Quaternion.Euler( new Vector3( 90, 0, 180 ) );
				_hippoModel.transform.localPosition = _startLocalPos;
			}

			SpriteRenderer[] renderers = transform.GetComponentsInChildren< SpriteRenderer >();
			if (renderers != null)
			{
				for (int i = 0; i < renderers.Length; i++)
				{
					renderers[i].sprite = null;
				}
			}

			InitializeEffects();
			checkAnimalsLoaded();
		}
	}

	/// <summary>
	/// Runs only after the hippo exists, since effects are placed at its position; the idle effect
	/// is stopped at once so it plays only after a reveal.
	/// </summary>
	void InitializeEffects()
	{
		if (IdleEffectPrefab != null)
		{
			_idleEffect = InstantiateEffect(IdleEffectPrefab);
		}
		if (EmergeEffectPrefab != null)
		{
			_emergeEffect = InstantiateEffect(EmergeEffectPrefab);
		}
		if (SubmergeEffectPrefab != null)
		{
			_submergeEffect = InstantiateEffect(SubmergeEffectPrefab);
		}
		if (ShakeEffectPrefab != null)
		{
			_shakeEffect = InstantiateEffect(ShakeEffectPrefab);
		}
		if (_idleEffect != null)
		{
			_idleEffect.StopEffect();
		}
	}

	/// <summary>
	/// Returns null when the hippo is missing or the prefab has no EffectController.
	/// </summary>
	EffectController InstantiateEffect(GameObject prefab)
	{
		EffectController returnVal = null;
		if (prefab != null)
		{
			GameObject go = GameObject.Instantiate(prefab);
			if (go != null && _hippoModel != null)
			{
				go.transform.SetParent(gameObject.transform);
				go.transform.localScale = Vector3.one;
				go.transform.position = _hippoModel.transform.position;
				returnVal = go.GetComponent<EffectController>();
			}
		}
		return returnVal;
	}
	
	/// <summary>
	/// Frogs stay inactive and are not auto-destroyed, so reveal can reuse them.
	/// </summary>
	private void frogLoaded( GameObject frogObject )
	{
		if ( frogObject != null )
		{
			HippoFrogCreature frogModel = frogObject.GetComponent< HippoFrogCreature >();
			if ( frogModel == null )
			{
				frogModel = frogObject.AddComponent< HippoFrogCreature >();
			}

			_frogs.Add( frogModel );
			frogModel.WillAutoDestroy = false;
			frogModel.gameObject.SetActive( false );
			checkAnimalsLoaded();
		}
	} 

	/// <summary>
	/// Both load callbacks call this, so readiness does not depend on whether the hippo or the last
	/// frog loads first; frogs are only parented, offset and turned 180 degrees once all have
	/// arrived.
	/// </summary>
	private void checkAnimalsLoaded()
	{
		if ( _hippoModel != null && _frogs.Count >= _numFrogs )
		{
			for ( int i = 0; i < _frogs.Count; ++i )
			{
				var frog = _frogs[ i ];
				frog.transform.SetParent( transform );
				frog.transform.localPosition += _frogZOffset;
				frog.transform.localRotation = Quaternion.Euler( new Vector3( 0, 180, 0 ) );
			}
			_areAssetsLoaded = true;
		}
	}

	/// <summary>
	/// Cancels the delayed calls and tweens tied to this object, such as frog deactivation and the
	/// idle effect start.
	/// </summary>
	public void OnDestroy()
	{
		LeanTween.cancel( gameObject );
	}
}
