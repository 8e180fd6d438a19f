/*
 * Shows a hippo obstacle on the board together with the frogs that ride it. On first init it asks
 * AssetLoader for the hippo and for one frog per remaining break. Each load callback calls
 * CheckAnimalsLoaded, which, once the hippo and enough frogs exist, schedules spawnFrogs so the
 * frogs appear no earlier than FrogDelaySeconds after init. Each Break leads to JumpToLilyPad,
 * which sends the frog at _frogIndex to the scene's next lily pad and startles the others, then
 * shakes the hippo or, with no breaks left, submerges it. OnDespawned clears this state so a
 * pooled view can be initialized again.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class to manage the hippo's scene-specific nuances 
/// </summary>
public class HippoView : LargeObstacleView
{
	/// <summary>
	/// All three model properties below return this one field, seen as the base types they need.
	/// </summary>
	public HippoModel MyHippoModel;
    private List<HippoFrogCreature> _frogs = new List<HippoFrogCreature>();
    /// <summary>
    /// Picks the frog that leaves on the next JumpToLilyPad; it rises by one on each call and is
    /// reset only in InitFromBlockModel.
    /// </summary>
    private int _frogIndex;

    protected HippoCreature MyCreature;
    protected bool _initialized;

    private HippoSceneView _sceneView;

    /// <summary>
    /// Guards CheckAnimalsLoaded so spawnFrogs is scheduled at most once per init.
    /// </summary>
    private bool _haveFrogsBeenSpawned;

    /// <summary>
    /// Stays true for 1.5 seconds after a shaking break, so a quick second break does not stack
    /// another shake effect.
    /// </summary>
    private bool _isShaking;

    protected EffectController _idleEffect;

    /// <summary>
    /// Time of the first init, used to subtract loading time from the frog delay.
    /// </summary>
    [System.NonSerialized]
    private float _initTime;

    #region LargeObstacleView Overrides
    public override BlockModel Model
    {
        get
        {
            return MyHippoModel;
        }
        set
        {
            // A model of another type becomes null through the as cast.
            MyHippoModel = value as HippoModel;
        }
    }

    protected override LayeredBlockModel LayeredBlock
    {
        get
        {
            return MyHippoModel;
        }
    }

    protected override LargeObstacleModel LargeObstacle
    {
        get
        {
            return MyHippoModel;
        }
    }

    public override void InitFromBlockModel(BlockModel bm)
    {
        // Later calls do nothing until OnDespawned clears the flag.
        if ( _initialized == false )
        {
			_initialized = true;
            // Recorded before anything is spawned, so the frog delay includes the time spent
            // loading.
            _initTime = Time.time;
            MyHippoModel = bm as HippoModel;
			base.InitFromBlockModel(bm);
        
            InGameView inGameView = BoardUtil.InGameView;

            if ( inGameView != null )
            {
                GameObject activeScene = inGameView.SceneChooser.ActiveScene;

                if ( activeScene != null )
                {
                    // Without a HippoSceneView, JumpToLilyPad does nothing and the water and jump
                    // depths fall back to 0.
                    _sceneView = activeScene.GetComponent<HippoSceneView>();
                }
            }

			// In the level editor no hippo or frogs are spawned, and the view keeps only what the
			// base class set up.
			if ( LevelEditor.LevelEditorController.Active == false )
			{
				_frogs.Clear();
				_frogIndex = 0;

				// GetAnimalName is virtual, so a subclass can spawn a different creature with the
				// same frog setup.
				string prefabName = AnimalConfig.instance.GetAnimalPrefabName(GetAnimalName());
				AssetLoader.Spawn<BoardAnimalLoader>(this.gameObject, prefabName, AnimalLoaded);

				// One frog is requested per break the obstacle has at this point, so three breaks
				// give three frog spawns.
				prefabName = AnimalConfig.instance.GetAnimalPrefabName("frog");

				//Spawn the frogs as well.
				for (int i = 0; i < LargeObstacle.Breaks; i++)
				{
					AssetLoader.Spawn<BoardAnimalLoader>(this.gameObject, prefabName, frogLoaded);
				}
			}
        }
    }

    protected virtual string GetAnimalName()
    {
        return "hippo";
    }

    //Break the hippo, after delay (in seconds)
    public override void Break(float delay)
    {
        // When no breaks remain, a delay of at least one second is cut by one second so the final
        // break comes sooner: 1.5 becomes 0.5, while 0.8 stays 0.8.
        if (LargeObstacle.Breaks <= 0 && delay >= 1)
        {
            delay -= 1;
        }

        if (delay > 0)
        {
            // OnDespawned cancels this pending call.
            Util.Invoke(this, JumpToLilyPad, delay);
        }
        else
        {
            JumpToLilyPad();
        }
    }
    #endregion

    private void AnimalLoaded(GameObject animalObj)
    {
        if (animalObj != null)
        {
            // The component is added when the prefab lacks it, so the rest of the setup always has
            // a HippoCreature.
            MyCreature = animalObj.GetComponent<HippoCreature>();
            if ( MyCreature == null )
            {
                MyCreature = animalObj.AddComponent<HippoCreature>();
            }

            MyCreature.gameObject.transform.SetParent(this.transform);

			MyCreature.SetSortingLayer("Background", 1);

			//Set this so that frogs can get placed definintively behind the hippo
			float orig_z_position = BoardUtil.GetSpriteLayerOffset("Background");
			
			// The hippo starts one unit past the background layer's z offset and later tweens to
			// one unit before it, so an offset of 10 takes it from 11 to 9.
			setPos(orig_z_position + 1);

			setRotation();

            if (MyCreature != null)
            {
                // The underwater effect follows the hippo while it waits under water; it is
                // destroyed, with a warp at the hippo, only after both HippoEmergeDelay and
                // HippoEmergeBreakDelay have passed.
                EffectController underwaterEffect = CreateUnderwaterEffect();
                MyCreature.PlayAnimation(HippoCreature.CreatureAnimations.SubmergeIdle);

                LeanTween.delayedCall(this.gameObject, GameConfig.instance.Board.HippoEmergeDelay, delegate ()
                {
                    if (underwaterEffect != null)
                    {
                        LeanTween.delayedCall(gameObject, GameConfig.instance.Board.HippoEmergeBreakDelay, () =>
                        {
                            float intensity = GameConfig.instance.Board.HippoWarpIntensity;
						    float warpRange = GameConfig.instance.Board.HippoWarpRange;
						    float warpDur = GameConfig.instance.Board.HippoWarpDuration;
						    ParticleManager.instance.SetUpBounceWarpFX(MyCreature.transform.position, intensity,warpRange,warpDur,0);

						    Destroy (underwaterEffect.gameObject);
                        });
                    }

					// Starts half a second into the emerge and takes 1.5 seconds.
					LeanTween.moveLocalZ(MyCreature.gameObject, orig_z_position - 1,1.5f).setDelay(0.5f);
                    SoundManager.PlaySFX("hippo_emerge", 0.55f);
                    MyCreature.PlayAnimation(HippoCreature.CreatureAnimations.Reveal);

                    //Create the effect that happens when the hippo exits the water
                    CreateEmergeEffect();
                    // The idle effect is kept so the final submerge can stop it and despawn or
                    // destroy can remove it.
                    CreateIdleEffect();
                });
            }

			//disable all our sprites so we don't see them anymore
			SpriteRenderer[] sr = transform.GetComponentsInChildren<SpriteRenderer>();
			
			// The hippo is already a child here, so its sprites are cleared too; only objects
			// whose names contain hippobubble keep their sprite.
			if(sr != null){
                for (int i = 0; i < sr.Length; i++)
                {
                    if (!sr[i].gameObject.name.Contains("hippobubble"))
                    {
                        sr[i].sprite = null;
                    }
                }
			}

            // The hippo may arrive before or after the frogs, so both load callbacks make this
            // check.
            CheckAnimalsLoaded();
        }      
    }

    protected virtual void CreateIdleEffect()
    {
        if (MyCreature != null)
        {
            _idleEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.HippoIdleEffect, MyCreature.transform.position, default(Quaternion));
        }
    }

    protected virtual void CreateEmergeEffect()
    {
        if (MyCreature != null)
        {
            Vector3 localPosition = MyCreature.transform.position;
            // The emerge effect is placed 1.5 units lower in z than the hippo.
            localPosition.z = localPosition.z - 1.5f;
            ParticleManager.instance.CreateEffect(ParticleManager.instance.HippoEmergeEffect, localPosition, default(Quaternion));
        }
    }

    protected virtual EffectController CreateUnderwaterEffect()
    {
        EffectController effectCon = null;
        if (MyCreature != null)
        {
            effectCon = ParticleManager.instance.CreateEffect(ParticleManager.instance.HippoUnderwaterEffect, MyCreature.transform.position, default(Quaternion));
            if (effectCon != null)
            {
                // Parented at local zero so it moves with the hippo; the caller owns the returned
                // effect and destroys it.
                effectCon.transform.SetParent(MyCreature.transform);
                effectCon.transform.localPosition = Vector3.zero;
            }
        }
        return effectCon;
    }

    protected virtual void CreateShakeEffect()
    {
        if (MyCreature != null)
        {
            ParticleManager.instance.CreateEffect(ParticleManager.instance.HippoShakeEffect, MyCreature.transform.position, default(Quaternion));
        }
    }

    protected virtual void CreateSubmergeEffect()
    {
        if (MyCreature != null)
        {
            ParticleManager.instance.CreateEffect(ParticleManager.instance.HippoSubmergeEffect, MyCreature.transform.position, default(Quaternion));
        }
    }

    /// <summary>
    /// Storing spawned frogs for later invocation
    /// </summary>
    /// <param name="frogObject"></param>
    private void frogLoaded(GameObject frogObject)
    {
        if (frogObject != null)
        {
            HippoFrogCreature froggy = frogObject.GetComponent<HippoFrogCreature>();
            if ( froggy == null )
            {
                froggy = frogObject.AddComponent<HippoFrogCreature>();
            }

            if (froggy != null)
            {
                // Frogs are stored in load order, and that order decides which one leaves on each
                // break.
                _frogs.Add(froggy);
                froggy.LandingScale = GameConfig.instance.Board.FrogLandingScale;
                froggy.WaterLevelY = GetWaterLevelY();
				froggy.transform.localEulerAngles = new Vector3(0, 180, 0);

                //Have the frog auto-destroy itself when it finishes flying away
                froggy.WillAutoDestroy = true;

                // Kept hidden until spawnFrogs places it on the hippo.
                froggy.gameObject.SetActive(false);

                CheckAnimalsLoaded(); 
            }
        }
    }

    private void CheckAnimalsLoaded()
    {
        //Check to make sure that all of the objects have been loaded into memory and are ready to set up
        if (_haveFrogsBeenSpawned == false && MyCreature != null && _frogs.Count >= LargeObstacle.Breaks)
        {
            _haveFrogsBeenSpawned = true;

            float currentTime = Time.time;
            float difference = currentTime - _initTime;
            // Waits out whatever is left of FrogDelaySeconds since init: with 2 seconds configured
            // and loading done after 0.5, the frogs spawn 1.5 seconds later; after 3 seconds of
            // loading they spawn at once.
            Util.Invoke(this, spawnFrogs, Mathf.Max(0,GameConfig.instance.Board.FrogDelaySeconds - difference));
        }
    }

    /// <summary>
    /// Place the loaded frogs onto the hippo.
    /// </summary>
    private void spawnFrogs()
    {
        //Now put them onto the Hippo
        Vector3[] spawnLocations = GetSpawnLocations(MyCreature.gameObject);

        // GetSpawnLocations returns an empty array when the first locator is missing, and that
        // case falls through to the warning below.
        if (spawnLocations != null && spawnLocations.Length > 0)
        {
            for (int i = 0; i < _frogs.Count; i++)
            {
                HippoFrogCreature froggy = _frogs[i];

                if (froggy != null)
                {
                    // The world position is kept, and the frog follows the hippo until
                    // JumpToLilyPad moves it into the scene.
                    froggy.gameObject.transform.SetParent(MyCreature.transform,true);

                    //Wrap the end destinations
                    Vector3 pos = spawnLocations[i % spawnLocations.Length];
                    // With two locators and three frogs, frog 2 starts at locator 0.
                    froggy.transform.position = pos;

                    //Create the frog revealing sparkles underwater
                    ParticleManager.instance.CreateEffect(ParticleManager.instance.HippoFrogRevealEffect, pos, default(Quaternion));

                    //Set the final post-spawn position
                    Vector3 destPos = new Vector3();
                    Vector3[] frogPositions = GetFrogPositions();
                    // A frog without a matching destination index stays hidden; each lambda
                    // captures its own froggy and destPos because both are declared inside the
                    // loop.
                    if (frogPositions != null && i < frogPositions.Length)
                    {
                        destPos = frogPositions[i];

                        LeanTween.delayedCall(this.gameObject, 0.3f, () =>
                        {
                            froggy.gameObject.SetActive(true);
                            froggy.FlyToHippo(destPos);
                        });
                    }
                }
            }
        }
        else
        {
            Log.Warning(this, "No spawns set up for frogs!  The hippo needs spawner locators.");
        }
    }

	/// <summary>
	/// Each direction adds a z turn of 180, 270, 90 or 0 degrees on top of the shared (90, 180, 0)
	/// base; any other direction leaves the rotation unchanged.
	/// </summary>
	protected virtual void setRotation()
	{
		//Set the height and rotation and orientation based on the direction
		if (LargeObstacle.Direction == BoardModel.Direction.UP)
		{
			MyCreature.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 180)) * Quaternion.Euler(new Vector3(90, 180, 0));
		}
		else if (LargeObstacle.Direction == BoardModel.Direction.LEFT)
		{
			MyCreature.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 270)) * Quaternion.Euler(new Vector3(90, 180, 0));
        }
		else if (LargeObstacle.Direction == BoardModel.Direction.RIGHT)
		{
			MyCreature.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 90)) * Quaternion.Euler(new Vector3(90, 180, 0));
        }
		else if (LargeObstacle.Direction == BoardModel.Direction.DOWN)
		{
			MyCreature.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0)) * Quaternion.Euler(new Vector3(90, 180, 0));
        }
	}

	/// <summary>
	/// Sets a local offset for each direction, then replaces only world z, so x and y come from the
	/// offset and z from the argument.
	/// </summary>
	protected virtual void setPos(float z)
	{
		Transform creatureTransform = MyCreature.transform;
		
		if (LargeObstacle.Direction == BoardModel.Direction.UP)
		{
			creatureTransform.localPosition = new Vector3( -1f, -1f, 0f );
		}
		else if (LargeObstacle.Direction == BoardModel.Direction.LEFT)
		{
			creatureTransform.localPosition = new Vector3( 0f, -1f, 0f );
        }
		else if (LargeObstacle.Direction == BoardModel.Direction.RIGHT)
		{
			creatureTransform.localPosition = new Vector3( -1f, 0f, 0f );
        }
		else if (LargeObstacle.Direction == BoardModel.Direction.DOWN)
		{
			creatureTransform.localPosition = new Vector3( 0f, 0f, 0f );
        }

		creatureTransform.position = new Vector3(creatureTransform.position.x, creatureTransform.position.y, z);
	}

    /// <summary>
    /// Have the hippo jump to the next lilypad
    /// </summary>
    public void JumpToLilyPad()
    {
        // The scene view supplies lily pad and water positions; without it no frog moves and the
        // hippo does not react.
        if (_frogs != null && _sceneView != null)
        {
            for (int i = 0; i < _frogs.Count; i++)
            {
                if ( _frogs[i] != null)
                {
                    if (i == _frogIndex)
                    {
                        //Calculate my end position
                        Vector3 destination = GetLilyPadDestination();

                        // Reparenting to the scene first keeps the leaving frog from following the
                        // hippo's shake or submerge.
                        _frogs[i].gameObject.transform.SetParent(_sceneView.transform);

                        //Fly the end destination
                        float time = GameConfig.instance.Board.FrogLandingSeconds;
                        _frogs[i].FlyAway(destination, time, GetBehindWaterZ());                     
                    }
                    else
                    {
                        // Frogs that have already left ignore Startle through their own flag.
                        _frogs[i].Startle();
                    }
                }
            }

            // Rises on every call, so once it passes the frog count the remaining frogs are only
            // startled.
            _frogIndex++;

            if (MyCreature != null)
            {
                // A positive count makes the hippo shake; zero or less makes it submerge.
                if (LargeObstacle.Breaks > 0)
                {
					SoundManager.PlaySFX("hippo_match_against");

                    MyCreature.PlayAnimation(HippoCreature.CreatureAnimations.Shake);

                    if ( _isShaking == false )
                    {
                        CreateShakeEffect();
                    }

                    _isShaking = true;
                    LeanTween.delayedCall(this.gameObject, 1.5f, () =>
                    {
                        _isShaking = false;
                    });

                    float intensity = GameConfig.instance.Board.HippoWarpIntensity;
					float warpRange = GameConfig.instance.Board.HippoWarpRange;
					float warpDur = GameConfig.instance.Board.HippoWarpDuration;
					ParticleManager.instance.SetUpBounceWarpFX(MyCreature.transform.position, intensity,warpRange,warpDur,0);
                }
                else
                {
			// Sinks the hippo by tweening its local z to 30 over half a second; the submerge
			// effect follows 0.1 seconds later.
			LeanTween.moveLocalZ(MyCreature.gameObject, 30f,0.5f);
                    SoundManager.PlaySFX("hippo_submerge");
                    MyCreature.PlayAnimation(HippoCreature.CreatureAnimations.Submerge);

                    LeanTween.delayedCall(this.gameObject, 0.1f, () =>
                    {
                        CreateSubmergeEffect();
                    });

                    if ( _idleEffect != null )
                    {
                        _idleEffect.StopEffect();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Get the next lily pad that should be destroyed
    /// </summary>
    private Vector3 GetLilyPadDestination()
    {
        // Zero is returned when there is no scene view.
        Vector3 destination = Vector3.zero;

        if ( _sceneView != null )
        {
            destination = _sceneView.GetNextLilyPadDestination();
        }

        return destination;
    }

    private float GetBehindWaterZ()
    {
        float destination = 0;

        if ( _sceneView != null )
        {
            destination = _sceneView.GetJumpIntoWaterPosition().z;
        }

        return destination;
    }

    private float GetWaterLevelY()
    {
        float destination = 0;

        if ( _sceneView != null )
        {
            destination = _sceneView.GetWaterLevelPosition().y;
        }

        return destination;
    }

    public virtual Vector3[] GetFrogPositions()
    {
        Vector3[] positions = null;

        if ( MyCreature != null )
        {
            positions = MyCreature.GetFrogDestinationPositions();
        }

        return positions;
    }

    /// <summary>
    /// Finds a child named FrogLocator_01 anywhere below the hippo, then looks for FrogLocator_02,
    /// 03 and on among that locator's siblings and stops at the first gap. The name is built as
    /// FrogLocator_0 plus the number, so a tenth locator is looked up as FrogLocator_010. It
    /// returns null for a null hippo and an empty array when FrogLocator_01 is missing.
    /// </summary>
    public static Vector3[] GetSpawnLocations(GameObject hippo)
    {
        Vector3[] spawnLocations = null;
        if (hippo != null)
        {
            List<Vector3> spawns = new List<Vector3>();

            //Get the spawn locations for the frogs
            int i = 1;

            //Get the first one
            GameObject locator = Util.FindChildRecursive(hippo, "FrogLocator_0" + i);
            while (locator != null)
            {
                spawns.Add(locator.transform.position);
                i++;
                Transform orig_parent = locator.transform.parent;

                locator = null;

                Transform find_trans = orig_parent.Find("FrogLocator_0" + i);
                if (find_trans != null)
                {
                    locator = find_trans.gameObject;
                }
            }

            spawnLocations = spawns.ToArray();
        }
        return spawnLocations;
    }

    protected override void OnDespawned()
    {
        base.OnDespawned();

        // Pending break and spawn calls are cancelled so they cannot run on a reused view.
        Util.CancelInvoke(this, JumpToLilyPad);
        Util.CancelInvoke(this, spawnFrogs);
        LeanTween.cancel(gameObject);
        _isShaking = false;

        // Only the list is cleared here; AssetLoader.DespawnAll below releases what was spawned
        // under this view.
        _frogs.Clear();

        if ( MyCreature != null )
        {
            LeanTween.cancel(MyCreature.gameObject);
            MyCreature = null;
        }

        MyHippoModel = null;        

        AssetLoader.DespawnAll( gameObject );

        if ( _idleEffect != null )
        {
            Destroy( _idleEffect.gameObject );
        }

        UnregisterForEvents();

        // Clearing both flags lets the next InitFromBlockModel spawn a new hippo and new frogs.
        _initialized = false;
        _haveFrogsBeenSpawned = false;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The idle effect is not parented to this view, so it is destroyed here as well as on
        // despawn.
        if ( _idleEffect != null )
        {
            Destroy( _idleEffect.gameObject );
        }
    }
}
