using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game-wide events by type. A handler gets the object passed to TriggerEvent, or null. A handler
/// registered twice is called twice. QueueForEvent handlers run once, on the next trigger of their
/// type, and are then dropped. TICK is triggered from here once a second of real time, by a kept
/// "WorldEventManager" object made on the first registration.
/// </summary>
public class WorldEventManager : MonoBehaviour
{
	private const float TICK_SECONDS = 1f;

	private static WorldEventManager instance;
	private static Dictionary<WorldEventType, List<Action<object>>> _handlers = new Dictionary<WorldEventType, List<Action<object>>>();
	private static Dictionary<WorldEventType, List<Action<object>>> _queued = new Dictionary<WorldEventType, List<Action<object>>>();

	private float _nextTick;

	public static void RegisterForEvent(WorldEventType type, Action<object> handler)
	{
		add(_handlers, type, handler);
	}

	/// <summary>
	/// Also takes the handler off the queue of one-shot handlers.
	/// </summary>
	public static void UnRegisterForEvent(WorldEventType type, Action<object> handler)
	{
		List<Action<object>> list;
		if (_handlers.TryGetValue(type, out list))
		{
			list.Remove(handler);
		}
		if (_queued.TryGetValue(type, out list))
		{
			list.Remove(handler);
		}
	}

	public static void QueueForEvent(WorldEventType type, Action<object> handler)
	{
		add(_queued, type, handler);
	}

	/// <summary>
	/// Registered handlers run first, then the queued ones. Handlers added while it runs wait for
	/// the next trigger.
	/// </summary>
	public static void TriggerEvent(WorldEventType type, object param = null)
	{
		Action<object>[] queued = null;
		List<Action<object>> list;
		if (_queued.TryGetValue(type, out list) && list.Count > 0)
		{
			queued = list.ToArray();
			list.Clear();
		}

		if (_handlers.TryGetValue(type, out list) && list.Count > 0)
		{
			Action<object>[] handlers = list.ToArray();
			for (int i = 0; i < handlers.Length; ++i)
			{
				handlers[i](param);
			}
		}

		if (queued != null)
		{
			for (int i = 0; i < queued.Length; ++i)
			{
				queued[i](param);
			}
		}
	}

	private static void add(Dictionary<WorldEventType, List<Action<object>>> table, WorldEventType type, Action<object> handler)
	{
		if (instance == null)
		{
			GameObject go = new GameObject("WorldEventManager");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<WorldEventManager>();
		}

		List<Action<object>> list;
		if (!table.TryGetValue(type, out list))
		{
			list = new List<Action<object>>();
			table[type] = list;
		}
		list.Add(handler);
	}

	void Awake()
	{
		_nextTick = Time.realtimeSinceStartup + TICK_SECONDS;
	}

	void Update()
	{
		if (Time.realtimeSinceStartup >= _nextTick)
		{
			_nextTick = Time.realtimeSinceStartup + TICK_SECONDS;
			TriggerEvent(WorldEventType.TICK);
		}
	}
}
