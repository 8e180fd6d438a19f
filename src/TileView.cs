using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The view of one board tile: its ground sprite and borders, and the block views on it, one per
/// TileModel layer (Blocks[layer] mirrors MyTileModel.Blocks[layer]). Tiles sit one unit apart,
/// at their board coordinates under the board object.
/// </summary>
public class TileView : MonoBehaviour
{
    private const string TILE_LIGHT_SPRITE = "tile_light";
    private const string TILE_DARK_SPRITE = "tile_dark";
    private const string GOLD_PREFAB = "gold";
    private const string PITFALL_PREFAB = "pitfall";
    private const string SPAWNER_PREFAB = "spawner_top";

    public TileModel MyTileModel;
    public BlockView[] Blocks;
    public SpriteRenderer MySpriteRenderer;
    public GoldView MyGold;
    public Match3.PitfallView MyPitfall;
    public Transform SpawnerTop;
    /// <summary>
    /// The path marker drawn under a companion or rival path tile.
    /// </summary>
    public GameObject CompanionTile;

    private List<SpriteRenderer> _borders = new List<SpriteRenderer>();

    public int X
    {
        get { return MyTileModel.X; }
    }

    public int Y
    {
        get { return MyTileModel.Y; }
    }

    public void InitFromTileModel(TileModel tile)
    {
        MyTileModel = tile;
        Blocks = new BlockView[tile.Blocks.Length];
        gameObject.name = "Tile_" + tile.X + "_" + tile.Y;
        gameObject.tag = "tile";
        gameObject.AddComponent<BoxCollider2D>();
        transform.localPosition = new Vector3(tile.X, tile.Y, 0f);

        MySpriteRenderer = gameObject.AddComponent<SpriteRenderer>();
        if (GameResourceManager.instance != null)
        {
            MySpriteRenderer.sprite = GameResourceManager.instance.LoadSprite(tile.DarkTile ? TILE_DARK_SPRITE : TILE_LIGHT_SPRITE);
            MySpriteRenderer.sharedMaterial = GameResourceManager.instance.TileMaterial;
        }
        MySpriteRenderer.enabled = tile.Active && !tile.InvisibleBrick;
        tile.AddIceFromZoomEvent.Register(updateContainersAfter);
        tile.AddCoverFromCannonEvent.Register(updateContainersAfter);
    }

    /// <summary>
    /// A cover the model lays on this tile (a zoom cloud's trail, a cannon's shot) is drawn once its delay has passed.
    /// </summary>
    private void updateContainersAfter(float delay)
    {
        LeanTween.delayedCall(gameObject, delay, UpdateTileWithContainers);
    }

    /// <summary>
    /// One border sprite per named side; an empty name draws nothing on that side.
    /// </summary>
    public void SetBorders(string top, string right, string bottom, string left, int topOrder, int rightOrder, int bottomOrder, int leftOrder)
    {
        addBorder(top, topOrder);
        addBorder(right, rightOrder);
        addBorder(bottom, bottomOrder);
        addBorder(left, leftOrder);
    }

    public BlockView GetSwappableBlock()
    {
        return Blocks[TileModel.SWAP_LAYER];
    }

    public bool HasSwappableBlock()
    {
        return Blocks[TileModel.SWAP_LAYER] != null;
    }

    public void SetSwappableBlock(BlockView block)
    {
        SetBlockAtLayer(TileModel.SWAP_LAYER, block);
    }

    public BlockView GetCompanionBlock()
    {
        return Blocks[TileModel.COMPANION_LAYER];
    }

    public void SetCompanionBlock(BlockView block)
    {
        SetBlockAtLayer(TileModel.COMPANION_LAYER, block);
    }

    public BlockView GetBlockForLayer(int layer)
    {
        return Blocks[layer];
    }

    /// <summary>
    /// The block view takes the slot and this tile becomes its tile (leaving its old one).
    /// </summary>
    public void SetBlockAtLayer(int layer, BlockView block)
    {
        if (block != null)
        {
            block.MyTileView = this;
        }
        Blocks[layer] = block;
    }

    /// <summary>
    /// The view of the block a conveyor moves, found where TileModel.TransportableBlock looks.
    /// </summary>
    public BlockView GetTransportable()
    {
        BlockView block = Blocks[TileModel.SWAP_LAYER];
        if (block == null)
        {
            block = Blocks[TileModel.STATIONARY_LAYER];
            if (block == null || block.Model == null || !block.Model.Transportable)
            {
                block = Blocks[TileModel.TRANSPORT_LAYER];
            }
        }
        return block;
    }

    /// <summary>
    /// Null empties every transportable slot, as TileModel.RemoveTransportableBlock does.
    /// </summary>
    public void SetTransportable(BlockView block)
    {
        if (block == null)
        {
            Blocks[TileModel.SWAP_LAYER] = null;
            Blocks[TileModel.STATIONARY_LAYER] = null;
            Blocks[TileModel.TRANSPORT_LAYER] = null;
        }
        else
        {
            SetBlockAtLayer(block.Model.Swappable ? TileModel.SWAP_LAYER : block.Model.TileLayer, block);
        }
    }

    public LargeObstacleView GetLargeObstacle()
    {
        return Blocks[TileModel.STATIONARY_LAYER] as LargeObstacleView;
    }

    public GeneratorView GetGenerator()
    {
        return Blocks[TileModel.STATIONARY_LAYER] as GeneratorView;
    }

