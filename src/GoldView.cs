/*
 * Displays a gold piece. InitFromGoldModel resets the projectile depth counter, hides the base
 * sprite, subscribes to the model's collect event and loads egg geometry asynchronously. GeoLoaded
 * parents that geometry, offsets it in z, tilts it randomly and starts it at a random idle frame.
 * A collect event runs collect after its delay. Collect runs once, launching a GoldProjectile at
 * the next z slot and despawning the block. Despawning unsubscribes, returns the geometry and
 * cancels a pending collect.
 */
using UnityEngine;

public class GoldView : SpriteObject  
{
	public GoldModel MyGoldModel;
    [SerializeField]
    private GoldProjectile _projectilePrefab;
    [SerializeField]
    private Transform _visualsParent;
    [SerializeField]
    private SpriteRenderer _foregroundSprite;
    [SerializeField]
    private SpriteRenderer _backgroundSprite;
    
    private const string IDLE_ANIM = "Idle";

    private bool collected = false;

    private GameObject _goldGeo;

	/// <summary>
	/// Static, so every GoldView shares one sequence of projectile depths.
	/// </summary>
	private static float _nextZ;
	private const float _zIncrement = 3.0f;
	private const float _zMin = -80;
	private const float _zMax = -20;

	public void InitFromGoldModel(GoldModel gm)
	{

		// Each initialization resets the shared counter to _zMax for all gold views.
		_nextZ = _zMax;
		RefreshZDepth();

        if(_backgroundSprite != null)
        {
            sortSpriteZDepth(_backgroundSprite);
        }
        if(_foregroundSprite != null)
        {
            sortSpriteZDepth(_foregroundSprite);
        }
       
        if(_childSprite != null)
        {
            _childSprite.enabled = false;
        }

		MyGoldModel = gm;
		collected = false;
		transform.localScale = Vector3.one;

		MyGoldModel.RegisterForCollectGoldEvent (new GoldModel.CollectHandler (onCollect));

        AssetLoader.Spawn<BoardAnimalLoader>(gameObject, "Pfegg_geo.prefab", GeoLoaded);
	}

    public void GeoLoaded(GameObject geoObj)
    {
        if(geoObj != null)
        {
            _goldGeo = geoObj;

            Animator anim = geoObj.GetComponent<Animator>();
            if (anim != null)
            {
                // A random start point keeps neighbouring pieces from idling in sync.
                float normalizedTime = Random.value;
                anim.Play(IDLE_ANIM, -1, normalizedTime);
            }

            _goldGeo.transform.SetParent(_visualsParent, false);
            float offset = BoardUtil.GetSpriteLayerOffset("GamePieceOver") + -0.4f;
            Vector3 goldPos = _goldGeo.transform.localPosition;
            _goldGeo.transform.localPosition = new Vector3(goldPos.x, goldPos.y, offset);

            float maxZRot = GameConfig.instance.Board.EggRotationDegreeRange;
            // The tilt is uniform within plus or minus EggRotationDegreeRange degrees.
            float randZRotation = Random.Range(-maxZRot, maxZRot);
            _goldGeo.transform.localRotation = Quaternion.Euler(0,0, randZRotation);
        }
    }

	private void onCollect(float delay)
	{
		Util.Invoke(this, collect, delay);
	}

	private void collect()
	{
		// Guards against a second collect and against collecting after despawn.
		if (!collected && !_despawned) 
		{
			collected = true;
            if(_projectilePrefab != null)
            {
                GoldProjectile projectileInstance = UnityEngine.Object.Instantiate<GoldProjectile>(_projectilePrefab);
                if(projectileInstance != null)
                {
                    projectileInstance.transform.SetParent(BoardUtil.BoardRoot.transform, true);
                    projectileInstance.ShouldWaddleOffscreen = true;
                    Vector3 position = transform.position;
					float zPosition = getNextProjectileOffset();
                    projectileInstance.transform.position = new Vector3(position.x, position.y, zPosition);
                }
            }
			DespawnBlock ();
		}
	}
		
	private float getNextProjectileOffset()
    {
        // Returns the current slot, then steps down 3. Example: -20, -23, …, -77, -80; the next
        // step gives -83, which is below -80 and wraps to -20, giving 21 slots.
        float top = _nextZ;
        _nextZ -= _zIncrement;
        if (_nextZ < _zMin)
        {
            _nextZ = _zMax;
        }
        return top; 
    }

	public override void DespawnBlock ()
	{
		MyGoldModel.UnregisterForCollectGoldEvent(new GoldModel.CollectHandler(onCollect));
		base.DespawnBlock ();
	}

    protected override void OnDespawned()
    {
        base.OnDespawned();
        if(_goldGeo != null)
        {
            AssetLoader.Despawn(gameObject, _goldGeo);
        }

        // A collect still waiting on its delay is cancelled, so it cannot fire on a despawned
        // piece.
        Util.CancelInvoke(this, collect);
    }
}
