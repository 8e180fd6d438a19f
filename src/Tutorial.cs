/*
 * Serializable record of a tutorial name, turned into JSON by LitJson's JsonMapper.
 */
using System;
using LitJson;
using LitJson.Extensions;

[Serializable]
public class Tutorial
{
	public string Name;
	
	public string ToJson( bool compressed = false )
	{
		return JsonMapper.ToJson( this, false );
	}
}
