using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The world-map tutorials, kept in Resources/FTUEConfig and edited through WFTUEEditor.
/// </summary>
public class FTUEConfig : ScriptableObject
{
	private static FTUEConfig _instance;

	public static FTUEConfig instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = Resources.Load("FTUEConfig") as FTUEConfig;
			}
			return _instance;
		}
	}

	public List<FTUEData> Tutorials = new List<FTUEData>();

	/// <summary>
	/// The tutorial with this name, or null.
	/// </summary>
	public FTUEData GetType(string name)
	{
		return Tutorials.Find(t => t.Name == name);
	}

	/// <summary>
	/// Reads the asset again, dropping unsaved edits.
	/// </summary>
	public void Reload()
	{
		_instance = Resources.Load("FTUEConfig") as FTUEConfig;
	}
}
