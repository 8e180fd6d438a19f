/*
 * Keeps the locally held state map, a social id and a state version so that the persistence layer
 * can save and restore them between runs. The constructor registers the instance with the given
 * Persistence. Each setter raises IsDirty, and persist lowers it. The social id also keeps its own
 * dirty mark inside IdType, which ShouldResendStateUpdate reads apart from IsDirty.
 */
using System;
using System.Collections.Generic;
using gs.data;
using gs.persist;

namespace gs.state
{
	public class LocalState : Persistable
	{
		private readonly IdType _sid = new IdType();
		private IDictionary<String, Object> _state;

		private String _stateVersion;

		public LocalState (Persistence pers)
		{
			pers.register(this);
		}

		public bool IsDirty { get; set; }

		public IDictionary<String, Object> State {
			get {
				return _state;
			}
			set {
				this._state = value;
				IsDirty = true;
			}
		}

		public String SocialId {
			get {
				return _sid.Id;
			}
			set {
				_sid.Id = value;
				IsDirty = true;
			}
		}

		public String StateVersion {
			get {
				return _stateVersion;
			}
			set {
				_stateVersion = value;
				IsDirty = true;
			}
		}
			

		/// <summary>
		/// Clears only the social id's own mark in IdType; IsDirty is left as it is.
		/// </summary>
		public void CleanSocialIdDirtyState ()
		{
			_sid.clean ();
		}


		/// <summary>
		/// Returns true at most once per dirty mark: a set, dirty id yields true and clears the
		/// mark, so the next call returns false until it is marked again. A null id always returns
		/// false and leaves the mark alone.
		/// </summary>
		public bool ShouldResendStateUpdate ()
		{
			if (_sid.Id != null && _sid.isDirty ()) {
				_sid.clean ();
				return true;
			}
			return false;
		}
		
		// Interface Persistable

		public void SetDirty ()
		{
			IsDirty = true;
		}

		public uint PersistableVersion { get; private set; }

		/// <summary>
		/// Writes the fields directly instead of through the setters, so a restored object does not
		/// raise IsDirty.
		/// </summary>
		public void recover(String key, uint storedVersion, IDictionary<String, Object> blob) {
			_state = Data.Opt(blob, "s", (IDictionary<String, Object>) null);
			_sid.Id = Data.Opt<String>(blob, "sid", null);
			_stateVersion = Data.Opt<String>(blob, "sv", null);
		}

		public IDictionary<String, Object> persist(String key) {
			// The dirty flag is lowered before the snapshot is built, using the keys that recover
			// reads back.
			IsDirty = false;
			return Data.Obj("s", State, "sid", SocialId, "sv", StateVersion);
		}
	}
}
