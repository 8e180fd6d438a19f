using UnityEngine;

/// <summary>
/// Encapsulated results of the loader's Load result.
/// </summary>
public class LoadResult<T> where T : class
{
	/// <summary>
	/// Both values are fixed at construction; the setters are private.
	/// </summary>
	public LoadResult(ILoader<T> loader, bool isSuccess)
	{
		Loader = loader;
		IsSuccess = isSuccess;
	}
	
	public ILoader<T> Loader{get; private set;}
	
	public bool IsSuccess{get; private set;}
}
