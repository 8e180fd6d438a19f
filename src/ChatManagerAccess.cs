/*
 * Connects the game's chat service to a ChatManager. The send methods queue outgoing messages, and
 * TrySend flushes the queue while connected. Incoming messages arrive through the Received event.
 * Their sender and user ids are registered with PlayerDisplayDataTracker, and once that tracker's
 * Fetch completes, each message is turned into a ChatMessageModel and raised on
 * ChatService.ChatMessageRecievedEvent according to its tag. Disable swaps in a NullChatManager
 * and keeps the real one aside, and Enable restores it. Sender ids seen on the current channel are
 * unregistered from the tracker when the channel changes. On construction it connects to the first
 * name the ChatService.Channels set enumerates.
 */
using System;
using System.Collections.Generic;
using gs.chat;
using gs.data;
using LitJson;
using UnityEngine;

public class ChatManagerAccess
{
    /// <summary>
    /// Source value of server-generated messages; gift messages with this source are not raised.
    /// </summary>
    const string SYSTEM = "system";
    ChatManager _chatManager;
    ChatManager _swappedChatManager;

    string _channel;

    Queue<ChatMessage> _pendingMessages = new Queue<ChatMessage>();
    /// <summary>
    /// Source ids of received messages, kept so that untrackOldIds can unregister them from the
    /// display tracker.
    /// </summary>
    HashSet<string> _ids;

    public ChatManagerAccess(ChatManager chatManager)
    {
        _ids = new HashSet<string>();

        _chatManager = chatManager;
        Enable();

        if (ServiceManager.ChatService.Channels.Count > 0)
        {
            HashSet<string>.Enumerator channels = ServiceManager.ChatService.Channels.GetEnumerator();
            if (channels.MoveNext())
            {
                Connect(channels.Current);
            }
        }

    }

    /// <summary>
    /// Calling Enable twice without a Disable in between subscribes the handler twice.
    /// </summary>
    public void Enable()
    {
        if (_swappedChatManager != null)
        {
            _chatManager = _swappedChatManager;
            _swappedChatManager = null;
        }

        _chatManager.Received += recieveDelegate;
    }

    /// <summary>
    /// While disabled, message creation, sending and connecting go to the NullChatManager instance,
    /// and the real manager no longer delivers messages here.
    /// </summary>
    public void Disable()
    {
        _swappedChatManager = _chatManager;

        _chatManager.Received -= recieveDelegate;
        _chatManager = new NullChatManager();
    }

    /// <summary>
    /// A repeated Connect to the same channel does nothing. Switching channels first unregisters
    /// the ids seen on the old one.
    /// </summary>
    public void Connect(string channel)
    {
        if (channel != _channel)
        {
            untrackOldIds();
            _chatManager.Connect(channel);
        }

        _channel = channel;
    }

    /// <summary>
    /// _channel is cleared even when the name differs from the connected channel, so a later
    /// Connect to the old channel connects again.
    /// </summary>
    public void Disconnect(string channel)
    {
        if (channel == _channel)
        {
            untrackOldIds();
            _chatManager.Disconnect();
        }
        _channel = null;
    }

    /// <summary>
    /// Drains the whole queue only while connected; otherwise messages wait for a later call. Null
    /// entries, left when CreateMessage returned null, are discarded.
    /// </summary>
    public void TrySend()
    {
        if (_chatManager.IsConnected)
        {
            while (_pendingMessages.Count > 0)
            {
                ChatMessage msg = _pendingMessages.Dequeue();

                if (msg != null)
                {
                    _chatManager.Send(msg);
                }
            }
        }
    }

    public void SendMessage(string message)
    {
        _pendingMessages.Enqueue(_chatManager.CreateMessage(ChatMessageType.TEXT, message));
    }

    public void ReceivedGift(string requestId)
    {
        ChatMessage msg = _chatManager.CreateMessage(ChatMessageType.GIFT_RECEIVE, string.Empty);

        if (msg != null)
        {
            msg.Request = requestId;
        }

        _pendingMessages.Enqueue(msg);
    }

    public void CancelGiftRequest(string requestId)
    {
        // The "gift_cancel" tag matches a case in handleSystemMessages.
        ChatMessage msg = _chatManager.CreateMessage(ChatMessageType.SYSTEM, string.Empty, "gift_cancel");

        if (msg != null)
        {
            msg.Request = requestId;
        }

        _pendingMessages.Enqueue(msg);
    }

