/*
 * Non-swappable, non-matchable block that occupies a Width by Height area, 1 by 1 by default. It
 * tracks whether it has been collected and notifies handlers the first time. ToJson writes either
 * a compact LitJson object or a Unity JsonUtility dump, and Copy rebuilds a new instance from the
 * latter.
 */
using UnityEngine;
using LitJson;
using System.Text;

[System.Serializable]
public class PopsicleModel : BlockModel 
{
	public const string JSON_WIDTH = "pWidth";
	public const string JSON_HEIGHT = "pHeight";
	public const string JSON_POP_ID = "pId";
	
	public int PopsicleId;
	public int Width;
	public int Height;
	
	[SerializeField]
	private bool _collected;

	public delegate void CollectHandler ();
	
	public PopsicleModel() : base()
	{
		Width = 1;
		Height = 1;
		Type = BlockTypes.POPSICLE;
		Color = BlockColors.NONE;
		Swappable = false;
		Matchable = false;
		TileLayer = 12;
	}
	
	/// <summary>
	/// The empty delegate lets Collect invoke the event safely when no handlers are registered.
	/// </summary>
	private event CollectHandler _collectEvent = delegate {};
	
	public void RegisterForCollectEvent(CollectHandler handler)
	{
		_collectEvent += handler;
	}
	
	public void UnregisterForCollectEvent(CollectHandler handler)
	{
		_collectEvent -= handler;
	}
	
	/// <summary>
	/// Reports success without calling the base Break, so breaking leaves the popsicle's state
	/// unchanged.
	/// </summary>
	public override bool Break (float delay = 0, bool ignoreEffect = false)
	{
		return true;
	}
	
	public bool Collected()
	{
		return _collected;
	}
	
	public void Collect()
	{
		if(!_collected)
		{
			// Handlers run before _collected is set, so during the callback Collected() still
			// returns false. Later calls do nothing.
			_collectEvent();
			_collected = true;
		}
	}
	
	public override string ToString ()
	{
		return Type.ToString().ToLower();
	}
	
	public override string ToJson (bool compressed = false, JsonWriter writer = null)
	{
		StringBuilder builder = new StringBuilder();
		
		string toReturn = string.Empty;
		if(compressed)
		{
			// When the caller passes a writer, the object is written into that writer. The
			// returned string then comes from the local builder, which received nothing.
			if(writer == null)
			{
				writer = new JsonWriter(builder);
			}
			writer.WriteObjectStart();
			writer.WritePropertyName("name");
			writer.Write(ToString ());
			writer.WritePropertyName(JSON_WIDTH);
			writer.Write(Width);
			writer.WritePropertyName(JSON_HEIGHT);
			writer.Write(Height);
			writer.WritePropertyName(JSON_POP_ID);
			writer.Write(PopsicleId);
			writer.WriteObjectEnd();
			toReturn = builder.ToString();
		}
		else
		{
			toReturn = UnityEngine.JsonUtility.ToJson(this);
		}
		
		return toReturn;
	}
	
	public override BlockModel Copy ()
	{
		return JsonUtility.FromJson<PopsicleModel> (ToJson());
	}
}
