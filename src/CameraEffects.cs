/*
 * Keeps reference counts for blur, dim and world hiding so overlapping requests combine, raising
 * EffectChangedEvent only when a count crosses zero. ShowWorld is inverted: HasWorld is true while
 * no caller is hiding the world.
 */
using UnityEngine;

public static class CameraEffects
{
	public static LANVANIAEvent EffectChangedEvent = new LANVANIAEvent();

	private static int worldRefCount;

	private static int blurRefCount;

	private static int dimRefCount;

	public static bool HasBlur
	{
		get
		{
			return blurRefCount > 0;
		}
	}

	public static bool HasDim
	{
		get
		{
			return dimRefCount > 0;
		}
	}

	public static bool HasWorld
	{
		get
		{
			return worldRefCount == 0;
		}
	}

	public static void Init()
	{
		worldRefCount = 0;
		blurRefCount = 0;
		dimRefCount = 0;
	}

	public static void ShowBlur(bool show)
	{
		updateRefCount(ref blurRefCount, show);
	}

	public static void ShowDim(bool show)
	{
		updateRefCount(ref dimRefCount, show);
	}

	public static void ShowWorld(bool show)
	{
		updateRefCount(ref worldRefCount, !show);
	}

	/// <summary>
	/// Example: two ShowDim(true) calls take dim from 0 to 1 (event) and then to 2. The first
	/// ShowDim(false) gives 1 with no event, and the second gives 0 with an event. Extra decrements
	/// stay at 0.
	/// </summary>
	private static void updateRefCount(ref int refCount, bool inc)
	{
		bool flag = refCount == 0;
		if (inc)
		{
			refCount++;
		}
		else
		{
			refCount = Mathf.Max(0, refCount - 1);
		}
		bool flag2 = refCount == 0;
		if (flag != flag2)
		{
			EffectChangedEvent.Invoke();
		}
	}
}
