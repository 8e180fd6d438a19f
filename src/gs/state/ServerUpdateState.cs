/*
 * Persists the progress of sending state to a server: whether a full update is due, the payload
 * being sent, and a request counter. The constructor registers the instance with the given
 * Persistence. Each setter raises IsDirty; only persist lowers it, and nothing outside can set it
 * because its setter is private.
 */
using System;
using gs;
using System.Collections.Generic;
using gs.data;
using gs.persist;

namespace gs.state {
	public class ServerUpdateState : Persistable {

		private bool _sendFullUpdate;
		private Object _stateDataSending;
		private int _requestCounter;


		public ServerUpdateState (Persistence pers)
		{
			pers.register(this);
		}


		public bool IsDirty { get; private set; }

		
		public bool SendFullUpdate { 
			get {
				return _sendFullUpdate;
			}
			set {
				_sendFullUpdate = value;
				IsDirty = true;
			}
		}


		public object StateDataSending { 
			get {
				return _stateDataSending;
			} 
			set {
				_stateDataSending = value;
				IsDirty = true;
			}
		}

		
		public int RequestCounter {
			get {
				return _requestCounter;
			} 
			set {
				_requestCounter = value;
				IsDirty = true;
			}
		}


		// ***  Implementation of Persistable methods

		public uint PersistableVersion { get; private set; }
		
		
		public void recover(String key, uint storedVersion, IDictionary<String, Object> blob) {
			this._sendFullUpdate = Data.Opt<bool>(blob, "sfu", false);
			_stateDataSending = Data.Opt<Object>(blob, "sds", null);
			// A missing key falls back to false, null or 0, which is the same as a fresh object;
			// the fields are assigned directly, so IsDirty stays false.
			_requestCounter = Data.Opt<int>(blob, "req", 0);
		}

		public IDictionary<String, Object> persist(String key) {
			// The flag drops as soon as a snapshot is taken, under the keys that recover reads.
			IsDirty = false;
			return Data.Obj("sfu", _sendFullUpdate, "sds", StateDataSending, "req" ,RequestCounter);
		}
	}
}
