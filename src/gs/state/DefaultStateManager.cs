using System;
using System.Collections.Generic;
using gs.async;
using gs.data;
using gs.persist;

namespace gs.state
{
	/// <summary>
	/// The player's state, kept by a LocalState in the persistence. A first start takes a copy of
	/// state0. Update writes the state to the persistence; the state is not sent to the server.
	/// </summary>
	public class DefaultStateManager : StateManager
	{
		private static readonly log.Logger _logger = LoggerFactory.GetLogger<DefaultStateManager>();

		private Persistence _persistence;
		private AsyncOpManager _asyncOps;
		private LocalState _local;

		public DefaultStateManager(Persistence persistence, AsyncOpManager asyncOps, IDictionary<string, object> state0)
		{
			_persistence = persistence;
			_asyncOps = asyncOps;
			// Registering recovers the stored state, if there is one.
			_local = new LocalState(persistence);
			if (_local.State == null)
			{
				_local.State = Data.Clone(state0 ?? new Dictionary<string, object>());
			}
		}

		public event EventHandler OnChange;
		public event EventHandler OnRecovered;
		public event EventHandler OnChangeInternal;
		public event EventHandler OnStateException;
		public event EventHandler OnSocialConnect;
		public event EventHandler OnSocialDisconnect;
		public event EventHandler OnFullUpdateRequested;

		public IDictionary<string, object> UserState { get { return _local.State; } }

		public IDictionary<string, object> State { get { return _local.State; } }

		public void Update()
		{
			_persistence.flush(_local);
		}

		public string SocialId
		{
			get { return _local.SocialId; }
			set
			{
				_local.SocialId = value;
				_persistence.flush(_local);
				EventHandler handler = IsSocialConnected ? OnSocialConnect : OnSocialDisconnect;
				if (handler != null)
				{
					handler(this, new StateEventArgs { IsSocialConnected = IsSocialConnected });
				}
			}
		}

		public bool IsSocialConnected { get { return !string.IsNullOrEmpty(SocialId); } }

		public string SocialNetwork { get { return null; } }

		public string SocialNetworkId { get { return SocialId; } }

		/// <summary>
		/// No sync ops are defined, so a sync op is only logged.
		/// </summary>
		public void SyncOp(string name, IDictionary<string, object> data = null)
		{
			_logger.Warn("No sync op named {0}", name);
		}

		/// <summary>
		/// The callback gets whether the server answered with a status of true.
		/// </summary>
		public void AsyncOp(string name, IDictionary<string, object> data = null, Action<bool> callback = null)
		{
			_asyncOps.AsyncOp(name, data, (IDictionary<string, object> response) =>
			{
				if (callback != null)
				{
					callback(Data.Opt(response, "status", false));
				}
			});
		}
	}
}
