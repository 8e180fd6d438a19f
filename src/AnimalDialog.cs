/*
 * Data record for one animal dialog, marked for LitJson: tutorial ID, park name, duration and
 * dependency lists.
 */
using System;
using LitJson;

[Serializable]
public class AnimalDialog
{
	[JsonInclude]
	public string TutorialId;
	
	[JsonInclude]
	public string ParkName;
	
	[JsonInclude]
	public float Duration;
	
	[JsonInclude]
	public string[] AnimalDependencies;
	
	[JsonInclude]
	public string[] ProgressionDependencies;
}
