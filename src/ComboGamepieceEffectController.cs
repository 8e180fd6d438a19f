using UnityEngine;

/// <summary>
/// Combo gamepiece effect controller.
/// This is used to create the swirling column, row, an bomb picks that you get when you combo to game pieces together.
/// This is only used when creating one of these items in game. They will be set up different in the level manager.
/// </summary>
public class ComboGamepieceEffectController : EffectController 
{
	/// <summary>
	/// Atlas cell as {column, row}, with row 0 at the top of the atlas. Columns 3-4 hold the column
	/// and row breakers and 5-6 a second colour set. Rows 0-2 hold the colours.
	/// </summary>
	private static readonly int[] BLUE_COLUMN_BREAKER_COORDS = new int[] {3,2};
	private static readonly int[] BLUE_ROW_BREAKER_COORDS = new int[] {4, 2};
	private static readonly int[] GREEN_COLUMN_BREAKER_COORDS = new int[] {5,2};
	private static readonly int[] GREEN_ROW_BREAKER_COORDS = new int[] {6, 2};
	private static readonly int[] ORANGE_COLUMN_BREAKER_COORDS = new int[] {5,1};
	private static readonly int[] ORANGE_ROW_BREAKER_COORDS = new int[] {6, 1};
	private static readonly int[] PURPLE_COLUMN_BREAKER_COORDS = new int[] {3,1};
	private static readonly int[] PURPLE_ROW_BREAKER_COORDS = new int[] {4, 1};
	private static readonly int[] RED_COLUMN_BREAKER_COORDS = new int[] {3,0};
	private static readonly int[] RED_ROW_BREAKER_COORDS = new int[] {4, 0};
	private static readonly int[] YELLOW_COLUMN_BREAKER_COORDS = new int[] {5,0};
	private static readonly int[] YELLOW_ROW_BREAKER_COORDS = new int[] {6, 0};

	/// <summary>
	/// Parent for the first spawned model. Init resets the child's local transform so it sits
	/// exactly here.
	/// </summary>
	public Transform GamePiece1;							// The 3d model representation of the first game piece model
	public Transform GamePiece2;							// The 3d model representation of the second game piece model
	public Transform GamePiece1Effect;						// Effect on the first game piece
	public Transform GamePiece2Effect;						// Effect on the second game piece 

	public ParticleSystem[] BrokenPieces1;					// These are the broken peices that fly out after a light effect
	public ParticleSystem[] BrokenPieces2;					// These are the broken peices that fly out after a light effect
	public Material		    LargeBrokenPieceMaterial;		// The material used for the large broken peices
	/// <summary>
	/// Each side needs its own copy because the two pieces can differ in colour. Both copies are
	/// destroyed in OnDestroy.
	/// </summary>
	private Material		_largeBrokenPieceMaterial1;		// Instanctiate copy of material for first game piece
	private Material		_largeBrokenPieceMaterial2;		// Instanctiate copy of material for second game piece
	public ParticleSystem[] LargeBrokenPieces1;				// These are the large broken peices that fly out after a light effect
	public ParticleSystem[] LargeBrokenPieces2;				// These are the large broken peices that fly out after a light effect

	public Color		EffectColorBlue;					// Color for broken pieces effect
	public Color		EffectColorRed;						// Color for broken pieces effect
	public Color		EffectColorGreen;					// Color for broken pieces effect
	public Color		EffectColorYellow;					// Color for broken pieces effect
	public Color 		EffectColorOrange;					// Color for broken pieces effect
	public Color 		EffectColorPurple;					// Color for broken pieces effect

	public Texture2D GradientTextureBlue;					// Texture with blue gradient top used for large broken pieces
	public Texture2D GradientTextureRed;					// Texture with red gradient top used for large broken pieces
	public Texture2D GradientTextureGreen;					// Texture with green gradient top used for large broken pieces
	public Texture2D GradientTextureYellow;					// Texture with yellow gradient top used for large broken pieces
	public Texture2D GradientTextureOrange;					// Texture with orange gradient top used for large broken pieces
	public Texture2D GradientTexturePurple;					// Texture with purple gradient top used for large broken pieces

	private const int GAME_PIECE_RESOLUTION = 136;
	
