/*
 * Declares chat message kinds, chat error codes and a manager. The manager connects to a topic,
 * sends, fetches and creates messages, requests gifts, and reports received messages, disconnects
 * and errors through events.
 */
using System;
using gs.util;
using gs.id;
using gs.backend;
using gs.connection;

namespace gs.chat
{
	public enum ChatMessageType {
		DISCONNECT,
		TEXT,
		GIFT_REQUEST,
		GIFT_RECEIVE,
		SYSTEM,
		CLAN_REQUEST,
		CLAN_INVITE,
		CLAN_UNINVITE,
		CLAN_ACCEPT,
		CLAN_REJECT,
		CLAN_JOIN,
		CLAN_LEAVE,
		CLAN_KICK,
		CLAN_BAN,
		CLAN_UNBAN,
		CLAN_PROMOTE,
		CLAN_DEMOTE,
		CLAN_CREATE,
		GIFT_ACCEPT
	}

	/// <summary>
	/// NONE is declared first, so it is the zero value and the default of any uninitialised
	/// ChatError.
	/// </summary>
	public enum ChatError {
		NONE,
		ERROR,
		HTTP_ERROR,
		IO_ERROR,
		SECURITY_ERROR,
		BAD_JSON,
		INTERNAL_ERROR,
		BAD_REQUEST,
		BAD_SESSION,
		UNKNOWN_SESSION,
		BAD_CLAN_OR_USER,
	}

	public interface ChatManager {
		event EventHandler<ChatEventArgs> Received; 
		event EventHandler Disconnected;
		event EventHandler<ChatEventArgs> Error;

		/// <summary>
		/// lastMessage defaults to -1 when omitted. The call returns a bool instead of reporting
		/// through an event.
		/// </summary>
		bool Connect(string topic, int lastMessage = -1);

		bool IsConnected{ get; }

		int LastMessage { get; }

		void Disconnect();

		/// <summary>
		/// userTag and userData are optional and default to null.
		/// </summary>
		ChatMessage CreateMessage(ChatMessageType tag, string body, string userTag = null, object userData = null);
		void Send(ChatMessage message);
		void GetMessages(int start, int count);
		void RequestGift(string itemId, string requestId);
	}
}
