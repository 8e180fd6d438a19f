using System.Collections.Generic;
using gs.data;
using gs.popup;

namespace gs.crm
{
	/// <summary>
	/// The chain of CRM events the server answered a trigger with, each {"id", "type", "expireAt",
	/// "data", "popup"}. hasNext moves on to the next event of the chain (to the first on its first
	/// call) and, with none after, stays on the last; the other members read the current one, and seen and
	/// complete report it to the server.
	/// </summary>
	public class ServerCRMEvent : CustomerRelationshipEvent
	{
		private readonly Client _client;
		private readonly IList<object> _events;
		private int _index = -1;
		private Popup _popup;

		public ServerCRMEvent(Client client, IList<object> events)
		{
			_client = client;
			_events = events;
		}

		private IDictionary<string, object> current
		{
			get { return _index >= 0 && _index < _events.Count ? Data.As(_events[_index]) : null; }
		}

		public IDictionary<string, object> data { get { return Data.Opt<IDictionary<string, object>>(current, "data"); } }

		public Popup popup
		{
			get
			{
				if (_popup == null && Data.Has(current, "popup"))
				{
					_popup = new ViewPopup(Data.Opt<string>(current, "id"), Data.Get<IDictionary<string, object>>(current, "popup"));
				}
				return _popup;
			}
		}

		public long expireAt { get { return Data.Opt<long>(current, "expireAt", 0); } }

		public string type { get { return Data.Opt<string>(current, "type"); } }

		public void seen()
		{
			_client.Send("crm.seen", Data.Obj("id", Data.Opt<string>(current, "id")));
		}

		public void complete()
		{
			_client.Send("crm.complete", Data.Obj("id", Data.Opt<string>(current, "id")));
		}

		public bool hasNext()
		{
			if (_index + 1 >= _events.Count) { return false; }
			_index++;
			_popup = null;
			return true;
		}
	}
}
