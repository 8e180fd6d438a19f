/*
 * Builds a small 3D scene for a dialog and renders it off-screen into the RawImage on the same
 * object. On enable it sets up the scene camera, spawns a light rig and an effects prefab, and
 * sizes a render texture to the image's aspect ratio. It then sets the orthographic size, places
 * the camera and picks a scene from DialogType. Each scene loads its animals through AssetLoader
 * callbacks, parents them under this transform on the DialogScene layer, starts their animations
 * and then invokes SceneLoaded. OnDisable removes every child except the one named SceneCam and
 * frees the texture. OnDestroy also destroys the camera, light rig and effects.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BaseDialogSceneController : MonoBehaviour {

	public Camera 		SceneCam;
	public GameObject 	BasicLightRigRef;
	protected GameObject _lightRig;
	public GameObject	BasicEffectsRef;
	protected GameObject _effects;
	/// <summary>
	/// With an overlay canvas, or a canvas that has no world camera, this is a reference value used
	/// to scale with the screen height. Otherwise it is used directly as the orthographic size.
	/// </summary>
	public float		OrthoCamSize	= 5;			// default
	/// <summary>
	/// Applied as the camera's local position after scaling. The scene methods place objects around
	/// x = -200 so they sit in front of this default.
	/// </summary>
	public Vector3		CamPos			= new Vector3(-200,0,0);// default
	/// <summary>
	/// Selects the scene in displayScene. "connect" also shrinks the camera size on tall screens,
	/// and showHats only returns true for "pregame".
	/// </summary>
	public string		DialogType;

	protected RawImage 	_rawImage;
	/// <summary>
	/// Created in initRenderTexture and freed in both OnDisable and OnDestroy.
	/// </summary>
	protected RenderTexture _renderTexture;

	// scene was loaded event
	public readonly LANVANIAEvent SceneLoaded = new LANVANIAEvent();

	/// <summary>
	/// Never reset, so scaleCamSize runs at most once per instance, even across repeated enables.
	/// </summary>
	private bool			_camScaled		= false;

	/// <summary>
	/// The list holds spawned objects in the order their loads finished, not the order of the
	/// requested names.
	/// </summary>
	public delegate void SpawnCB(List<GameObject> spawn);

	//-------------------------------------------------------------------------/
	// MonoBehaviour Messages
	//-------------------------------------------------------------------------/
	public virtual void OnEnable() {
		// Runs on every enable. OnDisable undoes most of this, so each enable rebuilds the scene.
		initScene();
	}

	//-------------------------------------------------------------------------/
	private void initScene() {
		_rawImage = GetComponent<RawImage>();
		// Without a camera or a RawImage nothing is spawned and SceneLoaded is never invoked.
		if(SceneCam != null && _rawImage != null) {
			SceneCam.gameObject.SetActive(true);
			// An event mask of zero stops the camera from sending mouse events. HDR, MSAA and
			// occlusion culling are turned off for the small off-screen render.
			SceneCam.eventMask	= 0;
			SceneCam.allowHDR	= false;
			SceneCam.allowMSAA	= false;
			SceneCam.useOcclusionCulling= false;

			// light rig
			if(BasicLightRigRef != null) {
				// spawnLightRig only instantiates the prefab, which is why the same method is
				// reused for the effects.
				_lightRig = spawnLightRig(BasicLightRigRef);
				if(_lightRig != null) {
					_lightRig.transform.SetParent(transform);
					_lightRig.transform.localRotation	= Quaternion.Euler(new Vector3(0,240,0));
				}
			}
			// effects
			if(BasicEffectsRef != null) {
				_effects= spawnLightRig(BasicEffectsRef);
				if(_effects != null) {
					_effects.transform.SetParent(transform);
				}
			}

			// The texture is created and assigned before displayScene, so spawned objects render
			// into the image from their first frame.
			initRenderTexture();
			scaleCamSize();
			SceneCam.transform.localPosition= CamPos;
			displayScene();
		}
	}

	protected void scaleCamSize() {
		if(SceneCam != null && !_camScaled) 
		{
			_camScaled = true;
			// set canvas
			var canvas = GetComponentInParent<Canvas>();
			// Overlay canvases and canvases with no world camera take the screen-relative size.
			// Camera or world-space canvases with a camera take the fixed size.
			if(canvas != null && (canvas.renderMode == RenderMode.ScreenSpaceOverlay || ((canvas.renderMode == RenderMode.ScreenSpaceCamera || canvas.renderMode == RenderMode.WorldSpace) && canvas.worldCamera == null))) {
				// Example: with OrthoCamSize 5, pixelsPerUnit is 1136 / 5 = 227.2. A 1136-pixel
				// screen then gives size 5, and a 2272-pixel screen gives 10.
				float pixelsPerUnit 	= 1136f / OrthoCamSize;
				float screenSize 		= Screen.height / pixelsPerUnit;
				SceneCam.orthographicSize	= screenSize;
			}
			else
			{
				if( (DialogType=="connect") && DeviceManager.IsTallScreenRatio() )
				{
					// This changes the field itself. The _camScaled guard keeps the 0.8 factor
					// from being applied twice on one instance.
					OrthoCamSize *= 0.8f;
				}
				SceneCam.orthographicSize	= OrthoCamSize;
			}
		}
	}

	protected void initRenderTexture() {
		if(SceneCam != null && _rawImage != null) {
			RectTransform fullScreenRT = _rawImage.GetComponent<RectTransform>();
			if(fullScreenRT != null) {
				// Height over width of the image rect. Example: an 800x600 rect gives 0.75, so the
				// texture is 1024x768, or 512x384 with half-size render textures.
				float ratio					= fullScreenRT.rect.size.y / fullScreenRT.rect.size.x;
				float size					= 1024f;
				if(QualityConfig.Current.HalfRenderTextures == true)
					size					= 512f;
				_renderTexture				= Util.NewRenderTexture((int)size, (int)(size * ratio), true);
			}
			// Runs even when no RectTransform is found, in which case _renderTexture keeps its
			// current value.
			_rawImage.texture				= _renderTexture;
			SceneCam.targetTexture			= _renderTexture;
		}
	}

	// -----------------------------------------------------------------------/
	protected virtual void displayScene() {
		// An unknown type only logs an error, so nothing is spawned and SceneLoaded is not
		// invoked.
		switch(DialogType)
		{
			case("visitpark")	: visitYourPark(); 		break;
			case("playmore")	: playMoreLevels();		break;
			case("nolives")		: noLives();			break;
			case("connect")		: connectPanel();		break;
			case("rateus")		: rateUs();				break;
			case("connectbenefits")	: connectBenefits();break;
			case("connectthanks")	: connectThanks();	break;
			case("endofcontent")	: endOfContent();	break;
			case("reminder")		: notificationReminder();	break;
			case("piggybank")		: piggyBank();	break;
			default:	Log.Error(this, "Unknown dialog type.");break;
		}
	}

	#region Dialog Scenes
	//---------------------------------------------------------------------/
	private void visitYourPark() {

		// The animals are spawned at the origin and moved to trans.pos only after VisitYourParks
		// is called. All four end up at the same position.
		PRSTransform animTrans	= new PRSTransform(new Vector3(0,0,0), Quaternion.Euler(new Vector3(0,180,0)), Vector3.one);
		PRSTransform trans		= new PRSTransform(new Vector3(-200,0,0), Quaternion.Euler(new Vector3(0,180,0)), Vector3.one);

		string[] animalNames = new string[]{ "animalLion", "animalGorilla", "animalCrocodile", "animalRhino"};

		loadMapAnimalsFromList(animalNames, animTrans, delegate(List<GameObject> animals) {
			for(int i=0; i<animals.Count; i++) {
				if(animals[i] != null) {
					if(animals[i].GetComponent<AnimalController>() != null) {
						animals[i].GetComponent<AnimalController>().VisitYourParks();
						animals[i].transform.localPosition	= trans.pos;
					}
				}
			}
			// Invoked once all four animals have been spawned and set up.
			SceneLoaded.Invoke();
		});
	}

	//---------------------------------------------------------------------/
	private void connectBenefits() {

		PRSTransform trans		= new PRSTransform(new Vector3(-200,0,0), Quaternion.Euler(new Vector3(0,180,0)), Vector3.one);

		string[] animalNames = new string[]{ "animalTiger"};

		loadMapAnimalsFromList(animalNames, trans, delegate(List<GameObject> animals) {
			for(int i=0; i<animals.Count; i++) {
				if(animals[i] != null) {
					if(animals[i].GetComponent<AnimalController>() != null) {
						animals[i].GetComponent<AnimalController>().PlayAnim(AnimalConfig.instance.DialogConnect);
					}
				}
			}
			SceneLoaded.Invoke();
		});
	}

	//---------------------------------------------------------------------/
	private void notificationReminder() {

		PRSTransform trans		= new PRSTransform(new Vector3(-200,-0.15f,0), Quaternion.Euler(new Vector3(0,160,0)), Vector3.one * 0.27f);

		string[] animalNames = new string[]{ "animalElephant"};

		loadMapAnimalsFromList(animalNames, trans, delegate(List<GameObject> animals) {
			for(int i=0; i<animals.Count; i++) {
				if(animals[i] != null) {
					if(animals[i].GetComponent<AnimalController>() != null) {
						animals[i].GetComponent<AnimalController>().PlayAnim(AnimalConfig.instance.SafariDialogIdle);
					}
				}
			}
			SceneLoaded.Invoke();
		});
	}

	//---------------------------------------------------------------------/
	private void connectThanks() {

		PRSTransform trans		= new PRSTransform(new Vector3(-200,-0.1f,0), Quaternion.Euler(new Vector3(0,180,0)), Vector3.one * 0.20f);

		string[] animalNames = new string[]{ "animalTiger"};

		loadMapAnimalsFromList(animalNames, trans, delegate(List<GameObject> animals) {
			for(int i=0; i<animals.Count; i++) {
				if(animals[i] != null) {
					if(animals[i].GetComponent<AnimalController>() != null) {
						animals[i].GetComponent<AnimalController>().ThanksForConnecting();
					}
				}
			}
			SceneLoaded.Invoke();
		});

		// Loaded synchronously from Resources rather than through AssetLoader. It sits at z = 1
		// relative to this transform, alongside the tiger.
		GameObject effectsRef = Resources.Load("Prefabs/SocialLoginThanksEffects") as GameObject;
		if(effectsRef != null) {
			GameObject effects = GameObject.Instantiate(effectsRef) as GameObject;
			if(effects != null) {
				effects.transform.SetParent(transform);
				effects.transform.localScale	= Vector3.one;
				effects.transform.localPosition	= new Vector3(-200,0,1);
			}
		}
	}

	//---------------------------------------------------------------------/
	private void endOfContent() {

		PRSTransform trans		= new PRSTransform(new Vector3(-200,-0.1f,0), Quaternion.Euler(new Vector3(0,180,0)), Vector3.one);

		string[] animalNames = new string[]{ "animalGorilla"};

		loadMapAnimalsFromList(animalNames, trans, delegate(List<GameObject> animals) {
			for(int i=0; i<animals.Count; i++) {
				if(animals[i] != null) {
					if(animals[i].GetComponent<AnimalController>() != null) {
						animals[i].GetComponent<AnimalController>().EndOfContentAnim();
					}
				}
			}
			SceneLoaded.Invoke();
		});
	}

	//---------------------------------------------------------------------/
	private void piggyBank() {

		PRSTransform trans		= new PRSTransform(new Vector3(-200.6f,-0.1f,0), Quaternion.Euler(new Vector3(0,180,0)), Vector3.one);

		string[] animalNames = new string[]{ "animalPig"};

		loadMapAnimalsFromList(animalNames, trans, delegate(List<GameObject> animals) {
			// The pig gets no animation call. The callback only signals that loading is done.
			SceneLoaded.Invoke();
		});
	}

	//---------------------------------------------------------------------/
	private void playMoreLevels() {
		
		PRSTransform trans		= new PRSTransform(new Vector3(-200,0,0), Quaternion.Euler(new Vector3(0,180,0)), Vector3.one);

		string[] animalNames = new string[]{ "animalLion", "animalGiraffe", "animalRhino"};

		loadMapAnimalsFromList(animalNames, trans, delegate(List<GameObject> animals) {
			for(int i=0; i<animals.Count; i++) {
				if(animals[i] != null) {
					if(animals[i].GetComponent<AnimalController>() != null) {
						animals[i].GetComponent<AnimalController>().PlayMoreAnim();
					}
				}
			}
			SceneLoaded.Invoke();
		});

		// Sets world rotation, not local rotation, so the result depends on this object's own
		// rotation.
		AssetLoader.Spawn<AssetLoader>(gameObject, "magicLeaf.prefab", delegate(GameObject go) {						// magic leaf animation scene
			if(go!=null) 
			{
				Util.SetLayerAll(go, LayerMask.NameToLayer("DialogScene"));
				go.transform.SetParent(transform);
				go.transform.transform.localPosition	= new Vector3(-200,0,0);
				go.transform.transform.rotation			= Quaternion.Euler(new Vector3(0,180,0));
			}
		});

		AssetLoader.Spawn<AssetLoader>(gameObject, "magicLeafEffects.prefab", delegate(GameObject go) {				// effects for magic leaf
			if(go!=null) 
			{
				Util.SetLayerAll(go, LayerMask.NameToLayer("DialogScene"));
				go.transform.SetParent(transform);
				go.transform.transform.localPosition	= new Vector3(-200,0,0);
				go.transform.transform.rotation			= Quaternion.Euler(new Vector3(0,0,0));
				go.transform.transform.localScale		= new Vector3(0.33f,0.33f,0.33f);
			}
		});
	}

	//---------------------------------------------------------------------/
	private void noLives() {
		// Board animals are scaled by 100 here, and by 1000 in connectPanel and rateUs.
		PRSTransform trans		= new PRSTransform(new Vector3(-200,0,0), Quaternion.Euler(new Vector3(0,180,0)), (new Vector3(100,100,100) ) );

		string[] animalNames = new string[]{ "panda"};

		loadBoardAnimalsFromList(animalNames, trans, delegate(List<GameObject> animals) {
			for(int i=0; i<animals.Count; i++) {
				// Expects an Animator somewhere under each spawned object. Loading by name does
				// not check this.
				animals[i].GetComponentInChildren<Animator>().Play("AskForLives");
			}
			SceneLoaded.Invoke();
		});
	}

	//---------------------------------------------------------------------/
	private void connectPanel() {

		PRSTransform trans		= new PRSTransform(new Vector3(-200,0,0), Quaternion.Euler(new Vector3(0,180,0)), (new Vector3(1000,1000,1000) ) );

		string[] animalNames = new string[]{ "parakeet_social"};

		loadBoardAnimalsFromList(animalNames, trans, delegate(List<GameObject> animals) {
			for(int i=0; i<animals.Count; i++) {
				// Looks for the Animator on the root object only, unlike noLives and rateUs.
				animals[i].GetComponent<Animator>().Play("DialogSocial01");
			}
			SceneLoaded.Invoke();
		});
	}

	//---------------------------------------------------------------------/
	private void rateUs() {

		PRSTransform trans		= new PRSTransform(new Vector3(-200,0,0), Quaternion.Euler(new Vector3(0,180,0)), (new Vector3(1000,1000,1000) ) );

		string[] animalNames = new string[]{ "baby_penguin", "baby_penguin", "baby_penguin", "baby_penguin", "baby_penguin"};

		loadBoardAnimalsFromList(animalNames, trans, delegate(List<GameObject> animals) {
			for(int i=0; i<animals.Count; i++) {
				// Plays RateAppIdle01 through RateAppIdle05 by list index. Because the list is in
				// load-completion order, which penguin gets which clip can vary.
				animals[i].GetComponentInChildren<Animator>().Play("RateAppIdle0"+(i+1));
			}
			SceneLoaded.Invoke();
		});
	}
	#endregion

	//---------------------------------------------------------------------/
	protected GameObject spawnLightRig(GameObject prefab) {
		// Returns null and logs a warning when no prefab is given.
		GameObject spawned 	= null;
		if(prefab != null) {
			spawned	= GameObject.Instantiate(prefab) as GameObject;
		} else {
			Log.Warning(this,"Dialog scene light rig prefab not attached!");
		}
		return spawned;
	}

	//----------------------------------------------------------------------/
	protected void loadMapAnimalsFromList(string[] animalNames, PRSTransform trans, SpawnCB cb) {
		// Empty names, unknown animals and animals without a prefab are skipped, but the count is
		// still compared to the full array length. If any name is skipped, the callback never
		// runs.
		if(animalNames != null)
		{
			List<GameObject> returnObjs = new List<GameObject>();
			for(int i=0; i<animalNames.Length; i++) 
			{
				var animalName = animalNames[i];
				if (!string.IsNullOrEmpty(animalName))
				{
					AnimalData animalData = AnimalConfig.instance.GetAnimal(animalName);
					if (animalData != null)
					{
						if (!string.IsNullOrEmpty(animalData.PrefabName))
						{
							AssetLoader.Spawn<AssetLoader>(gameObject, animalData.PrefabName, delegate(GameObject animObj)
							{
								// Unity's overloaded null check on this catches the component
								// being destroyed while the asset was loading.
								if (animObj != null && this != null)		// check for destroyed during loading case (busted!)
								{
									var animCtl = animObj.GetComponent<AnimalController>();
									// The layer is set before the AnimalController check. An
									// object without a controller is not parented or counted, so
									// it also keeps cb from firing.
									Util.SetLayerAll(animObj, LayerMask.NameToLayer("DialogScene"));

									if (animCtl != null)
									{
										animCtl.SetOrthographicMaterials();
										animObj.transform.SetParent(transform);
										animObj.transform.localPosition = trans.pos;
										animObj.transform.localRotation = trans.rot;

										animObj.transform.localScale = trans.scale;


										// skins
										string skinName = "hatNone";
										bool markAsNew = false;
										if (showHats())
										{
											skinName = PlayerState.GetFavoriteHat(animalName);
											markAsNew = true;
										}

										animCtl.UpdateAppearance(animalName, skinName, !markAsNew);

										returnObjs.Add(animObj);

										// returnObjs is shared by every load callback, so cb fires
										// once, from whichever load completes last.
										if (returnObjs.Count == animalNames.Length && cb != null)
										{
											cb(returnObjs);
										}
									}
								}
							});
						}
					}
				}
			}
		}
	}

	//----------------------------------------------------------------------/
	private bool showHats()
	{
		bool showHats = false;
		if (DialogType == "pregame")
		{
			showHats = true;
		}
		return showHats;
	}

	//----------------------------------------------------------------------/
	protected void loadBoardAnimalsFromList(string[] animalNames, PRSTransform trans,  SpawnCB cb) {
		// Unlike the map variant, this needs no AnimalController and does not skip empty names
		// before the lookup.
		if(animalNames != null)
		{
			List<GameObject> returnObjs = new List<GameObject>();
			for(int i=0; i<animalNames.Length; i++) 
			{
				var animalData = AnimalConfig.instance.GetAnimal(animalNames[i]);
				if (animalData != null)
				{
					if (!string.IsNullOrEmpty(animalData.PrefabName))
					{
						AssetLoader.Spawn<AssetLoader>(gameObject, animalData.PrefabName,delegate(GameObject animObj)
						{
							if (animObj != null && this != null)		// check for destroyed during loading case (busted!)
							{
								Util.SetLayerAll(animObj, LayerMask.NameToLayer("DialogScene"));

								animObj.transform.SetParent(transform);
								animObj.transform.localPosition = trans.pos;
								animObj.transform.localRotation	= trans.rot;
								animObj.transform.localScale	= trans.scale;

								returnObjs.Add(animObj);

								if (returnObjs.Count == animalNames.Length && cb != null)
									cb(returnObjs);
							}
						});
					}
				}
			}
		}
	}

	/// <summary>
	/// Searches the root first and then the children for an Animator. It plays only a state that
	/// exists on layer 0, so an unknown name does nothing.
	/// </summary>
	protected void playAnim(GameObject animalObj, string animName)
	{
		Animator anim = animalObj.GetComponent<Animator>();
		if ( anim == null )
			anim = animalObj.GetComponentInChildren<Animator>();

		if ( anim != null && animName != string.Empty && anim.HasState(0,Animator.StringToHash(animName)))
		{
			anim.Play(animName);
		}
	}


	public virtual void OnDisable() 
	{
		// Cancels tweens before teardown so none keep running on objects that are about to be
		// destroyed.
		LeanTween.cancel(gameObject);

		// destroy all children except for scene cam
			int i = transform.childCount - 1;
			// Walks the children from last to first and keeps the child named SceneCam so the
			// camera survives for the next enable. The light rig, effects and spawned animals are
			// all removed here.
			while(i>=0)
			{
				if (transform.GetChild(i).name != "SceneCam")
				{
					Destroy(transform.GetChild(i).gameObject);
				}
				i--;
			}

		if (SceneCam != null)
		{
			// Detaches the texture from both the camera and the image before it is freed.
			SceneCam.targetTexture = null;
			SceneCam.gameObject.SetActive(false);
		}
		if (_rawImage != null)
		{
			_rawImage.texture = null;
		}
		Util.FreeRenderTexture(ref _renderTexture);
		// despawn everything we sapwned in..
		AssetLoader.DespawnAll(gameObject);
	}

	public virtual void OnDestroy()
	{
		LeanTween.cancel(gameObject);
		// Frees the texture again in case the object is destroyed without going through OnDisable.
		Util.FreeRenderTexture(ref _renderTexture);

		if (SceneCam != null)
		{
			LeanTween.cancel(SceneCam.gameObject);
			// Also removes the camera that OnDisable deliberately kept.
			Destroy(SceneCam.gameObject);
			SceneCam = null;
		}
		if (_lightRig != null)
		{
			// The light rig is a child, so OnDisable's sweep may already have destroyed it.
			// Unity's null comparison guards this call.
			Destroy(_lightRig);
			_lightRig = null;
		}
		if (_effects != null)
		{
			Destroy(_effects);
			_effects = null;
		}
	}
}
