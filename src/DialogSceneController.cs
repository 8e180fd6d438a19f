/*
 * Builds a small 3D dialog scene and, when a RawImage is supplied, renders it into a RenderTexture
 * shown by that image. InitScene records the game mode and dialog type, becomes the static
 * instance, picks camera projection and loads a dialog park for the mode, then sets up the
 * texture, field of view, light rig and sky clouds. SetParkTransform supplies the park root and
 * scene list, after which displayScene finds the scene named from dialog type and mode and spawns
 * the player animal, level animals and props at their stored transforms and places the camera. The
 * spawns are asynchronous and each raises its event once placed. OnDestroy unloads the park and
 * frees what this controller created.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogSceneController : MonoBehaviour
{
	public MeshTextureUpdater TextureUpdater;
	/// <summary>
	/// Assigned on each InitScene, so the most recently initialised controller is the instance.
	/// </summary>
	public static DialogSceneController instance;
	public Camera SceneCam;
	public GameObject LightRig;

	SafariData 				_parkEntry;
	GameObject				_mapAnimal;
	string					_gameMode;

	[HideInInspector]
	public string		DialogType;
	[HideInInspector]
	public string		SceneName;

	Transform 				_parkTransform;
	DialogScene[]			_dialogScenes;

	SkyClouds				_skyClouds;

	UnityEngine.UI.RawImage	_rawImage;
	RenderTexture			_renderTexture;

	public readonly LANVANIAEvent<GameObject> PlayerAnimalLoadedEvent = new LANVANIAEvent<GameObject>();
	public readonly LANVANIAEvent<GameObject> LevelTypeAnimalLoadedEvent = new LANVANIAEvent<GameObject>();
	public readonly LANVANIAEvent<GameObject> PropLoadedEvent = new LANVANIAEvent<GameObject>();

	public void InitScene(string gameMode, string dialogType, RawImage image = null)
	{
		// Must come before the park loading below, since OnDestroy only unloads the park for the
		// current instance.
		instance = this;

		_rawImage = image;
		_gameMode = gameMode;
		DialogType = dialogType;

		if (SceneCam != null)
		{
			// The "soclose" scene is orthographic and loads no park; all other types use
			// perspective.
			if (DialogType == "soclose")
			{
				SceneCam.orthographic = true;
			}
			else
			{
				SceneCam.orthographic = false;

				// Load Park
				SafariData entry;
				string laneInfo = string.Empty;
				// A game mode missing from this switch leaves laneInfo empty and no park is
				// loaded.
				switch (gameMode)
				{
					case "path":
						laneInfo = "Dialog_path_park";
						break;
					case "race":
						laneInfo = "Dialog_race_park";
						break;
					case "waffle":
						laneInfo = "Dialog_panda_park";
						break;
					case "gold":
						laneInfo = "Dialog_penguin_park";
						break;
					case "hippo":
						laneInfo = "Dialog_frog_park";
						break;
					case "pop":
						laneInfo = "Dialog_parakeet_park";
						break;
				}

				if (!string.IsNullOrEmpty(laneInfo))
				{
					entry = new SafariData("Dialog_Parks", "Dialog_Parks", laneInfo);
					LoadPark(entry);
				}
			}
			
			if (_rawImage != null)
			{
				// Each listed type creates a 512-wide texture with a 24-bit depth buffer, with a
				// height of 403, 300 or 512; "soclose" keeps the camera's field of view since it
				// is orthographic.
				switch (dialogType)
				{
					case "pregame":
						_renderTexture = new RenderTexture(512, 403, 24);
						SceneCam.fieldOfView = GameConfig.instance.Cam.FOVPregamePortrait;
						break;

					case "win":
					case "lose":
						_renderTexture = new RenderTexture(512, 403, 24);
						SceneCam.fieldOfView = GameConfig.instance.Cam.FOVPostgamePortrait;
						break;

					case "nolives":
					case "buylives":
					case "connect":
						_renderTexture = new RenderTexture(512, 300, 24);
						SceneCam.fieldOfView = GameConfig.instance.Cam.FOVPregamePortrait;
						break;

					case "soclose":
						_renderTexture = new RenderTexture(512, 512, 24);
						break;
				}

				_rawImage.texture = _renderTexture;
				SceneCam.targetTexture = _renderTexture;
			
				if (LightRig != null)
				{
					GameObject settingsRig = GameObject.Instantiate(LightRig) as GameObject;

					if (settingsRig != null)
					{
						settingsRig.transform.SetParent(this.transform);
					}
				}

				// The clouds are spawned unparented, which is why OnDestroy destroys them
				// separately.
				GameObject skyCloudsObj = Util.SpawnFromPrefab("Prefabs/SkyClouds", default(Vector3), default(Quaternion));
				if (skyCloudsObj != null)
				{
					_skyClouds = skyCloudsObj.GetComponent<SkyClouds>();
					
					if (_skyClouds != null)
					{
						_skyClouds.CurrentCamera = SceneCam;
						_skyClouds.CloudsHeight = GameConfig.instance.Environment.DialogCloudsHeight;
						_skyClouds.SetCloudsScale(GameConfig.instance.Environment.DialogCloudsScale);
					}
				}
			}
		}
	}
	/// <summary>
	/// Maps some modes to animal names and joins them to the dialog type, for example "win" with
	/// "gold" gives "win_penguin" and "pregame" with "race" gives "pregame_race"; "nolives",
	/// "buylives" and "connect" use the dialog type alone.
	/// </summary>
	private string getSceneName()
	{
		string gameMode = _gameMode;

		switch (gameMode)
		{
			case "gold":
				gameMode = "penguin";
				break;
			case "hippo":
				gameMode = "frog";
				break;
			case "pop":
				gameMode = "parakeet";
				break;
			case "waffle":
				gameMode = "panda";
				break;
		}

		string sceneName = DialogType + "_" + gameMode;
		if (DialogType == "nolives" || DialogType == "buylives" || DialogType == "connect")
		{
			sceneName = DialogType;
		}
		return sceneName;
	}
	/// <summary>
	/// Nothing happens until both the park root and scene list are set; only the first scene whose
	/// name matches is used.
	/// </summary>
	private void displayScene()
	{
		string sceneName = getSceneName();

		if (_parkTransform != null && _dialogScenes != null)
		{
			for (int i = 0; i < _dialogScenes.Length; ++i)
			{
				if (_dialogScenes[i].name == sceneName && _dialogScenes[i].objects != null)
				{
					for (int j = 0; j < _dialogScenes[i].objects.Length; ++j)
					{
						DialogSceneObj obj = _dialogScenes[i].objects[j];
						PRSTransform trans = obj.trans;

						// Object names are matched by substring in this order, so a name holding
						// both "player" and an animal name loads the player animal.
						if (obj.name.Contains("player"))
						{
							LoadPlayerAnimal(trans);
						}
						else if (obj.name.Contains("camera"))
						{
							SceneCam.transform.SetParent(_parkTransform);
							SceneCam.transform.position = trans.pos;
							SceneCam.transform.rotation = trans.rot;
						}
						else if (isBoardAnimal(obj.name))
						{
							LoadLevelTypeAnimal(getAnimalName(obj.name), trans);
						}
						else if (isProp(obj.name))
						{
							LoadProp(objectToPropname(obj.name), trans);
						}						
					}
					break;
				}
			}
		}
	}
	public void SetParkTransform(Transform park, DialogScene[] dialogScenes)
	{
		_parkTransform = park;

		_dialogScenes = dialogScenes;
		
		displayScene();
	}
	public void LoadPark(SafariData entry)
	{
		// Passing the current entry again does nothing; otherwise the current dialog park is
		// unloaded first so only one stays loaded.
		if (entry != null && entry != _parkEntry)
		{
			_parkEntry = entry;

			// Unload current park
			SafariManager.UnloadPark(SafariParkLoadType.DIALOG_SCENE);
			
			// Load new one
			SafariManager.LoadPark(_parkEntry, SafariParkLoadType.DIALOG_SCENE);

			SoundManager.StopSFX("discover_animal");
		}
	}
	public void LoadPlayerAnimal(PRSTransform trans)
	{
		string animalName = PlayerState.GetFavoriteCreature();
		string hatName = PlayerState.GetFavoriteHat(animalName);
		
		// A player animal is spawned only when none is held yet and a favourite creature is set.
		if (_mapAnimal == null && !string.IsNullOrEmpty(animalName))
		{
			AnimalData ad = AnimalConfig.instance.GetAnimal(animalName);

			if (ad != null &&
				!string.IsNullOrEmpty(ad.PrefabName))
			{
				AssetLoader.Spawn<AssetLoader>(this.gameObject, ad.PrefabName, (animObj) =>
				{
					// The load completes later, so the callback is skipped if this controller has
					// been destroyed meanwhile.
					if (animObj != null && this != null)
					{
						_mapAnimal = animObj;
						AnimalController ac = _mapAnimal.GetComponent<AnimalController>();
						
						Util.SetLayerAll(_mapAnimal, LayerMask.NameToLayer("DialogScene"));
						
						if (ac != null)
						{
							ac.Init(animalName, false);
							
							if (!string.IsNullOrEmpty(hatName))
							{
								ac.LoadHat(hatName);
							}
							
							ac.transform.SetParent(_parkTransform);
							ac.transform.position = trans.pos;
							ac.transform.rotation = trans.rot;
							
							switch (DialogType)
							{
								case "pregame":
									ac.PregameIntro();
									break;
							}

							if (TextureUpdater != null)
							{
								if (ServiceManager.SocialService.IsSocialConnected)
								{
									TextureUpdater.gameObject.SetActive(true);
									TextureUpdater.SetImageFromLoader(ServiceManager.SocialService.MyProfile.ImageLoader);
									
									// Places the player's profile picture at a fixed offset from
									// the animal, and hides it when social is not connected.
									TextureUpdater.transform.position = ac.transform.position + new Vector3(0, 1.8f, 0.26f);
								}
								else
								{
									TextureUpdater.gameObject.SetActive(false);
								}
							}
						}
						
						PlayerAnimalLoadedEvent.Invoke(animObj);
					}
				});
			}
		}
	}
	public void LoadProp(string propName, PRSTransform trans)
	{
		AssetLoader.Spawn<BoardAnimalLoader>(this.gameObject, propName, (propObj) =>
		{
			if (propObj != null)
			{
				Util.SetLayerAll(propObj, LayerMask.NameToLayer("DialogScene"));
				propObj.transform.SetParent(_parkTransform);
				propObj.transform.position = trans.pos;
				propObj.transform.rotation = trans.rot;
				propObj.transform.localScale = trans.scale;
				
				PropLoadedEvent.Invoke(propObj);
			}
		});
	}
	public void LoadLevelTypeAnimal(string animalName, PRSTransform trans)
	{
		AnimalData ad = AnimalConfig.instance.GetAnimal(animalName);

		if (ad != null &&
			!string.IsNullOrEmpty(ad.PrefabName))
		{
			AssetLoader.Spawn<AssetLoader>(this.gameObject, ad.PrefabName, (animObj) =>
			{
				if (animObj != null && this != null)
				{
					Util.SetLayerAll(animObj, LayerMask.NameToLayer("DialogScene"));
					
					BoardAnimal ba = animObj.GetComponent<BoardAnimal>();
					
					if (ba != null)
					{
						ba.SetMaterialForMapScenes();
					}
					
					animObj.transform.SetParent(_parkTransform);
					animObj.transform.position = trans.pos;
					animObj.transform.rotation = trans.rot;
					animObj.transform.localScale = trans.scale;

					modifyAnimal(animObj, animalName);

					// The Animator may sit on a child object, so the children are searched when
					// the root has none.
					Animator anim = animObj.GetComponent<Animator>();
					
					if(anim == null)
					{
						anim = animObj.GetComponentInChildren<Animator>();
					}
					
					if (anim != null)
					{
						switch (DialogType)
						{
							case "win":
								anim.SetTrigger("PostgameWinAnim");
								break;
							case "lose":
								// Only the tortoise in race mode gets the separate race-lose
								// trigger; "soclose" and other unlisted types fall to PregameAnim.
								if (_gameMode == "race" && animalName == "tortoise")
								{
									anim.SetTrigger("PostgameLoseRaceAnim");
								}
								else
								{
									anim.SetTrigger("PostgameLoseAnim");
								}
								break;
							case "pregame":
								anim.SetTrigger("PregameAnim");
								break;
							case "buylives":
								anim.SetTrigger("BuyLivesAnim");
								break;
							case "nolives":
								anim.SetTrigger("BuyLivesAnim");
								break;
							case "connect":
								anim.SetTrigger("ConnectAnim");
								break;
							default:
								anim.SetTrigger("PregameAnim");
								break;
						}
					}

					LevelTypeAnimalLoadedEvent.Invoke(animObj);
				}
			});
		}
	}
	/// <summary>
	/// Only the frog in a "lose" dialog is changed, to its sad texture; the other listed animals
	/// and any others are left as spawned.
	/// </summary>
	void modifyAnimal(GameObject animObj, string animalName)
	{
		switch (animalName)
		{
			case "parakeet":
			case "tortoise":
			case "hare":
			case "panda":
			case "baby_penguin":
				break;

			case "frog":
				if (DialogType == "lose")
				{
					HippoFrogCreature hippoFrog = animObj.GetComponent<HippoFrogCreature>();

					if (hippoFrog != null)
					{
						hippoFrog.SetSadTexture();
					}
				}
				break;
		}
	}

	bool isBoardAnimal(string name)
	{
		bool isBoardAnimal =
			name.Contains("penguin") ||
				name.Contains("hare") ||
				name.Contains("panda") ||
				name.Contains("parakeet") ||
				name.Contains("parrot") ||
				name.Contains("baby_penguin") ||
				name.Contains("tortoise") ||
				name.Contains("frog");
		
		return isBoardAnimal;
	}
	string getAnimalName(string name)
	{
		string animalName = string.Empty;

		// "baby_penguin" is tested before "penguin" because any baby_penguin name also contains
		// "penguin"; names matching nothing give an empty string.
		if (name.Contains("baby_penguin"))
		{
			animalName = "baby_penguin";
		}
		else if (name.Contains("hare"))
		{
			animalName = "hare";
		}
		else if (name.Contains("panda"))
		{
			animalName = "panda";
		}
		else if (name.Contains("parakeet"))
		{
			animalName = "parakeet";
		}
		else if (name.Contains("frog"))
		{
			animalName = "frog";
		}
		else if (name.Contains("parrot"))
		{
			animalName = "frog";
		}
		else if (name.Contains("penguin"))
		{
			animalName = "penguin";
		}
		else if (name.Contains("tortoise"))
		{
			animalName = "tortoise";
		}

		return animalName;
	}

	bool isProp(string name)
	{
		bool isPropType =
				name.Contains("waffle") ||
				name.Contains("trophy");
		
		return isPropType;
	}
	string objectToPropname(string name)
	{
		string propName = string.Empty;

		if (name.Contains("waffle"))
		{
			propName = "PfWafflePile.prefab";
		}
		else if (name.Contains("trophy"))
		{
			propName = "PfTrophy.prefab";
		}

		return propName;
	}

	void OnDestroy()
	{
		// The park is only unloaded when this controller is the current instance, so a newer
		// dialog keeps its park loaded.
		if (instance == this)
		{
			instance = null;

			SafariManager.UnloadPark(SafariParkLoadType.DIALOG_SCENE);
		}

		// The clouds are not a child of this object, so they are destroyed explicitly.
		if (_skyClouds != null)
		{
			Destroy(_skyClouds.gameObject);
		}
		
		LeanTween.cancel(this.gameObject);

		if (_renderTexture != null)
		{
			// The texture was created by this controller, so it is released and destroyed here.
			_renderTexture.DiscardContents();
			_renderTexture.Release();
			Destroy(_renderTexture);
			_renderTexture = null;
		}
	}
}
