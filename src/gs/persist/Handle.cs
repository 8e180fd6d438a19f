using System;

namespace gs.persist
{
	/// <summary>
	/// A registered Persistable and the key its data is kept under.
	/// </summary>
	public class Handle : PersistenceHandle
	{
		private InternalPersistence _persistence;

		public Handle(InternalPersistence persistence, Persistable source, string key)
		{
			_persistence = persistence;
			Source = source;
			Key = key;
			Ok = true;
		}

		public Persistable Source { get; private set; }

		/// <summary>
		/// False once unregistered.
		/// </summary>
		public bool Ok { get; private set; }

		public string Key { get; private set; }

		public void Persist(Action<bool> callback = null)
		{
			_persistence.Store(this, Source.persist(Key), callback);
		}

		public void Unregister()
		{
			_persistence.Unregister(this);
			Ok = false;
		}
	}
}