    public TileView[] GetSurroundingTiles()
    {
        List<TileView> tiles = new List<TileView>();
        if (BoardUtil.BoardView != null)
        {
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    TileView tile = (dx != 0 || dy != 0) ? BoardUtil.BoardView.GetTile(X + dx, Y + dy) : null;
                    if (tile != null)
                    {
                        tiles.Add(tile);
                    }
                }
            }
        }
        return tiles.ToArray();
    }

    /// <summary>
    /// Makes the views match the model on every layer, plus the tile's egg, pitfall and spawner.
    /// </summary>
    public void UpdateTileWithBlocks()
    {
        for (int layer = 0; layer < Blocks.Length; layer++)
        {
            updateLayer(layer);
        }

        if (MyTileModel.MyGold != null && MyGold == null)
        {
            MyGold = spawnChild<GoldView>(GOLD_PREFAB);
            if (MyGold != null)
            {
                MyGold.InitFromGoldModel(MyTileModel.MyGold);
            }
        }
        if (MyTileModel.MyPitFall != null && MyPitfall == null)
        {
            MyPitfall = spawnChild<Match3.PitfallView>(PITFALL_PREFAB);
            if (MyPitfall != null)
            {
                MyPitfall.InitFromPitfallModel(MyTileModel.MyPitFall);
            }
        }
        if (MyTileModel.GetSpawnerTop() != null && SpawnerTop == null)
        {
            Transform spawner = spawnChild<Transform>(SPAWNER_PREFAB);
            if (spawner != null)
            {
                spawner.localPosition = new Vector3(0f, 1f, 0f);
                SpawnerTop = spawner;
            }
        }
    }

    public void UpdateTileWithSwappableBlock()
    {
        updateLayer(TileModel.SWAP_LAYER);
    }

    public void UpdateTileWithContainers()
    {
        updateLayer(TileModel.CONTAINER_LAYER);
    }

    /// <summary>
    /// Builds the view of a block the model just placed here (a power-up made by a match).
    /// </summary>
    public void SpawnBlockOnTile()
    {
        updateLayer(TileModel.SWAP_LAYER);
    }

    /// <summary>
    /// A new view for a block that falls in from a spawner; the board then drops it into place.
    /// </summary>
    public void OnSpawn(BlockModel block)
    {
        BlockView view = spawnBlockView(block);
        if (view != null)
        {
            SetSwappableBlock(view);
        }
    }

    public void SetActive()
    {
        setVisible(true, 1f);
    }

    /// <summary>
    /// Fades the blocks to alpha, and hides the ground too when hideTile is set.
    /// </summary>
    public void SetInactive(bool hideTile, float alpha)
    {
        setVisible(!hideTile, alpha);
    }

    private void setVisible(bool showTile, float alpha)
    {
        if (MySpriteRenderer != null)
        {
            MySpriteRenderer.enabled = showTile && MyTileModel.Active && !MyTileModel.InvisibleBrick;
        }
        for (int i = 0; i < _borders.Count; i++)
        {
            _borders[i].enabled = showTile;
        }
        for (int i = 0; i < Blocks.Length; i++)
        {
            if (Blocks[i] != null)
            {
                Blocks[i].SetAlpha(alpha);
            }
        }
    }

    private void updateLayer(int layer)
    {
        BlockModel model = MyTileModel.Blocks[layer];
        BlockView view = Blocks[layer];
        // A large obstacle covers several tiles; only the tile at its corner shows it.
        if (model != null && model.IsLarge && (model.X != X || model.Y != Y))
        {
            model = null;
        }

        if (view != null && (model == null || view.Model != model))
        {
            Blocks[layer] = null;
            view.DespawnBlock();
            view = null;
        }
        if (model != null && view == null)
        {
            view = spawnBlockView(model);
            if (view != null)
            {
                SetBlockAtLayer(layer, view);
            }
        }
    }

    private BlockView spawnBlockView(BlockModel block)
    {
        BlockView view = null;
        if (GameResourceManager.instance != null)
        {
            GameObject go = GameResourceManager.instance.SpawnGameObjectWithModel(block);
            if (go != null)
            {
                view = go.GetComponent<BlockView>();
                go.transform.SetParent(transform);
                go.transform.localPosition = Vector3.zero;
                if (view != null)
                {
                    view.InitFromBlockModel(block);
                }
            }
            else
            {
                Log.Warning(this, "No view for block " + block + " on " + MyTileModel);
            }
        }
        return view;
    }

    private T spawnChild<T>(string name) where T : Component
    {
        T component = null;
        if (GameResourceManager.instance != null)
        {
            GameObject go = GameResourceManager.instance.SpawnGameObject(name);
            if (go != null)
            {
                go.transform.SetParent(transform);
                go.transform.localPosition = Vector3.zero;
                component = go.GetComponent<T>();
            }
        }
        return component;
    }

    private void addBorder(string spriteName, int sortingOrder)
    {
        if (!string.IsNullOrEmpty(spriteName) && GameResourceManager.instance != null)
        {
            GameObject border = new GameObject(spriteName);
            border.transform.SetParent(transform);
            border.transform.localPosition = Vector3.zero;
            SpriteRenderer sprite = border.AddComponent<SpriteRenderer>();
            sprite.sprite = GameResourceManager.instance.LoadSprite(spriteName);
            sprite.sortingOrder = sortingOrder;
            _borders.Add(sprite);
        }
    }
}
