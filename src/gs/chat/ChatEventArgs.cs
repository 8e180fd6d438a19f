/*
 * Hands handlers a list of messages: the new ones on Received, none on Error.
 */
using System;
using System.Collections.Generic;

namespace gs.chat
{
	public class ChatEventArgs : EventArgs
	{
		public ChatEventArgs(List<ChatMessage> messages)
		{
			Messages = messages;
		}

		public List<ChatMessage> Messages { get; private set; }
	}
}
