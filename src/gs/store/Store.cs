/*
 * Defines a key-value store. Values are read by name, written and deleted with optional bool
 * callbacks, committed and cleared, and events report low storage, availability, failure and
 * initialisation.
 */
namespace gs.store
{
    public interface Store
    {
        bool Initialized { get; }
        bool HasValue(string name);
        object GetValue(string name);

        // Operations
        void SetValue(string name, object value, System.Action<bool> callback = null);
        /// <summary>
        /// Like SetValue, the callback is optional and defaults to null.
        /// </summary>
        void DelValue(string name, System.Action<bool> callback = null);

        void Commit();

        void Clear();

        event System.EventHandler OnStorageLow;
        event System.EventHandler OnStorageAvailable;
        event System.EventHandler OnStorageFailure;
        event System.EventHandler OnStorageInitialized;
    }
}