	/// <summary>
	/// Initialize the gamepieces and effect based on block model.
	/// Each block model as a name, color, and type.
	/// </summary>
	/// <param name="bm1">First block model.</param>
	/// <param name="bm2">Second block model.</param>
	public void Init(BlockModel bm1, BlockModel bm2)
	{
		// If either model is missing, nothing is built, so the effect can never show one side
		// only.
		if(bm1 != null && bm2 != null)
		{
			// Create the game pieces to go with the combo (column, row, bomb)
			GameObject gamePiece1 = CreateGamePieceModel(bm1);
			GameObject gamePiece2 = CreateGamePieceModel(bm2);
			if(gamePiece1 != null)
			{
				// SetParent keeps the world position by default. The local transform is reset
				// after it so the model snaps onto the anchor.
				gamePiece1.transform.SetParent(GamePiece1);
				gamePiece1.transform.localPosition = Vector3.zero;
				gamePiece1.transform.localScale = Vector3.one;
				gamePiece1.transform.localRotation = Quaternion.identity; 
			}
			if(gamePiece2 != null)
			{
				gamePiece2.transform.SetParent(GamePiece2);
				gamePiece2.transform.localPosition = Vector3.zero;
				gamePiece2.transform.localScale = Vector3.one;
				gamePiece2.transform.localRotation = Quaternion.identity;
			}
			
			// Create the game piece effect to go with each game piece model
			EffectController effect1 = CreateGamePieceEffect(bm1);
			EffectController effect2 = CreateGamePieceEffect(bm2);
			if(effect1 != null)
			{
				// Same reset as for the models, so the idle effect lines up with its piece.
				effect1.transform.SetParent(GamePiece1Effect);
				effect1.transform.localScale = Vector3.one;
				effect1.transform.localPosition = Vector3.zero;
				effect1.transform.localRotation = Quaternion.identity;
			}
			if(effect2 != null)
			{
				effect2.transform.SetParent(GamePiece2Effect);
				effect2.transform.localScale = Vector3.one;
				effect2.transform.localPosition = Vector3.zero;
				effect2.transform.localRotation = Quaternion.identity;
			}
			
			// Setup broken piece colors and textures
			if(BrokenPieces1 != null)
			{
				SetUpSmallBrokenPieceColor(BrokenPieces1, bm1.Color);
			}
			if(BrokenPieces2 != null)
			{
				SetUpSmallBrokenPieceColor(BrokenPieces2, bm2.Color);
			}
			if(LargeBrokenPieceMaterial != null)
			{
				// These are two separate runtime copies, so setting one side's gradient can't
				// recolour the other side or the shared asset.
				_largeBrokenPieceMaterial1 = Instantiate(LargeBrokenPieceMaterial);
				_largeBrokenPieceMaterial2 = Instantiate(LargeBrokenPieceMaterial);
				// Large pieces are set up only when the template material is assigned.
				if(LargeBrokenPieces1 != null && _largeBrokenPieceMaterial1 != null)
				{
					SetUpLargeBrokenPieceMaterial(LargeBrokenPieces1, bm1.Color, _largeBrokenPieceMaterial1);
				}
				if(LargeBrokenPieces2 != null && _largeBrokenPieceMaterial2 != null)
				{
					SetUpLargeBrokenPieceMaterial(LargeBrokenPieces2, bm2.Color, _largeBrokenPieceMaterial2);
				}
			}
		}
	}

	/// <summary>
	/// Creates the game piece model based on block model passed in.
	/// Grab the type and color passed in, then create the peice accordingly from GameResourceManager _blockTable. 
	/// </summary>
	/// <returns>The game piece model.</returns>
	/// <param name="bm">Bm.</param>
	private GameObject CreateGamePieceModel(BlockModel bm)
	{
		GameObject gamePiece = null;
		string blockName = bm.BlockName();
		BlockTypes blockType = bm.Type;
		BlockColors blockColor = bm.Color;
		// Row and column breakers use a coloured core model skinned from the texture atlas. Bomb
		// and X breakers use a fixed model skinned with a sprite looked up by block name.
		switch(blockType)
		{
			case BlockTypes.ROW_BREAKER:
			case BlockTypes.COLUMN_BREAKER:
				gamePiece = InstantiateCoreGamePieceModel(blockColor);
				if(gamePiece != null)
				{
					// Only row and column breakers reach this call, which matches the pairs
					// handled by GetAtlasCoordinates.
					int[] atlasCoords = GetAtlasCoordinates(blockType, blockColor);
					AssignAtlasTexture (gamePiece, atlasCoords);
				}
				break;
			case BlockTypes.BOMB_BREAKER:
				// If no sprite is found, the bomb model keeps its prefab look.
				gamePiece = Instantiate(ParticleManager.instance.BombModel);
                Sprite bombSprite = GetSpriteFromBlockName(blockName);
                if(bombSprite != null && gamePiece != null)
                {
                    AssignSpriteToModel(gamePiece, bombSprite);
                }
                break;
			case BlockTypes.X_BREAKER:
				gamePiece = Instantiate(ParticleManager.instance.CrossModel);
                Sprite xSprite = GetSpriteFromBlockName(blockName);
                if(xSprite != null && gamePiece != null)
                {
                    AssignSpriteToModel(gamePiece, xSprite);
                }
                break;
			// Other types return null, and Init then skips parenting this side's model.
			default:
				Log.Warning(this, "Invalid block type game piece combo " + blockType.ToString());
				break;
		}
		return gamePiece;
	}

