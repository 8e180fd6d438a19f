using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps one RenderTexture per display code, a use count per code, and the icons waiting on a code
/// that is still loading.
/// </summary>
public class AnimalIconManager
{
	private static AnimalIconManager _instance;
	
	private Dictionary<string, List<AnimalIcon>> _pendingIcons;
	private Dictionary<string, RenderTexture> _textures;
	private Dictionary<string, int> _tracking;
	
	public AnimalIconManager() 
	{
		_pendingIcons = new Dictionary<string, List<AnimalIcon>>();
		_textures = new Dictionary<string, RenderTexture>();
		_tracking = new Dictionary<string, int>();
	}
	
	public static AnimalIconManager instance {
		get{
			if (_instance == null){
				_instance = new AnimalIconManager();
			}
			return _instance;
		}
	}
	
	public void Clear(bool force = false) 
	{
		// Track keys to remove, since we can't modify a dictionary while enumerating it.
		HashSet<string> keys = new HashSet<string>();
		foreach (var kvp in _textures) 
		{	// we need to dump all the values when the force flag is true
			// Without force, only textures whose use count has dropped to zero and been removed
			// are freed; counted ones survive.
			if ((force || !_tracking.ContainsKey(kvp.Key)))
			{
				var texture = kvp.Value;
				Util.FreeRenderTexture(ref texture);
				keys.Add(kvp.Key);
			}
		}
		
		// clean up all the keys we dumped
		foreach (var key in keys) 
		{
			_textures.Remove(key);
			_tracking.Remove(key);
		}
	}
	
	// called when we need to get a RenderTexture on an AnimalIcon
	public RenderTexture FetchTexture(string displayCode) {
		RenderTexture getTexture = null;
		
		//do we have one?
		if (_textures.ContainsKey(displayCode))
		{
			getTexture = _textures[displayCode];
		}
		
		return getTexture;
	}
	
	public void Increment(string displayCode) 
	{
		if (!_tracking.ContainsKey(displayCode))
			_tracking.Add(displayCode, 1);
		else
			_tracking[displayCode] += 1;
		
	}
	
	public void Decrement(string displayCode) 
	{
		if (_tracking.ContainsKey(displayCode)) 
		{
			_tracking[displayCode] -= 1;
			if (_tracking[displayCode] <= 0)
			{
				_tracking.Remove(displayCode);
			}
		}
		
		checkThreshold();
	}
	
	// called when we have a RenderTexture already created and we need to hand it to AnimalIconManager to keep track of it
	public void Upload(string displayCode, RenderTexture texture) 
	{
		// Each upload counts as one use, so the uploader must later call Decrement to let the
		// texture be freed.
		Increment(displayCode);
		_textures[displayCode] = texture;
		if (_pendingIcons.ContainsKey(displayCode))
		{
			// Icons cancelled meanwhile report IsAnimalLoading false and are skipped rather than
			// handed the texture.
			for (int count = 0; count < _pendingIcons[displayCode].Count; count++) 
			{
				AnimalIcon icon = _pendingIcons[displayCode][count];
				
				// Do a defensive check - the object might be null or it might have been cancelled
				if (icon != null && icon.IsAnimalLoading)
				{
					icon.ApplyAnimalRenderTexture(texture);
				}
			}
			_pendingIcons.Remove(displayCode);
		}
	}
	
	public void Register(AnimalIcon animal) 
	{
		if (animal != null)
		{
			// check to see if we've already got anything loading
			if (!_pendingIcons.ContainsKey(animal.DisplayCode))
			{
				_pendingIcons.Add(animal.DisplayCode, new List<AnimalIcon>());
				animal.TriggerLoad();
			}
			else
			{
				_pendingIcons[animal.DisplayCode].Add(animal);
            }
		
			checkThreshold();
        }		
	}
	
	public void Remove(AnimalIcon animal) 
	{
		if (_pendingIcons.ContainsKey(animal.DisplayCode)) 
		{
			// Remove fails for the first icon, which was never listed, so the last non-null waiter
			// is popped and made to load in its place.
			if (!_pendingIcons[animal.DisplayCode].Remove(animal)) 
			{
				// bonafide crazy town stuff here. Apparently we can get a null object that we
				// need to walk back to find something that is not null
				AnimalIcon icon = null;
				int count = _pendingIcons[animal.DisplayCode].Count;
				while (icon == null && count > 0) 
				{
					icon = _pendingIcons[animal.DisplayCode][count - 1];
					_pendingIcons[animal.DisplayCode].RemoveAt(count - 1);
					count = _pendingIcons[animal.DisplayCode].Count;
				}
				
				if (icon != null)
				{
					// This is technically a kill, so call the animal to load again
					// Ex: A new load is triggered due to cancel
					icon.TriggerLoad();
				}
				
				// When no waiter is left, the entry goes too, so the next Register starts a new
				// load.
				if (count <= 0) 
				{
					_pendingIcons.Remove(animal.DisplayCode);
                }
				
			}
		}
	}
	
	private void checkThreshold() 
	{
		// Over 50 textures, every texture without a use count is freed at once.
		if (_textures.Count > 50) {
			// dump all untracked textures in one go
			Clear();
		}	
	}
}