    public void RequestInvite(string playerId)
    {
        // The tag matches the "invite" case in handleSystemMessages; the player id is passed to
        // CreateMessage and also stored in User.
        ChatMessage msg = _chatManager.CreateMessage(ChatMessageType.SYSTEM, string.Empty, "invite", playerId);

        if (msg != null)
        {
            msg.User = playerId;
        }
        _pendingMessages.Enqueue(msg);
    }

    public void Uninvite(string playerId)
    {
        ChatMessage msg = _chatManager.CreateMessage(ChatMessageType.SYSTEM, string.Empty, "uninvite", playerId);

        if (msg != null)
        {
            msg.User = playerId;
        }
        _pendingMessages.Enqueue(msg);
    }

    public void SendAchievement(string achievementId)
    {
        _pendingMessages.Enqueue(_chatManager.CreateMessage(ChatMessageType.SYSTEM, string.Empty, "achievement", achievementId));
    }

    public void SendBoast(string playerId, int levelId, int score)
    {
        // The payload carries the player, the level and the score under the short keys p, l and s.
        ChatMessage msg = _chatManager.CreateMessage(ChatMessageType.SYSTEM, string.Empty, "score", Data.Obj(
            "p", playerId,
            "l", levelId,
            "s", score
            )
        );

        if (msg != null)
        {
            msg.User = playerId;
        }
        _pendingMessages.Enqueue(msg);
    }

    /// <summary>
    /// Works in two phases: ids are registered synchronously, then messages are dispatched inside
    /// the tracker's Fetch callback. Only Source ids are recorded in _ids; User ids are registered
    /// but not recorded.
    /// </summary>
    void recieveDelegate(object sender, EventArgs args)
    {
        ChatEventArgs chatArgs = args as ChatEventArgs;

        if (chatArgs != null && chatArgs.Messages != null)
        {
            ChatMessage msg = null;

            for (int i = 0; i < chatArgs.Messages.Count; i++)
            {
                msg = chatArgs.Messages[i];
                if (msg != null)
                {
                    _ids.Add(msg.Source);
                    ServiceManager.PlayerDisplayDataTracker.RegisterId(msg.Source);
                    if (msg.User != null)
                    {
                        ServiceManager.PlayerDisplayDataTracker.RegisterId(msg.User);
                    }
                }
            }

            ServiceManager.PlayerDisplayDataTracker.Fetch(() =>
            {
                for (int i = 0; i < chatArgs.Messages.Count; i++)
                {
                    msg = chatArgs.Messages[i];
                    // Messages are skipped when ChatService has no event object; tags not handled
                    // below are dropped.
                    if (msg != null && ServiceManager.ChatService.ChatMessageRecievedEvent != null)
                    {
                        switch (msg.Tag)
                        {
                            case ChatMessageType.TEXT:
                                ServiceManager.ChatService.ChatMessageRecievedEvent.Invoke(convert(msg, ChatType.Text, null));
                                break;
                            case ChatMessageType.SYSTEM:
                                handleSystemMessages(msg);
                                break;
                            case ChatMessageType.CLAN_LEAVE:
                                ServiceManager.ChatService.ChatMessageRecievedEvent.Invoke(convert(msg, ChatType.Left, msg.Source));
                                break;
                            case ChatMessageType.CLAN_JOIN:
                                ServiceManager.ChatService.ChatMessageRecievedEvent.Invoke(convert(msg, ChatType.Joined, msg.Source));
                                break;
                            case ChatMessageType.CLAN_REQUEST:
                                ServiceManager.ChatService.ChatMessageRecievedEvent.Invoke(convert(msg, ChatType.JoinRequest, msg.Source));
                                break;
                            case ChatMessageType.CLAN_INVITE:
                                ServiceManager.ChatService.ChatMessageRecievedEvent.Invoke(convert(msg, ChatType.JoinInvite, msg.User));
                                break;
                            case ChatMessageType.CLAN_ACCEPT:
                                ServiceManager.ChatService.ChatMessageRecievedEvent.Invoke(convert(msg, ChatType.JoinAccept, msg.User));
                                break;
                            case ChatMessageType.CLAN_REJECT:
                                ServiceManager.ChatService.ChatMessageRecievedEvent.Invoke(convert(msg, ChatType.JoinDecline, msg.User));
                                break;
                            case ChatMessageType.GIFT_REQUEST:
                                if (msg.Source != SYSTEM)
                                {
                                    ServiceManager.ChatService.ChatMessageRecievedEvent.Invoke(convert(msg, ChatType.RequestGift, msg.Request));
                                }
                                break;
                            case ChatMessageType.GIFT_RECEIVE:
                                if (msg.Source != SYSTEM)
                                {
                                    ServiceManager.ChatService.ChatMessageRecievedEvent.Invoke(convert(msg, ChatType.ReceiveGift, msg.Request));
                                }
                                break;
                            case ChatMessageType.CLAN_KICK:
                                // A kick aimed at the local player, matched by either ClientId or
                                // SocialId, disconnects through ChatService, which also drops the
                                // channel from its set; it is not raised as a message.
                                if (msg.User == ServiceManager.M3AClient.ClientId || msg.User == ServiceManager.M3AClient.SocialId)
                                {
                                    ServiceManager.ChatService.Disconnect(_channel);
                                }
                                else
                                {
                                    ServiceManager.ChatService.ChatMessageRecievedEvent.Invoke(convert(msg, ChatType.Kick, msg.User));
                                }
                                break;
                            case ChatMessageType.CLAN_DEMOTE:
                                ServiceManager.ChatService.ChatMessageRecievedEvent.Invoke(convert(msg, ChatType.ClanDemote, msg.User));
                                break;
                            case ChatMessageType.CLAN_PROMOTE:
                                ServiceManager.ChatService.ChatMessageRecievedEvent.Invoke(convert(msg, ChatType.ClanPromote, msg.User));
                                break;

                        }
                    }
                }
            });
        }
    }

