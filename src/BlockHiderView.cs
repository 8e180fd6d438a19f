/*
 * Shows a layered block that covers a hidden block. On init it draws the hidden block's sprite
 * just behind its own and subscribes BlockUncovered to the model. When the model reports the block
 * uncovered, a view for the revealed block is spawned and set on the tile at the hidden block's
 * layer. Break places its effect at a locator chosen per layer.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlockHiderView : LayeredBlockView
{
	public BlockHiderModel MyBlockHider;
	public SpriteRenderer HiddenBlockSprite;

	public override BlockModel Model
	{
		get
		{
			return MyBlockHider;
		}
		set
		{
			MyBlockHider = value as BlockHiderModel;
		}
	}

	protected override LayeredBlockModel LayeredBlock
	{
		get { return MyBlockHider; }
	}

	public void BlockUncovered(BlockModel block)
	{
		GameObject go = GameResourceManager.instance.SpawnGameObjectWithModel(block);
		BlockView blockView = go.GetComponent<BlockView>();
		if (blockView != null)
		{
			blockView.InitFromBlockModel(block);
			if (MyTileView != null)
			{
				// The view goes on the layer stored in the hidden block, not the layer of the
				// block passed in.
				MyTileView.SetBlockAtLayer(MyBlockHider.HiddenBlock.TileLayer, blockView);
			}
		}
	}
	
	public override void InitFromBlockModel(BlockModel model)
	{
		Assert.That(HiddenBlockSprite != null, "Corrupted Prefab! Make sure prefab has a sprite child and it is referenced by parent");	
		
		MyBlockHider = model as BlockHiderModel;
		if (MyBlockHider != null && MyBlockHider.HiddenBlock != null)
		{
			string blockName = MyBlockHider.HiddenBlock.ToString();
			// The sprite is looked up in SpriteTable by the hidden block's ToString text.
			HiddenBlockSprite.sprite = GameResourceManager.instance.SpriteTable[blockName] as Sprite;
			
			SpriteRenderer mySprite = gameObject.GetComponent<SpriteRenderer>();
			if (mySprite != null)
			{
				// One sorting order below this block's own sprite draws the hidden sprite behind
				// it.
				HiddenBlockSprite.sortingOrder = mySprite.sortingOrder - 1;
			}
			
			MyBlockHider.RegisterForBlockUncoverEvent(BlockUncovered);
		}
		
		base.InitFromBlockModel(model);
	}
	
	public override void UnregisterForEvents()
	{
		base.UnregisterForEvents();
		// This undoes the registration made in InitFromBlockModel.
		MyBlockHider.UnregisterForBlockUncoverEvent(BlockUncovered);
	}

	public List<Transform> effectLocators;
	public override void Break(float delay)      
	{		
		// The index is Breaks minus one. With Breaks = 2, effectLocators[1] is used. With Breaks =
		// 0, or an index past the end of the list, the effect falls back to _childTransform.
		int layerIndex = (LayeredBlock.Breaks - 1);
		Transform spawnLocation = _childTransform;
		if( effectLocators != null && layerIndex >= 0 && layerIndex < effectLocators.Count )
		{
			spawnLocation = effectLocators[layerIndex];
		}
		BreakAtLocation( delay, spawnLocation.position );
	}

	public override void DestroyBlock()
	{
		baseDestroyBlock();
	}

	protected override void breakLayer()
	{		
		Shake(0.4f, 5f, GameConfig.instance.Board.BlockHiderShakeCurve, 0f);
	}
}
