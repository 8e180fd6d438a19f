/*
 * Generic loader of a class type T keyed by a location key. It reports completion through
 * LoadCompletedEvent or a callback, flags errors, and can release the loaded object.
 */
using System;

public interface ILoader<T> where T : class
{
    string LocationKey { get; }
    T LoadedObject { get; }
    bool IsError { get; }
    LANVANIAEvent<bool, ILoader<T>> LoadCompletedEvent { get; }

    void LoadObject();
    void LoadObject(Action<LoadResult<T>> callback);
    void ReleaseLoadedObject();
};
