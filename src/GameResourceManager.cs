/// <summary>
/// Scene-wide singleton that holds the game's block, prefab and sprite assets and spawns board
/// pieces. Awake turns the inspector-filled lists into name-keyed lookup tables. Start then creates
/// the piece pool and sets IsReady. Model lookups return copies of the models on registered
/// BlockView prefabs, while spawns draw pooled instances from the same tables. Code that spawns
/// pieces must run after Start, because every spawn returns null while GamePiecePool is still
/// unset.
/// </summary>
public class GameResourceManager : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Inspector-only source lists. Awake copies them into the tables below and then empties them,
    /// so only the tables hold entries at runtime.
    /// </summary>
    public System.Collections.Generic.List<BlockView> BlockList = new System.Collections.Generic.List<BlockView>();
    public System.Collections.Generic.Dictionary<string, BlockView> BlockTable = new System.Collections.Generic.Dictionary<string, BlockView>();
    public System.Collections.Generic.List<UnityEngine.GameObject> GameObjectList = new System.Collections.Generic.List<UnityEngine.GameObject>();
    public System.Collections.Generic.List<UnityEngine.Sprite> SpriteList = new System.Collections.Generic.List<UnityEngine.Sprite>();
    public System.Collections.Hashtable GameObjectTable = new System.Collections.Hashtable();
    public System.Collections.Hashtable SpriteTable = new System.Collections.Hashtable();
    public bool IsReady;
    public PrefabPoolManager GamePiecePool;
    public UnityEngine.Material SpriteMaterial;
    public UnityEngine.Material SpriteMaterialSpecular;
    public UnityEngine.Material SpriteMaterialGoo;
    public UnityEngine.Material TileMaterial;
    public UnityEngine.Material PropWorldMaterialEgg;
    public UnityEngine.Material SilhouetteMaterial;
    public UnityEngine.GameObject ComingSoonPrefab;
    public UnityEngine.AnimationCurve SwapCurve;
    public UnityEngine.AnimationCurve PowerupCreationScaleCurve;
    public UnityEngine.AnimationCurve PowerupCreationMoveCurve;
    public UnityEngine.AnimationCurve DoubleRainbowWarpExplosionCurve;
    public UnityEngine.GameObject AnimalIconCameraPrefab;
    /// <summary>
    /// Number of icon cameras placed since the last wrap. It sets each new camera's vertical
    /// offset.
    /// </summary>
    private int _camCount;
    /// <summary>
    /// Set by the first instance to wake. Later instances leave it unchanged.
    /// </summary>
    public static GameResourceManager instance { get; private set; }

    private void Awake() {
        if (instance != null) {
            Log.Error(typeof(GameResourceManager), "Multiple GameResourceManager's loaded.");
            // A duplicate manager deactivates its own GameObject and builds no tables, so all
            // callers keep using the first instance.
            gameObject.SetActive(false);
            return;
        }
        instance = this;
        if (BlockList != null) {
            for (int i = 0; i < BlockList.Count; i++) {
                BlockView blockView = BlockList[i];
                // Nulls are skipped. When two assets share a name, the first one in the list is
                // kept and later ones are ignored.
                if (blockView != null && !BlockTable.ContainsKey(blockView.name)) {
                    BlockTable.Add(blockView.name, blockView);
                }
            }
        }
        for (int j = 0; j < GameObjectList.Count; j++) {
            UnityEngine.GameObject gameObject = GameObjectList[j];
            if (gameObject != null && !GameObjectTable.ContainsKey(gameObject.name)) {
                GameObjectTable.Add(gameObject.name, gameObject);
            }
        }
        for (int k = 0; k < SpriteList.Count; k++) {
            UnityEngine.Sprite sprite = SpriteList[k];
            if (sprite != null && !SpriteTable.ContainsKey(sprite.name)) {
                SpriteTable.Add(sprite.name, sprite);
            }
        }
        BlockList.Clear();
        GameObjectList.Clear();
        SpriteList.Clear();
    }
    /// <summary>
    /// The pool is created here rather than in Awake, so IsReady only turns true once spawning is
    /// possible.
    /// </summary>
    private void Start() {
        GamePiecePool = new PrefabPoolManager(0, 25);
        IsReady = true;
    }
    /// <summary>
    /// Tries three sources in order: a BlockView registered under this exact name, a layered-block
    /// name parsed by LayeredBlockModel, and finally a GameObject in GameObjectTable that carries a
    /// BlockView. Returns null when none match.
    /// </summary>
    public BlockModel GetBlockModel(string name) {
        BlockModel result = null;
        try {
            if (BlockTable.ContainsKey(name)) {
                BlockView blockView = instance.BlockTable[name];
                if (blockView != null) {
                    // A copy is returned so that callers can change the model without touching the
                    // prefab's shared model.
                    result = blockView.Model.Copy();
                }
            } else if (LayeredBlockModel.IsLayeredBlock(name)) {
                result = LayeredBlockModel.FromStringName(name);
            }
            if (result == null) {
                UnityEngine.GameObject gameObject = null;
                if (instance.GameObjectTable.Contains(name)) {
                    gameObject = (instance.GameObjectTable[name] as UnityEngine.GameObject);
                    if (gameObject != null) {
                        BlockView component = gameObject.GetComponent<BlockView>();
                        if (component != null) {
                            result = component.Model.Copy();
                        }
                    }
                }
            }
        }
        catch (System.Exception ex) {
            // Any exception is logged and swallowed. The caller then gets whatever result had been
            // assigned so far, which is normally null.
            Log.Info(this, "Exception thrown: " + ex);
            Log.Error(this, "Error in GetBlockModel(" + name + ") json file.");
        }
        return result;
    }
    /// <summary>
    /// Maps each generic block type to a fixed asset name, such as MATCH to "any" and RAINBOW to
    /// "rainbow". Any other type, or a name with no registered model, logs an error and returns
    /// null.
    /// </summary>
    public BlockModel GetBlockModel(BlockTypes type) {
        BlockModel blockModel = null;
        if (type == BlockTypes.MATCH) {
            blockModel = GetBlockModel("any");
        } else if (type == BlockTypes.SHOE) {
            blockModel = GetBlockModel("any_shoe");
        } else if (type == BlockTypes.MYSTERY_BOX) {
            blockModel = GetBlockModel("any_mystery_box");
        } else if (type == BlockTypes.ROCKET) {
            blockModel = GetBlockModel("any_rocket");
        } else if (type == BlockTypes.ROW_BREAKER) {
            blockModel = GetBlockModel("any_row_breaker");
        } else if (type == BlockTypes.COLUMN_BREAKER) {
            blockModel = GetBlockModel("any_column_breaker");
        } else if (type == BlockTypes.BOMB_BREAKER) {
            blockModel = GetBlockModel("any_bomb_breaker");
        } else if (type == BlockTypes.X_BREAKER) {
            blockModel = GetBlockModel("any_x_breaker");
        } else if (type == BlockTypes.RAINBOW) {
            blockModel = GetBlockModel("rainbow");
        }
        if (blockModel == null) {
            Log.Error(typeof(GameResourceManager), "GetBlockModel by type - could not find BlockModel for type");
        }
        return blockModel;
    }
    /// <summary>
    /// A layered model is spawned by its short name rather than by ToString, because
    /// SpawnGameObject looks up layered pieces in BlockTable by that short name.
    /// </summary>
    public UnityEngine.GameObject SpawnGameObjectWithModel(BlockModel bm) {
        UnityEngine.GameObject result = null;
        if (GamePiecePool != null && bm != null) {
            string name = bm.ToString();
            if (bm is LayeredBlockModel) {
                LayeredBlockModel layeredBlockModel = bm as LayeredBlockModel;
                name = layeredBlockModel.ShortName();
            }
            result = SpawnGameObject(name);
        }
        return result;
    }
    public UnityEngine.GameObject SpawnGameObject(string name) {
        UnityEngine.GameObject gameObject = null;
        if (GamePiecePool != null) {
            BlockView blockView = null;
            // An exact BlockTable name wins. Otherwise a layered-block name is parsed, and its
            // short name is looked up in BlockTable.
            if (BlockTable.ContainsKey(name)) {
                blockView = BlockTable[name];
            } else if (LayeredBlockModel.IsLayeredBlock(name)) {
                LayeredBlockModel layeredBlockModel = LayeredBlockModel.FromStringName(name);
                if (layeredBlockModel != null) {
                    BlockTable.TryGetValue(layeredBlockModel.ShortName(), out blockView);
                }
            }
            if (blockView != null) {
                gameObject = GamePiecePool.Spawn(blockView.gameObject);
            } else if (GamePiecePool != null && GameObjectTable != null && GameObjectTable.ContainsKey(name)) {
                gameObject = (GamePiecePool.Spawn(GameObjectTable[name] as UnityEngine.GameObject));
            }
            if (gameObject != null) {
                // Pooled objects are reused, so PoolSpawnInit is called after every spawn to reset
                // the instance's state.
                PoolObject component = gameObject.GetComponent<PoolObject>();
                if (component != null) {
                    component.PoolSpawnInit();
                }
            }
        }
        return gameObject;
    }
    /// <summary>
    /// Bypasses the pool and creates a new instance on each call. Returns null for a name that is
    /// not in GameObjectTable.
    /// </summary>
    public UnityEngine.GameObject InstantiateGameObject(string name) {
        UnityEngine.GameObject result = null;
        if (GameObjectTable != null && GameObjectTable.ContainsKey(name)) {
            result = (UnityEngine.Object.Instantiate(GameObjectTable[name] as UnityEngine.GameObject) as UnityEngine.GameObject);
        }
        return result;
    }
    /// <summary>
    /// A Hashtable returns null for a missing key, so an unregistered path yields null rather than
    /// an exception.
    /// </summary>
    public UnityEngine.Sprite LoadSprite(string path) {
        return SpriteTable[path] as UnityEngine.Sprite;
    }
    public void ResetSpawnPool() {
        if (GamePiecePool != null) {
            GamePiecePool.Clear();
        }
    }
    /// <summary>
    /// Each camera is parented under this manager and raised 100 units per call, which keeps the
    /// cameras apart. For example, the first three calls place cameras at y = 100, 200 and 300.
    /// </summary>
    public AnimalIconCamera CreateAnimalIconCamera() {
        AnimalIconCamera result = null;
        if (AnimalIconCameraPrefab != null) {
            UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(AnimalIconCameraPrefab);
            if (gameObject != null) {
                _camCount++;
                gameObject.transform.SetParent(transform);
                gameObject.transform.localPosition = new UnityEngine.Vector3(0f, (float)(_camCount * 100), 0f);
                result = gameObject.GetComponent<AnimalIconCamera>();
                // The 31st call places its camera at y = 3100 and then resets the count. The next
                // camera therefore reuses y = 100, and positions cycle through 31 slots.
                if (_camCount > 30) {
                    _camCount = 0;
                }
            }
        }
        return result;
    }
}
