using UnityEngine;

/// <summary>
/// A pooled board object drawn by a child sprite: sprite, colour, material, sorting and depth.
/// _childSprite is the drawn sprite, _childTransform the child that moves and scales, and
/// _localTransform the inner one that squashes; _parentSprite gives the default sorting layer.
/// </summary>
public class SpriteObject : PoolObject
{
    /// <summary>
    /// Depth step per sorting order, so higher orders draw in front.
    /// </summary>
    private const float Z_PER_ORDER = 0.01f;

    [SerializeField] protected SpriteRenderer _childSprite;
    [SerializeField] protected Transform _childTransform;
    [SerializeField] protected Transform _localTransform;
    [SerializeField] protected SpriteRenderer _parentSprite;

    /// <summary>
    /// Set once DespawnBlock has run, until the pool hands the object out again.
    /// </summary>
    protected bool _despawned;

    public override void PoolSpawnInit()
    {
        _despawned = false;
    }

    /// <summary>
    /// Runs once per spawn.
    /// </summary>
    public override void DespawnBlock()
    {
        if (!_despawned)
        {
            _despawned = true;
            base.DespawnBlock();
        }
    }

    /// <summary>
    /// Sent by the pool when the object goes back to it.
    /// </summary>
    protected virtual void OnDespawned()
    {
    }

    protected virtual void OnDisable()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    public virtual void SetSprite(Sprite sprite)
    {
        if (_childSprite != null)
        {
            _childSprite.sprite = sprite;
        }
    }

    public void SetSpriteColor(Color color)
    {
        if (_childSprite != null)
        {
            _childSprite.color = color;
        }
    }

    public void SetSpriteMaterial(Material material)
    {
        if (_childSprite != null)
        {
            _childSprite.material = material;
        }
    }

    public virtual void SetAlpha(float alpha)
    {
        if (_childSprite != null)
        {
            Color color = _childSprite.color;
            color.a = alpha;
            _childSprite.color = color;
        }
    }

    public SpriteRenderer GetSpriteRenderer()
    {
        return _childSprite;
    }

    public Transform GetChildTransform()
    {
        return _childTransform;
    }

    public virtual void SetChildScale(Vector3 scale)
    {
        if (_childTransform != null)
        {
            _childTransform.localScale = scale;
        }
    }

    public int GetSpriteSortingOrder()
    {
        return _childSprite != null ? _childSprite.sortingOrder : 0;
    }

    public virtual void SetSpriteSortingOrder(int order)
    {
        if (_childSprite != null)
        {
            _childSprite.sortingOrder = order;
            RefreshZDepth();
        }
    }

    public string GetSpriteSortingLayer()
    {
        return _childSprite != null ? _childSprite.sortingLayerName : string.Empty;
    }

    public virtual void SetSpriteSortingLayer(string layer)
    {
        if (_childSprite != null)
        {
            _childSprite.sortingLayerName = layer;
        }
    }

    /// <summary>
    /// Back to the parent sprite's layer.
    /// </summary>
    public virtual void ResetSpriteSortingLayer()
    {
        if (_childSprite != null && _parentSprite != null)
        {
            _childSprite.sortingLayerName = _parentSprite.sortingLayerName;
        }
    }

    public void RefreshZDepth()
    {
        if (_childSprite != null)
        {
            sortSpriteZDepth(_childSprite);
        }
    }

    /// <summary>
    /// Places the sprite's depth by its sorting order.
    /// </summary>
    protected static void sortSpriteZDepth(SpriteRenderer sprite)
    {
        Vector3 position = sprite.transform.localPosition;
        position.z = -sprite.sortingOrder * Z_PER_ORDER;
        sprite.transform.localPosition = position;
    }

    /// <summary>
    /// Puts an effect just in front of the piece's sprite.
    /// </summary>
    protected void SortEffectZDepth(GameObject effect)
    {
        if (_childSprite != null)
        {
            Vector3 position = effect.transform.localPosition;
            position.z = _childSprite.transform.localPosition.z - Z_PER_ORDER;
            effect.transform.localPosition = position;
        }
    }
}
