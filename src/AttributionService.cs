/*
 * Coordinates attribution reporting. EarlyInit chooses an implementation based on whether the
 * start-up object has its prefab. Init starts the provider from ServiceManager, then that
 * implementation, then one tracker for each one-time event type not yet fired. Purchases and other
 * events are passed straight to the provider. A tracker removes itself through RemoveTracker once
 * it fires. Awake creates the tracker dictionary, so it must run before Init or RemoveTracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AttributionEventTypeUtil
{
    public static string GetNameString(this AttributionEventType eventType)
    {
        string eventString = eventType.ToString();
        return eventString;
    }

    /// <summary>
    /// Returns every AttributionEventType value except Sale, in enum order. Sale is excluded
    /// because it is reported per purchase rather than once.
    /// </summary>
    public static List<AttributionEventType> GetEveryOneTimeEventType()
    {
        var listOfEvents = new List<AttributionEventType>();

        IEnumerable<AttributionEventType> values = Enum.GetValues(typeof(AttributionEventType)).Cast<AttributionEventType>();
        foreach (var eventType in values)
        {
            if (eventType != AttributionEventType.Sale)
            {
                listOfEvents.Add(eventType);
            }
        }

        return listOfEvents;
    }
}

public class AttributionService : MonoBehaviour
{
    /// <summary>
    /// Holds one tracker per event type, keyed by type, for as long as that tracker is waiting to
    /// fire.
    /// </summary>
    Dictionary<AttributionEventType, OneTimeAttributionEventTracker> _attributionEventTrackers;
    // The install tracker the start-up object brings, started before Init.
    IAttributionImplemention _implementation;

    public string AdvertiserId { get { return ServiceManager.AttributionProvider.AdvertiserId; } }

    void Awake()
    {
        _attributionEventTrackers = new Dictionary<AttributionEventType, OneTimeAttributionEventTracker>();
    }

    /// <summary>
    /// The start-up object's early hand-over: the Kochava tracker its prefab brings is started
    /// here, ahead of Init; without the prefab attribution is not supported.
    /// </summary>
    public void EarlyInit(AttributionStartUp attributionStartUp)
    {
        // With no prefab, the stub implementation is used, so EarlyInit always leaves
        // _implementation set.
        if (attributionStartUp.KochavaAnalyticsPrefab != null)
        {
            _implementation = new KochavaAttributionImplemention();
        }
        else
        {
            _implementation = new StubAttributionImplemention();
        }
        _implementation.EarlyInit(attributionStartUp);
    }

    public void Init()
    {
        ServiceManager.AttributionProvider.Init();
        // The null check covers an Init that runs without EarlyInit having been called first.
        if (_implementation != null)
        {
            _implementation.Init();
        }

        foreach (AttributionEventType type in AttributionEventTypeUtil.GetEveryOneTimeEventType())
        {
            // Types already recorded in PlayerState get no tracker, so a one-time event is not
            // re-armed on later launches.
            bool alreadyFired = PlayerState.HasFiredAttributionEvent(type);
            if (!alreadyFired)
            {
                _attributionEventTrackers[type] = new OneTimeAttributionEventTracker(type);
            }
        }
    }

    public void ReportPurchase()
    {
        FireEvent(AttributionEventType.Sale);
    }

    public void FireEvent(AttributionEventType eventType)
    {
        ServiceManager.AttributionProvider.FireEvent(eventType);
    }

    /// <summary>
    /// Called by a tracker after it fires. Removing a type that has no entry does nothing.
    /// </summary>
    public void RemoveTracker(OneTimeAttributionEventTracker eventTracker)
    {
        if (eventTracker != null)
        {
            _attributionEventTrackers.Remove(eventTracker.EventType);
        }
    }
}