    /// <summary>
    /// Instantiates the core game piece model based on the block's color.
    /// </summary>
    /// <returns>The core game piece model.</returns>
    /// <param name="color">Color.</param>
    private GameObject InstantiateCoreGamePieceModel(BlockColors color)
	{
		GameObject model = null;
		switch(color)
		{
			case BlockColors.BLUE:
				model = Instantiate(ParticleManager.instance.BlueModel);
				break;
			case BlockColors.GREEN:
				model = Instantiate(ParticleManager.instance.GreenModel);
				break;
			case BlockColors.ORANGE:
				model = Instantiate(ParticleManager.instance.OrangeModel);
				break;
			case BlockColors.PURPLE:
				model = Instantiate(ParticleManager.instance.PurpleModel);
				break;
			case BlockColors.RED:
				model = Instantiate(ParticleManager.instance.RedModel);
				break;
			case BlockColors.YELLOW:
				model = Instantiate(ParticleManager.instance.YellowModel);
				break;
			// An unknown colour returns null, so no atlas texture is applied.
			default:
				Log.Warning(this, "Unknown color type " + color.ToString());
				break;
		}
		return model;
	}

	/// <summary>
	/// Get the atlas coordinates x, y for game prefab based on atlas. 
	/// The coordinates are set up manually here.
	/// </summary>
	/// <returns>The atlas coordinates.</returns>
	/// <param name="type">Type.</param>
	/// <param name="color">Color.</param>
	private int[] GetAtlasCoordinates(BlockTypes type, BlockColors color)
	{
		// Returns null for any pair other than a row or column breaker in one of the six colours.
		int[] atlasCoordinates = null;
		if(color == BlockColors.BLUE && type == BlockTypes.COLUMN_BREAKER)
		{
			atlasCoordinates = BLUE_COLUMN_BREAKER_COORDS;
		}
		else if(color == BlockColors.BLUE && type == BlockTypes.ROW_BREAKER)
		{
			atlasCoordinates = BLUE_ROW_BREAKER_COORDS;
		}
		else if(color == BlockColors.GREEN && type == BlockTypes.COLUMN_BREAKER)
		{
			atlasCoordinates = GREEN_COLUMN_BREAKER_COORDS;
		}
		else if(color == BlockColors.GREEN && type == BlockTypes.ROW_BREAKER)
		{
			atlasCoordinates = GREEN_ROW_BREAKER_COORDS;
		}
		else if(color == BlockColors.ORANGE && type == BlockTypes.COLUMN_BREAKER)
		{
			atlasCoordinates = ORANGE_COLUMN_BREAKER_COORDS;
		}
		else if(color == BlockColors.ORANGE && type == BlockTypes.ROW_BREAKER)
		{
			atlasCoordinates = ORANGE_ROW_BREAKER_COORDS;
		}
		else if(color == BlockColors.PURPLE && type == BlockTypes.COLUMN_BREAKER)
		{
			atlasCoordinates = PURPLE_COLUMN_BREAKER_COORDS;
		}
		else if(color == BlockColors.PURPLE && type == BlockTypes.ROW_BREAKER)
		{
			atlasCoordinates = PURPLE_ROW_BREAKER_COORDS;
		}
		else if(color == BlockColors.RED && type == BlockTypes.COLUMN_BREAKER)
		{
			atlasCoordinates = RED_COLUMN_BREAKER_COORDS;
		}
		else if(color == BlockColors.RED && type == BlockTypes.ROW_BREAKER)
		{
			atlasCoordinates = RED_ROW_BREAKER_COORDS;
		}
		else if(color == BlockColors.YELLOW && type == BlockTypes.COLUMN_BREAKER)
		{
			atlasCoordinates = YELLOW_COLUMN_BREAKER_COORDS;
		}
		else if(color == BlockColors.YELLOW && type == BlockTypes.ROW_BREAKER)
		{
			atlasCoordinates = YELLOW_ROW_BREAKER_COORDS;
		}
		return atlasCoordinates;
	}

