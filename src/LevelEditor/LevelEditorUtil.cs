using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor
{

	/// <summary>
	/// Small helpers used by the level editor.
	/// </summary>
	public class LevelEditorUtil
	{
		//--------------------------------------------------------------
		// Constants.
		//--------------------------------------------------------------

		/// <summary>
		/// This is the suffix applied to the Level Info HUD object that resides in the scene.
		/// </summary>
		public const string LEVEL_INFO_HUD = "LevelInfo";

		/// <summary>
		/// This is the child name of the text field in the HUD.
		/// </summary>
		public const string LEVEL_NUM_TEXT = "LevelNum";

		/// <summary>
		/// Looks only among go's direct children for one named objName, then falls back to the
		/// first Text on go or anywhere below it. The assert fires if neither search finds one.
		/// </summary>
		public static Text GetTextInGameObject(GameObject go, string objName = "Text")
		{
			Text text = null;

			Transform textChild = go.transform.Find(objName);
			if (textChild != null)
			{
				text = textChild.GetComponent<Text>();
			}
			else
			{
				text = go.GetComponentInChildren<Text>();
			}

			Assert.That(text != null, "GameObject (" + go.name + ") does not have text component in children");

			return text;
		}


		/// <summary>
		/// Gets the sprite renderer for block type.
		/// </summary>
		/// <returns>The sprite renderer for block type.</returns>
		/// <param name="key">Key.</param>
		public static SpriteRenderer GetSpriteRendererForBlockType(string key)
		{
			SpriteRenderer spriteRenderer = null;

			Assert.That(GameResourceManager.instance != null, "GameResource manager is null");

			// Convert key to format for level blocks.
			if (LayeredBlockModel.IsLayeredBlock(key))
			{
				// The type is needed because layered names carry a break count that the tables do
				// not key on.
				key = LayeredBlockModel.TypeFromStringName(key);
			}

			// BlockTable is checked before GameObjectTable, so a key found in both resolves to the
			// BlockView's renderer.
			if (GameResourceManager.instance.BlockTable.ContainsKey(key))
			{
				BlockView blockView = GameResourceManager.instance.BlockTable[key] as BlockView;
				spriteRenderer = blockView.GetComponent<SpriteRenderer>();
			}
			// cache load the object from within the resource object cache
			else if (GameResourceManager.instance.GameObjectTable.Contains(key))
			{
				GameObject prefabObject = GameResourceManager.instance.GameObjectTable[key] as GameObject;
				spriteRenderer = prefabObject.GetComponent<SpriteRenderer>();
			}

			Assert.That(spriteRenderer != null, "Could not get sprite renderer for block named: " + key);

			return spriteRenderer;
		}


		/// <summary>
		/// Gets the sprite for block type.
		/// </summary>
		/// <returns>The sprite for block.</returns>
		/// <param name="key">Level block factory key.</param>
		public static Sprite GetSpriteForBlockType(string key)
		{
			Assert.That(GameResourceManager.instance != null, "GameResource manager is null");

			Sprite sprite = null;
			SpriteRenderer blockRenderer = null;

			bool layeredBlock = false;
			int breaksNeeded = 0; // for layered blocks, this is how many breaks it takes to show which break number this is.
			// A sprite found here is replaced if the key also matches BlockTable or
			// GameObjectTable with a renderer below.
			if (GameResourceManager.instance.SpriteTable.Contains(key))
			{
				sprite = GameResourceManager.instance.LoadSprite(key);
			}
			else if (LayeredBlockModel.IsLayeredBlock(key))
			{
				// The break count is read before key is overwritten with its type, because the
				// type name no longer carries it.
				breaksNeeded = LayeredBlockModel.BreaksFromStringName(key);
				key = LayeredBlockModel.TypeFromStringName(key);
				layeredBlock = true;
			}

			if (GameResourceManager.instance.BlockTable.ContainsKey(key))
			{
				BlockView blockView = GameResourceManager.instance.BlockTable[key] as BlockView;
				blockRenderer = blockView.GetComponent<SpriteRenderer>();
				if (blockRenderer != null)
				{
					sprite = blockRenderer.sprite;
				}

				// breaksNeeded is 1-based: 3 selects SpritesFromAtlas[2]. A value of 0 or beyond
				// the atlas length keeps the renderer's own sprite.
				if (blockView is LayeredBlockView)
				{
					// make sure there is enough in the table
					if (layeredBlock && blockView.SpritesFromAtlas != null && breaksNeeded > 0 && breaksNeeded <= blockView.SpritesFromAtlas.Length)
					{
						sprite = blockView.SpritesFromAtlas[breaksNeeded - 1] as Sprite;
					}
				}
			}
			// cache load the object from within the resource object cache
			else if (GameResourceManager.instance.GameObjectTable.Contains(key))
			{
				GameObject prefabObject = GameResourceManager.instance.GameObjectTable[key] as GameObject;
				blockRenderer = prefabObject.GetComponent<SpriteRenderer>();
				if (blockRenderer != null)
				{
					sprite = blockRenderer.sprite;
				}

			}

			Assert.That(sprite != null, "Could not get sprite for block named: " + key);

			return sprite;
		}

		/// <summary>
		/// Gets the color for block type.
		/// </summary>
		/// <returns>The color for block.</returns>
		/// <param name="key">Level block factory key.</param>
		public static Color GetColorForBlockType(string key)
		{
			// Color.clear is the not-found marker, so a renderer whose colour is exactly (0,0,0,0)
			// also fails the assert.
			Color blockColor = Color.clear;

			SpriteRenderer blockRenderer = GetSpriteRendererForBlockType(key);

			if (blockRenderer != null)
			{
				blockColor = blockRenderer.color;
			}

			Assert.That(blockColor != Color.clear, "Could not get color for block named: " + key);
			return blockColor;
		}


		/// <summary>
		/// Recreates the folder.
		/// </summary>
		public static void RecreateFolder(string path)
		{
			FileInfo fileInfo = new FileInfo(path);

			if (Directory.Exists(path))
			{
				LevelEditorUtil.DeleteDirectory(path, true);
			}

			try
			{
				// fileInfo.Directory is the parent of the last path segment. Only with a trailing
				// separator, as in "Levels/Out/", is it the folder itself.
				fileInfo.Directory.Create();
			}
			catch (Exception e)
			{
				// A failed create is only logged, so callers get no exception.
				Log.Error(typeof(LevelEditorUtil), e.ToString());
			}
		}

		/// <summary>
		/// Children are emptied first because the non-recursive Directory.Delete fails on a
		/// non-empty folder. With isRecursive false, any subfolder makes that final delete fail and
		/// only be logged. Each failing file is logged and the loop goes on.
		/// </summary>
		public static void DeleteDirectory(string path, bool isRecursive)
		{
			if (isRecursive)
			{
				string[] dirs = Directory.GetDirectories(path);
				foreach (string dirPath in dirs)
				{
					DeleteDirectory(dirPath, isRecursive);
				}
			}

			string[] files = Directory.GetFiles(path);

			foreach (string filePath in files)
			{
				try
				{
					FileAttributes attributes = File.GetAttributes(filePath);

					if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
					{// throws exception if the file is marked as readonly.
						// The XOR can only clear the flag because the check above proved it set.
						File.SetAttributes(filePath, attributes ^ FileAttributes.ReadOnly);
					}
					File.Delete(filePath);
				}
				catch (Exception e)
				{
					Log.Error(typeof(LevelEditorUtil), e.ToString());
				}
			}

			try
			{
				Directory.Delete(path);
			}
			catch (Exception e)
			{
				Log.Error(typeof(LevelEditorUtil), e.ToString());
			}
		}
	}
}
