using System;
using System.Collections.Generic;
using gs.data;

namespace gs.chat
{
	/// <summary>
	/// Chat on one topic at a time through the game's server. Connecting fetches the messages after
	/// lastMessage; after that the server pushes each post on the topic (a sent message too), and
	/// each comes through Received once.
	/// </summary>
	public class DefaultChatManager : ChatManager
	{
		private Client _client;
		private string _topic;

		public DefaultChatManager(Client client)
		{
			_client = client;
			LastMessage = -1;
		}

		public event EventHandler<ChatEventArgs> Received;
		public event EventHandler Disconnected;
		public event EventHandler<ChatEventArgs> Error;

		public bool IsConnected { get { return _topic != null; } }

		/// <summary>
		/// Index of the last message received on the topic, -1 before any.
		/// </summary>
		public int LastMessage { get; private set; }

		public bool Connect(string topic, int lastMessage = -1)
		{
			_topic = topic;
			LastMessage = lastMessage;
			GetMessages(lastMessage + 1, 0);
			GameServer.Server.Posted -= pushed;
			GameServer.Server.Posted += pushed;
			return true;
		}

		public void Disconnect()
		{
			_topic = null;
			GameServer.Server.Posted -= pushed;
			if (Disconnected != null)
			{
				Disconnected(this, EventArgs.Empty);
			}
		}

		public ChatMessage CreateMessage(ChatMessageType tag, string body, string userTag = null, object userData = null)
		{
			return new ChatMessage
			{
				Tag = tag,
				Body = body,
				UserTag = userTag,
				UserData = userData,
				Source = _client.ClientId,
				Name = _client.DisplayName,
				Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
			};
		}

		public void Send(ChatMessage message)
		{
			IDictionary<string, object> fields = Data.Obj("tag", (int)message.Tag, "body", message.Body, "userTag", message.UserTag, "userData", message.UserData,
				"source", message.Source, "name", message.Name, "user", message.User, "request", message.Request, "item", message.Item);
			_client.Send("chat.post", Data.Obj("topic", _topic, "message", fields), (IDictionary<string, object> response) =>
			{
				received(response, Data.Arr(Data.Get<object>(response, "r.message")));
			});
		}

		/// <summary>
		/// A count of 0 or less fetches every message from start on.
		/// </summary>
		public void GetMessages(int start, int count)
		{
			_client.Send("chat.list", Data.Obj("topic", _topic, "start", start, "count", count), (IDictionary<string, object> response) =>
			{
				received(response, Data.Get<IList<object>>(response, "r.messages"));
			});
		}

		public void RequestGift(string itemId, string requestId)
		{
			ChatMessage message = CreateMessage(ChatMessageType.GIFT_REQUEST, string.Empty);
			message.Item = itemId;
			message.Request = requestId;
			Send(message);
		}

		private void pushed(string topic, Dictionary<string, object> message)
		{
			// It comes at a later frame, to a client still on the topic.
			_client.Later(() =>
			{
				if (topic == _topic)
				{
					received(Data.Obj("status", true), Data.Arr(message));
				}
			});
		}

		private void received(IDictionary<string, object> response, IList<object> list)
		{
			if (!Data.Opt(response, "status", false))
			{
				if (Error != null) Error(this, new ChatEventArgs(new List<ChatMessage>()));
				return;
			}
			List<ChatMessage> messages = new List<ChatMessage>();
			foreach (object m in list)
			{
				if (Data.Get<int>(m, "id") <= LastMessage)
				{
					continue;
				}
				LastMessage = Data.Get<int>(m, "id");
				messages.Add(new ChatMessage
				{
					Tag = (ChatMessageType)Data.Get<int>(m, "tag"),
					Body = Data.Get<string>(m, "body"),
					UserTag = Data.Get<string>(m, "userTag"),
					UserData = Data.Get<object>(m, "userData"),
					Source = Data.Get<string>(m, "source"),
					Name = Data.Get<string>(m, "name"),
					Timestamp = Data.Get<long>(m, "ts"),
					User = Data.Get<string>(m, "user"),
					Request = Data.Get<string>(m, "request"),
					Item = Data.Get<object>(m, "item"),
				});
			}
			if (messages.Count > 0 && Received != null)
			{
				Received(this, new ChatEventArgs(messages));
			}
		}
	}
}
