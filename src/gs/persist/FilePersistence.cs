using System;
using System.Collections.Generic;
using System.IO;
using gs.data;

namespace gs.persist
{
	/// <summary>
	/// Keeps each Persistable's data as a JSON file, "&lt;key&gt;.json" in the given folder, holding
	/// {"v": version, "d": data}. A source gets its stored data back through recover when it
	/// registers, and is written on flush. Each write reports success to the storage listener.
	/// </summary>
	public class FilePersistence : InternalPersistence
	{
		private static readonly log.Logger _logger = LoggerFactory.GetLogger<FilePersistence>();

		private string _folder;
		private Action<bool> _storageListener;
		private Dictionary<string, Handle> _handles = new Dictionary<string, Handle>();

		public FilePersistence(string folder, Action<bool> storageListener)
		{
			_folder = folder;
			_storageListener = storageListener;
		}

		public bool isSupported { get { return true; } }

		/// <summary>
		/// The key defaults to the source's type name.
		/// </summary>
		public PersistenceHandle register(Persistable source, string key = null)
		{
			key = key ?? source.GetType().Name;
			Handle handle = new Handle(this, source, key);
			_handles[key] = handle;
			string path = pathOf(key);
			if (File.Exists(path))
			{
				IDictionary<string, object> stored = JSON.Parse<IDictionary<string, object>>(File.ReadAllText(path));
				source.recover(key, Data.Opt<uint>(stored, "v"), Data.Opt<IDictionary<string, object>>(stored, "d"));
			}
			return handle;
		}

		public void flush(string key)
		{
			Handle handle;
			if (_handles.TryGetValue(key, out handle))
			{
				handle.Persist();
			}
		}

		public void flush(Persistable source)
		{
			foreach (Handle handle in new List<Handle>(_handles.Values))
			{
				if (handle.Source == source)
				{
					handle.Persist();
				}
			}
		}

		public void Commit()
		{
			foreach (Handle handle in new List<Handle>(_handles.Values))
			{
				handle.Persist();
			}
		}

		public void Unregister(Handle handle)
		{
			_handles.Remove(handle.Key);
		}

		/// <summary>
		/// Writes a temporary file first and then moves it over the old one, so a failed write
		/// leaves the last good data.
		/// </summary>
		public void Store(Handle handle, IDictionary<string, object> data, Action<bool> callback)
		{
			bool ok = true;
			try
			{
				Directory.CreateDirectory(_folder);
				string path = pathOf(handle.Key);
				File.WriteAllText(path + ".tmp", JSON.Stringify(Data.Obj("v", handle.Source.PersistableVersion, "d", data)));
				File.Move(path + ".tmp", path, true);
			}
			catch (IOException e)
			{
				_logger.Error("Could not store {0}: {1}", handle.Key, e.Message);
				ok = false;
			}
			_storageListener(ok);
			if (callback != null)
			{
				callback(ok);
			}
		}

		private string pathOf(string key)
		{
			return Path.Combine(_folder, key + ".json");
		}
	}
}
