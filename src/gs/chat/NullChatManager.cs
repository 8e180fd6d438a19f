using System;

namespace gs.chat
{
	/// <summary>
	/// Stands in for the chat while it is switched off: never connected, makes no messages, sends
	/// and receives nothing.
	/// </summary>
	public class NullChatManager : ChatManager
	{
		public event EventHandler<ChatEventArgs> Received { add { } remove { } }
		public event EventHandler Disconnected { add { } remove { } }
		public event EventHandler<ChatEventArgs> Error { add { } remove { } }

		public bool IsConnected { get { return false; } }

		public int LastMessage { get { return -1; } }

		public bool Connect(string topic, int lastMessage = -1)
		{
			return false;
		}

		public void Disconnect()
		{
		}

		public ChatMessage CreateMessage(ChatMessageType tag, string body, string userTag = null, object userData = null)
		{
			return null;
		}

		public void Send(ChatMessage message)
		{
		}

		public void GetMessages(int start, int count)
		{
		}

		public void RequestGift(string itemId, string requestId)
		{
		}
	}
}
