/*
 * Declares a handle returned by registering an object under an optional key, and a persistence
 * service that flushes by key or by source and commits. An internal form also stores data for a
 * handle.
 */
using System;
using System.Collections.Generic;

namespace gs.persist
{
    public interface PersistenceHandle
    {
        bool Ok { get; }

        string Key { get; }

        /// <summary>
        /// callback is optional and receives a bool.
        /// </summary>
        void Persist(Action<bool> callback = null);

        void Unregister();
    }

    public interface Persistence
    {
        /// <summary>
        /// key defaults to null.
        /// </summary>
        PersistenceHandle register(Persistable source, string key = null);
        void flush(string key);        
        void flush(Persistable source);
        void Commit();

		bool isSupported { get; }
    }

    /// <summary>
    /// InternalPersistence also inherits DeviceOnlyPersistence and MandatoryPersistence.
    /// </summary>
    public interface InternalPersistence : DeviceOnlyPersistence, MandatoryPersistence, Persistence
    {
        void Unregister(Handle handle);
        /// <summary>
        /// Store takes a handle, a data dictionary and a bool callback.
        /// </summary>
        void Store(Handle handle, IDictionary<string, object> data, Action<bool> callback);
    }   
}