	/// <summary>
	/// Assigns the atlas texture based on the model's material, tiling, and offset.
	/// </summary>
	/// <param name="model">Model.</param>
	/// <param name="atlasCoords">Atlas coords.</param>
	private void AssignAtlasTexture(GameObject model, int[] atlasCoords)
	{
		// The mesh renderer will be child of model. Ex. GamePiece_Wand_Blue
		MeshRenderer[] meshRenderers = model.GetComponentsInChildren<MeshRenderer>();
		foreach(var mesh in meshRenderers)
		{
			// Reading .material gives this renderer its own material instance. The tiling change
			// therefore never touches the shared prefab material.
			Material mat = mesh.material;
			if(mat != null)
			{
				SetMaterialTiling(mat, atlasCoords);
			}
		}
	}

	/// <summary>
	/// Sets the material tiling based on array. We set the material 
	/// texture so it displays the correct image from our texture atlas.
	/// </summary>
	/// <param name="material">Material.</param>
	/// <param name="atlasCoords">Atlas coords.</param>
	void SetMaterialTiling(Material material, int[] atlasCoords)
	{
		var tex = material.GetTexture(GameConst.MATERIAL_MAIN_TEX_PROPERTY);
		if(tex != null)
		{
			// Get the texture width and height
			float width = tex.width;
			float height = tex.height;
			// Guards the divisions below against a zero-sized texture.
			if(width > 0f && height > 0f)
			{
				// Resolution is our game piece resolution on the atlas.
				float normalizedResolution = GAME_PIECE_RESOLUTION;

				// Normalize resolution based on texture resolution
				Vector2 scale = new Vector2(1.0f / (width/normalizedResolution), 1.0f / (height/normalizedResolution));
				
				// 512 = Game pieces are stored on a texture atlas that is 512 vertical pixels. Offest to match coordinates to correct game pieces on atlas
				Vector2 offset = new Vector2((atlasCoords[0] * normalizedResolution)/width, (512f - (atlasCoords[1]+1)*normalizedResolution)/height);
				
				material.mainTextureScale = scale;
				material.mainTextureOffset = offset;
			}
		}
	}

	/// <summary>
	/// Gets the sprite from block name.
	/// </summary>
	/// <returns>The sprite from block name.</returns>
	/// <param name="blockName">Block name.</param>
	private Sprite GetSpriteFromBlockName(string blockName)
	{
		Sprite sprite = null;
		// Returns null if the resource manager is absent or the name is not in the table.
		if(GameResourceManager.instance != null && GameResourceManager.instance.BlockTable.ContainsKey(blockName))
		{
			Object[] objArray = GameResourceManager.instance.BlockTable[blockName].SpritesFromAtlas;
			if(objArray != null && objArray.Length > 0)
			{
				// Only the first entry is used. A null result comes back if that entry is not a
				// Sprite.
				sprite = objArray[0] as Sprite;
			}
		}
		return sprite;
	}

	/// <summary>
	/// Assigns the sprite to model.
	/// </summary>
	/// <param name="model">Model.</param>
	/// <param name="sprite">Sprite.</param>
	private void AssignSpriteToModel(GameObject model, Sprite sprite)
	{
		// Only the first MeshRenderer found in the hierarchy receives the sprite.
		MeshRenderer meshRenderer = model.GetComponentInChildren<MeshRenderer>();
		if(meshRenderer != null)
		{
			Util.AssignSpriteToMeshRenderer(meshRenderer, sprite);
		}
	}

