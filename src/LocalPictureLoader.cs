using UnityEngine;

using Object = UnityEngine.Object;

/// <summary>
/// This class is intended as a temporary hack, since
/// we are currently using ILoaders for all images. 
/// This gives us the ability to load our own (in-project)
/// images. 
/// 
/// In the long term, I would prefer to have ILoaders 
/// for all "types of things" rather than use a different
/// system for pure local loading.  That might mean 
/// LocalSpriteLoader, LocalAudioLoader, etc, or a
/// more generic LocalResourceLoader.
/// </summary>
public class LocalPictureLoader : ILoader<Texture2D>
{
	string _imagePath;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="LocalPictureLoader"/> 
	/// class.
	/// </summary>
	/// <param name='imagePath'>
	/// Image path.
	/// </param>
	public LocalPictureLoader(string imagePath)
	{
		_imagePath = imagePath;
		
		LoadCompletedEvent = new LANVANIAEvent<bool, ILoader<Texture2D>>();
		
		// The texture loads synchronously here from a Resources path. It is null when no asset is
		// found at that path.
		LoadedObject = Resources.Load<Texture2D>(imagePath);
	}
	
	/// <summary>
	/// Gets the loaded object (the image).
	/// </summary>
	public Texture2D LoadedObject { get; private set; }
	
	/// <summary>
	///  Gets the flag indicating whether we experienced an error loading.
	/// </summary>
	public bool IsError { get; private set; }
	
	/// <summary>
	/// Gets the Load completed event.
	/// </summary>
	public LANVANIAEvent<bool, ILoader<Texture2D>> LoadCompletedEvent { get; private set; }
	
	/// <summary>
	/// The key is the Resources path given to the constructor.
	/// </summary>
	public string LocationKey { get { return _imagePath; } }
	
	public void LoadObject()
	{
		LoadObject(null);
	}
	
	/// <summary>
	/// Load the image.
	/// </summary>
	/// <param name='callback'>
	/// A callback to be invoked after the image has been loaded.
	/// </param>
	public void LoadObject(System.Action<LoadResult<Texture2D>> callback)
	{
		// Ensure that we always send the callback a result.
		if (callback != null)
		{
			// Loading already happened in the constructor, so the callback and then the event fire
			// at once. Both always report true.
			callback(new LoadResult<Texture2D>(this, true));
		}		
		
		// Invoke the LoadCompleted event
		this.LoadCompletedEvent.Invoke(true, this);
	}
	
	/// <summary>
	/// Releases the loaded object.
	/// </summary>
	public void ReleaseLoadedObject()
	{
		// Make sure the asset is destroyed.
		if (LoadedObject != null)
		{
			// Destroy takes effect later in the frame. Clearing the property below stops this
			// loader from handing the texture out again.
			Object.Destroy(LoadedObject);
		}
	
		// Make sure that we clear the LoadedObject so it can't be accessed again.
		LoadedObject = null;
	}
}
