/*
 * Plays a timed unlock presentation for an animal. The world camera flies in toward the animal, a
 * tinted background and a caption slide across a canvas, and the animal turns to face the viewer
 * and holds a pose before everything reverses. Start clones the world camera into a child camera
 * that renders only the AnimalUnlock layer, and the animal's mesh is moved onto that layer for the
 * sequence. ShowAnimalUnlockPopUp schedules each step with LeanTween delayed calls keyed to a
 * running total and returns that total. Its last step, PostSequenceCleanup, restores the mesh
 * layer and destroys the clone camera.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AnimalUnlockPopupController : MonoBehaviour {

    public Canvas AnimalUnlockCanvas;
    public Text  UnlockTextPopup;
    public GameObject UnlockBackground;
    public EffectController AnimalUnlockEffect;
    public BlobShadowController BlobShadow;

    /// <summary>
    /// Created in Start as a child of the world camera, so it follows the world camera's tweens.
    /// PostSequenceCleanup destroys it, and the next unlock builds it again.
    /// </summary>
    Camera      _animalUnlockCamera;
    Camera      _worldCamera;
    SkinnedMeshRenderer _animalMesh;
    /// <summary>
    /// Shadow-only copy of the animal mesh, left on its original layer so the animal still casts
    /// its shadow into the scene while the original mesh renders on the unlock layer.
    /// </summary>
    SkinnedMeshRenderer _worldAnimalMesh;

    /// <summary>
    /// All durations and delays below are in seconds. They are summed into the timeline that
    /// ShowAnimalUnlockPopUp returns.
    /// </summary>
    const float ANIMAL_TURN_DURATION = 0.2f;
    const float CAMERA_ZOOM_DELAY = 0.2f;
    const float UNLOCK_ZOOM_OUT_DURATION = 0.2f;

	/// <summary>
	/// The camera ends 9 units short of the animal along the camera-to-animal line, and then 1.4
	/// units higher.
	/// </summary>
	const float UNLOCK_CAMERA_ANIMAL_DISTANCE = 9f;
	const float UNLOCK_CAMERA_VERTICAL_OFFSET = 1.4f;

    const float UNLOCK_SCREEN_DURATION = 3f;
    const float UNLOCK_BACKGROUND_ENTER_DELAY = 0.08f;
    const float UNLOCK_BACKGROUND_ENTER_DURATION = 0.17f;
    const float UNLOCK_BACKGROUND_EXIT_Z_ROTATION = 15f;

    const float UNLOCK_TEXT_DELAY = 0.25f;
    const float UNLOCK_TEXT_ENTER_DURATION = 0.15f;

    void Start()
    {
         _worldCamera = CameraManager.GetCamera();
         if (_worldCamera != null)
        {
            _animalUnlockCamera = Instantiate(_worldCamera, _worldCamera.transform);
            if (_animalUnlockCamera != null)
            {
                _animalUnlockCamera.name = "animalUnlockCam";
                // This camera draws only objects on the AnimalUnlock layer. Clearing depth alone
                // keeps the world camera's image underneath instead of wiping it.
                _animalUnlockCamera.cullingMask = 1 << LayerMask.NameToLayer("AnimalUnlock");
                _animalUnlockCamera.clearFlags = CameraClearFlags.Depth;
                if (AnimalUnlockCanvas != null)
                {
                    // The canvas takes the clone as its camera, and a rebuilt clone is bound again
                    // here on each later unlock.
                    AnimalUnlockCanvas.worldCamera = _animalUnlockCamera;
                }
            }
        }
    }

	/// <summary>
	/// Schedules the whole sequence and returns its length, 3.85 s with the current constants, so
	/// callers can wait for it. The sound always plays. If ac, UnlockBackground or BlobShadow is
	/// null, nothing else happens and 0 is returned. If the Animation or UnlockTextPopup is
	/// missing, the background, shadow and mesh changes are still made, but no timeline is
	/// scheduled and 0 is returned.
	/// </summary>
	public float ShowAnimalUnlockPopUp( string unlockText, AnimalController ac)
	{
        SoundManager.PlaySFX( "leaderboard_rise");

        float totalRuntime = 0f;
		if( ac != null && UnlockBackground != null && BlobShadow != null)
		{				
            // An earlier sequence's cleanup destroyed the unlock camera; a new one is made for
            // this animal, as Start made the first.
            if( _animalUnlockCamera == null && _worldCamera != null)
            {
                Start();
            }

			// ApplyColor reads UnlockBackground without a null check, so this call must stay after
			// the guard above.
			ApplyColor( ac.GetAnimalName());

            UnlockBackground.SetActive( true);		    
		    BlobShadow.gameObject.SetActive( true);

            BlobShadow.transform.SetParent( ac.transform);
            BlobShadow.transform.localPosition = Vector3.zero;
            BlobShadow.transform.localRotation = Quaternion.identity;
            // Zero scale hides the shadow until the background enters and the shadow is tweened to
            // full size.
            BlobShadow.transform.localScale = Vector3.zero;

            Transform characterTransform = ac.GetBodyTransform();
            if( characterTransform != null)
            {
                BlobShadow.ShadowCaster = characterTransform;
            }

            _animalMesh = ac.GetComponentInChildren<SkinnedMeshRenderer>();
		    if( _animalMesh != null)
		    {
			    _worldAnimalMesh = Instantiate( _animalMesh, _animalMesh.transform.parent);
			    _worldAnimalMesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
			    // The original mesh moves to the unlock layer so only the clone camera draws it.
			    // Cleanup later sets it to the World layer.
			    _animalMesh.gameObject.layer = LayerMask.NameToLayer( "AnimalUnlock");
            }

			// Set up roar point								
			Animation   animalAnim = ac.GetComponentInChildren<Animation>();
			if( animalAnim != null && UnlockTextPopup != null)
			{
				// The background starts 300 units to one side, tilted -15 degrees. It enters to
				// zero and later exits to -300 and +15, so it sweeps across in one direction.
				Vector3   backgroundStartPos    = new Vector3( 300f, 0f, 0f);

				UnlockBackground.transform.localPosition = backgroundStartPos;
				UnlockBackground.transform.localRotation = Quaternion.Euler( new Vector3( 0f, 0f, - UNLOCK_BACKGROUND_EXIT_Z_ROTATION));

				// Work out camera animation
				var     cameraStartPos      = _worldCamera.transform.position;
				var     cameraStartRot      = _worldCamera.transform.rotation;
				var     animalToCameraDir   = ac.gameObject.transform.position - cameraStartPos;
					    animalToCameraDir   = Vector3.Normalize( animalToCameraDir);
				float   distanceToAnimal    = Vector3.Distance( ac.gameObject.transform.position, cameraStartPos);
				// Example: a camera 20 units from the animal moves 11 units toward it and ends 9
				// units away. A camera 5 units away gets a factor of -4 and backs off instead.
				var     cameraEndPos        = cameraStartPos + ( ( distanceToAnimal - UNLOCK_CAMERA_ANIMAL_DISTANCE)* animalToCameraDir);
					    cameraEndPos.y      += UNLOCK_CAMERA_VERTICAL_OFFSET;
				// The camera ends looking straight at the animal, while the animal's end rotation
				// faces the opposite way, back at the camera.
				var     cameraEndRot        = Quaternion.LookRotation( animalToCameraDir);
				var     cameraEndRotEuler   = cameraEndRot.eulerAngles;

                var     animalEndRot        = Quaternion.LookRotation( -animalToCameraDir);
                var     animalEndRotGroundEuler = animalEndRot.eulerAngles;

                // Work out text animation
                var     textStartPos        = UnlockTextPopup.transform.localPosition;

				// Turn animal to camera
				if( animalAnim[ AnimalConfig.instance.TurnAnim] != null)
				{
					animalAnim.CrossFade( AnimalConfig.instance.TurnAnim);
                }

                // Timeline: the turn runs 0 to 0.2 s, the intro pose plays at 0.2, the camera
                // flies in from 0.4, the background lands by 0.65, the caption appears at 0.9, the
                // hero pose runs 0.65 to 3.65, the zoom-out runs 3.65 to 3.85, and cleanup runs at
                // 3.85.
                LeanTween.rotateY( ac.gameObject, animalEndRotGroundEuler.y, ANIMAL_TURN_DURATION);
                totalRuntime += ANIMAL_TURN_DURATION;
                LeanTween.delayedCall( gameObject, totalRuntime, () => 
				{
                    // Transition to idle pose 					
					if( animalAnim != null && animalAnim[ AnimalConfig.instance.HeroPose] != null)
					{
						animalAnim.Play( AnimalConfig.instance.HeroPoseIntro);				
                    }
                });
                totalRuntime += ANIMAL_TURN_DURATION;

                LeanTween.delayedCall( gameObject, totalRuntime, () => 
				{
                    float transitionDuration = UNLOCK_TEXT_DELAY;

                    // Transition camera to animal view 
                    if ( _worldCamera != null)
                    {                    
						// The fly-in lasts 0.25 s, taking UNLOCK_TEXT_DELAY as its duration.
						LeanTween.move( _worldCamera.gameObject, cameraEndPos, transitionDuration);
						LeanTween.rotate( _worldCamera.gameObject, cameraEndRotEuler, transitionDuration);
                    }
					
					// Rotate animal towards camera
					if( ac != null)
					{
						// The earlier rotateY set yaw only. This full rotate also applies the
						// pitch from LookRotation, which is why pitch and roll are zeroed again at
						// the end.
						LeanTween.rotate( ac.gameObject, animalEndRotGroundEuler, transitionDuration);
					}

					// Transition background into view
					LeanTween.delayedCall( gameObject, UNLOCK_BACKGROUND_ENTER_DELAY, () => 
					{
							if( UnlockBackground != null)
							{
							// This tween starts 0.08 s into the fly-in and lasts 0.17 s, so the
							// background lands 0.65 s in. The effect is switched on only once the
							// background is in place.
							LeanTween.moveLocal( UnlockBackground, Vector3.zero, UNLOCK_BACKGROUND_ENTER_DURATION)
                                .setOnComplete( () => {
                                    if( AnimalUnlockEffect != null)
                                    {                                        
                                        AnimalUnlockEffect.gameObject.SetActive( true);
                                    }
                                });
							LeanTween.rotateZ( UnlockBackground, 0f, UNLOCK_BACKGROUND_ENTER_DURATION);							
						}

                        if( BlobShadow != null)
                        {
                            LeanTween.scale( BlobShadow.gameObject, Vector3.one, UNLOCK_BACKGROUND_ENTER_DURATION);
                        }
                    });
                });

                totalRuntime += UNLOCK_TEXT_DELAY ;
                // Fires at 0.65 s, after the background has landed. The caption follows another
                // 0.25 s later.
                LeanTween.delayedCall( gameObject, totalRuntime, () => 
				{
					LeanTween.delayedCall( gameObject, UNLOCK_TEXT_DELAY, () =>
					{
						// Show unlock text 
						if( !string.IsNullOrEmpty( unlockText))
						{
							ShowUnlockText( unlockText, UNLOCK_TEXT_ENTER_DURATION);
                        }
                    });

                    // Play hero pose animation 					
					if( animalAnim != null && animalAnim[ AnimalConfig.instance.HeroPose] != null)
					{
						AnimationClip intro = animalAnim[AnimalConfig.instance.HeroPose].clip;
						if (intro != null) {
							// The speed is scaled so the clip spans UNLOCK_SCREEN_DURATION. A 1.5
							// s clip plays at 0.5 and a 6 s clip plays at 2, so either ends as the
							// zoom-out starts.
							float newSpeed = intro.length / UNLOCK_SCREEN_DURATION;
							animalAnim [AnimalConfig.instance.HeroPose].speed = newSpeed;
							animalAnim.Play( AnimalConfig.instance.HeroPose);
						}
                    }
                });

                // Fires 3.65 s in and reverses the fly-in to the captured start position and
                // rotation.
                totalRuntime += UNLOCK_SCREEN_DURATION;
                LeanTween.delayedCall( gameObject, totalRuntime, () => 
				{
						
					// Zoom camera out 
					if( _worldCamera != null)
					{						
						LeanTween.move( _worldCamera.gameObject, cameraStartPos, UNLOCK_ZOOM_OUT_DURATION);
						LeanTween.rotate( _worldCamera.gameObject, cameraStartRot.eulerAngles, UNLOCK_ZOOM_OUT_DURATION);
                    }

					// Transition background off screen
					if( UnlockBackground != null)
					{
						LeanTween.moveLocal( UnlockBackground, -backgroundStartPos, UNLOCK_ZOOM_OUT_DURATION);
						LeanTween.rotateZ( UnlockBackground, UNLOCK_BACKGROUND_EXIT_Z_ROTATION, UNLOCK_ZOOM_OUT_DURATION);
					}
                    if( BlobShadow != null)
                    {
                        LeanTween.scale( BlobShadow.gameObject, Vector3.zero, UNLOCK_ZOOM_OUT_DURATION);
                    }

					// Play hero pose end animation 					
					if( animalAnim != null && animalAnim[ AnimalConfig.instance.HeroPoseEnd] != null)
					{
						animalAnim.Play( AnimalConfig.instance.HeroPoseEnd);						
					}

					if( ac != null)
					{
						// Zeroes the pitch and roll added by the earlier full rotate, leaving only
						// yaw as the sequence ends.
						LeanTween.rotateX( ac.gameObject, 0, UNLOCK_ZOOM_OUT_DURATION);
						LeanTween.rotateZ( ac.gameObject, 0, UNLOCK_ZOOM_OUT_DURATION);
					}
                });

                totalRuntime += UNLOCK_ZOOM_OUT_DURATION;
                LeanTween.delayedCall( gameObject, totalRuntime, () => 
				{
                    PostSequenceCleanup();						
				});
			}
		}

        return totalRuntime;
    }

    /// <summary>
    /// Runs after the sequence and again from OnDestroy, so each step checks for null and nulls its
    /// field, which lets it run twice. The unlock camera is destroyed here; a second unlock on this
    /// popup makes a new one.
    /// </summary>
    void PostSequenceCleanup()
    {
        if( BlobShadow != null  && UnlockBackground != null)
        {
            // The shadow goes back under the background so it does not stay attached to the
            // animal.
            BlobShadow.transform.SetParent( UnlockBackground.transform);
        }

        if( _worldAnimalMesh != null)
        {
            Destroy( _worldAnimalMesh.gameObject);
            _worldAnimalMesh = null;
        }

        if( _animalMesh != null)
        {
		    // Sets the mesh to the World layer, whatever layer it had before the sequence.
		    _animalMesh.gameObject.layer = LayerMask.NameToLayer( "World");
        }
		
        if( _animalUnlockCamera != null)
        {
            Destroy( _animalUnlockCamera.gameObject);
            _animalUnlockCamera = null;
        }
    }
	
    private void OnDestroy()
    {
        PostSequenceCleanup();
    }

	void ShowUnlockText( string objectName, float duration)
	{
		if( UnlockTextPopup != null)
		{
			var startPos = UnlockTextPopup.transform.localPosition;
			var originalPos = startPos;
			// The caption starts 250 units to the right of its current local position and slides
			// back to it.
			startPos += new Vector3(250, 0, 0);	
   
			UnlockTextPopup.transform.localPosition = startPos;
			UnlockTextPopup.gameObject.SetActive( true);
			UnlockTextPopup.text = Localizer.Key( "animal_unlock", objectName);

			// setEase applies to this slide-in only; the drift started on completion uses its own
			// default ease.
			LeanTween.moveLocal( UnlockTextPopup.gameObject, originalPos, duration)
				.setOnComplete( () => {
					// Example: 3 - 0.25 - 0.15 = 2.6 s of slow drift 10 units left. Starting at
					// 1.05 s, the drift ends at 3.65 s, just as the zoom-out begins.
					var endTime = UNLOCK_SCREEN_DURATION - UNLOCK_TEXT_DELAY - duration;
					var endPosition = originalPos + new Vector3( -10, 0, 0);
					LeanTween.moveLocal( UnlockTextPopup.gameObject, endPosition, endTime);
				}).setEase( LeanTweenType.easeOutSine);
		}
	}

    void ApplyColor( string animalName)
    {
		if( !string.IsNullOrEmpty( animalName))
		{
			// Nothing is tinted when the name is empty or AnimalConfig returns no data for it.
			var data = AnimalConfig.instance.GetAnimal( animalName);
            if( data != null)
            {
		        var			color     = data.UnlockBackgroundColor;
                var         rawImage  = UnlockBackground.GetComponent<RawImage>();
                if( rawImage != null)
                {                                            
                    var material  = rawImage.material;
                    if( material != null)
                    {
                        // The material is copied before tinting so the shared material, and any
                        // other image using it, keeps its colour. Each call copies whatever
                        // material the image currently holds.
                        var     newMaterial  = Instantiate( material);
                        if( newMaterial != null)
                        {
                            rawImage.material        = newMaterial;
                            newMaterial.SetColor( "_Color", color);
                        }
                    }			
                }

                if( AnimalUnlockEffect != null)
                {
                    // Only direct children of the effect are visited. Each particle system takes
                    // the background colour but keeps its own start alpha.
                    foreach( Transform child in AnimalUnlockEffect.transform)
                    {
                        var particleSystem = child.GetComponent<ParticleSystem>();
                        if( particleSystem != null)
                        {
                            Color col = color;
                            col.a = particleSystem.main.startColor.color.a;
                            // The main module is a struct, so it is copied into a local before
                            // startColor is set. C# does not allow assigning a member of a struct
                            // returned by a property.
                            var main = particleSystem.main;
                            main.startColor = col;
                        }
                    }
                }
            }
        }
    }

}