	/// <summary>
	/// Create the gamepiece effect needed for the models.
	/// </summary>
	/// <returns>The game piece effect.</returns>
	/// <param name="bm">Bm.</param>
	private EffectController CreateGamePieceEffect(BlockModel bm)
	{
		EffectController effectController = null;
		BlockTypes blockType = bm.Type;
		// X_BREAKER falls to the default branch, so that side gets no idle effect.
		switch(blockType)
		{
			case BlockTypes.COLUMN_BREAKER:
				effectController = ParticleManager.instance.CreateEffect(ParticleManager.instance.BlockIdleLineColumnEffect, new Vector3(), new Quaternion(), -1f);
				break;
			case BlockTypes.ROW_BREAKER:
				effectController = ParticleManager.instance.CreateEffect(ParticleManager.instance.BlockIdleLineRowEffect, new Vector3(), new Quaternion(), -1f);
				break;
			case BlockTypes.BOMB_BREAKER:
				effectController = ParticleManager.instance.CreateEffect(ParticleManager.instance.BlockIdleBombEffect, new Vector3(), new Quaternion(), -1f);
				break;
			// A null result makes Init skip parenting for this side.
			default:
				Log.Warning(this, "Invalid block type for game piece combo" + blockType.ToString());
				break;
		}
		return effectController;
	}

	/// <summary>
	/// Gets the effect color based on block model.
	/// </summary>
	/// <returns>The effect color.</returns>
	/// <param name="color">Color.</param>
	private Color GetEffectColor(BlockColors color)
	{
		// Black is the fallback for an unknown colour, so the pieces still spawn, only recoloured.
		Color effectColor = Color.black;
		switch(color)
		{
		case BlockColors.BLUE:
			effectColor = EffectColorBlue;
			break;
		case BlockColors.GREEN:
			effectColor = EffectColorGreen;
			break;
		case BlockColors.ORANGE:
			effectColor = EffectColorOrange;
			break;
		case BlockColors.PURPLE:
			effectColor = EffectColorPurple;
			break;
		case BlockColors.RED:
			effectColor = EffectColorRed;
			break;
		case BlockColors.YELLOW:
			effectColor = EffectColorYellow;
			break;
		default:
			Log.Warning(this, "Unkown block color. Setting to black. " + color.ToString());
			break;
		}
		return effectColor;
	}

	/// <summary>
	/// Sets the up small broken piece color.
	/// </summary>
	/// <param name="color">Color.</param>
	private void SetUpSmallBrokenPieceColor(ParticleSystem[] particleSystems, BlockColors color)
	{
		foreach(var particleSys in particleSystems)
		{
			if(particleSys != null)
			{
				// MainModule is a struct, but assigning through it writes straight into the
				// particle system.
				Color effectColor = GetEffectColor(color);
				ParticleSystem.MainModule mainModule = particleSys.main;
				mainModule.startColor = effectColor;
			}
		}
	}

	/// <summary>
	/// Sets the up large broken piece material.
	/// </summary>
	/// <param name="color">Color.</param>
	/// <param name="material">Material.</param>
	private void SetUpLargeBrokenPieceMaterial(ParticleSystem[] particleSystems, BlockColors color, Material material)
	{
		foreach(var particleSys in particleSystems)
		{
			if(particleSys != null)
			{
				// If the colour has no gradient texture, this system keeps its existing material.
				Texture2D gradient = GetGradientTexture(color);
				if(gradient != null)
				{
					material.SetTexture("_GradientTex", gradient);
					// sharedMaterial is used so that every system on one side shares the one copy
					// made in Init instead of cloning it again.
					particleSys.GetComponent<ParticleSystemRenderer>().sharedMaterial = material;
				}
			}
		}
	}

	/// <summary>
	/// Gets the gradient texture for large broken peices effect.
	/// </summary>
	/// <returns>The gradient texture.</returns>
	/// <param name="color">Color.</param>
	Texture2D GetGradientTexture(BlockColors color)
	{
		Texture2D texture = null;
		switch(color)
		{
		case BlockColors.BLUE:
			texture = GradientTextureBlue;
			break;
		case BlockColors.GREEN:
			texture = GradientTextureGreen;
			break;
		case BlockColors.ORANGE:
			texture = GradientTextureOrange;
			break;
		case BlockColors.PURPLE:
			texture = GradientTexturePurple;
			break;
		case BlockColors.RED:
			texture = GradientTextureRed;
			break;
		case BlockColors.YELLOW:
			texture = GradientTextureYellow;
			break;
		default:
			Log.Warning(this, "Unkown block color " + color.ToString());
			break;
		}
		return texture;
	}

	/// <summary>
	/// Clean up instantiated material
	/// </summary>
	public void OnDestroy()
	{
		// Materials made with Instantiate are not freed with the GameObject, so they are destroyed
		// here.
		if(_largeBrokenPieceMaterial1 != null)
		{
			Destroy(_largeBrokenPieceMaterial1);
		}
		if(_largeBrokenPieceMaterial2 != null)
		{
			Destroy(_largeBrokenPieceMaterial2);
		}
	}
}
