/*
 * Declares an object with a UInt32 version that returns a dictionary from persist for a key and
 * accepts recover with that key, a stored version and a dictionary.
 */
using System;
using System.Collections.Generic;

namespace gs.persist
{
    public interface Persistable
    {
        UInt32 PersistableVersion { get; }

        void recover(string key, UInt32 storedVersion, IDictionary<string, object> blob);
        IDictionary<string, object> persist(string key);
    }
}