    /// <summary>
    /// Dispatches SYSTEM messages by their UserTag string. Every tag except the last two is
    /// produced by a send method in this class.
    /// </summary>
    void handleSystemMessages(ChatMessage msg)
    {
        switch (msg.UserTag)
        {
            case "invite":
                ServiceManager.ChatService.ChatMessageRecievedEvent.Invoke(convert(msg, ChatType.ProposedInvite, msg.User));
                break;
            case "uninvite":
                ServiceManager.ChatService.ChatMessageRecievedEvent.Invoke(convert(msg, ChatType.ProposedUninvite, msg.User));
                break;
            case "score":
                ServiceManager.ChatService.ChatMessageRecievedEvent.Invoke(convert(msg, ChatType.Score, msg.User));
                break;
            case "achievement":
                ServiceManager.ChatService.ChatMessageRecievedEvent.Invoke(convert(msg, ChatType.Achievement, null));
                break;
            case "gift_cancel":
                ServiceManager.ChatService.ChatMessageRecievedEvent.Invoke(convert(msg, ChatType.CancelGift, msg.Request));
                break;
            case "event_rank_up":
                ServiceManager.ChatService.ChatMessageRecievedEvent.Invoke(convert(msg, ChatType.EventRankUp, null));
                break;
            case "event_rank_down":
                ServiceManager.ChatService.ChatMessageRecievedEvent.Invoke(convert(msg, ChatType.EventRankDown, null));
                break;
            default:
                Log.Warning(this, "unknown system message: " + msg.UserTag);
                break;
        }
    }

    //Deprecated
    void disconnectDelegate(object sender, EventArgs args)
    {
        _channel = null;
    }

    void errorDelegate(object sender, EventArgs args)
    {
    }

    /// <summary>
    /// Unregisters every recorded id and empties the set, so the next channel starts tracking
    /// afresh.
    /// </summary>
    void untrackOldIds()
    {
        ServiceManager.PlayerDisplayDataTracker.UnregisterIds(_ids);
        _ids.Clear();
    }

    /// <summary>
    /// The id argument varies by message type: a player id, a request id or null. Data falls back
    /// to UserData when Item is null.
    /// </summary>
    ChatMessageModel convert(ChatMessage message, ChatType type, string id)
    {
        ChatMessageModel ret = new ChatMessageModel();
        ret.Type = type;
        ret.SenderId = message.Source;
        ret.DisplayName = message.Name;
        ret.Body = message.Body;
        ret.Timestamp = message.Timestamp;
        ret.Id = id;
        ret.Data = message.Item;
        if (ret.Data == null)
        {
            ret.Data = message.UserData;
        }
        return ret;
    }
}
