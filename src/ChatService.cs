/*
 * A MonoBehaviour facade that forwards chat calls to the client's ChatAccess when it exists and
 * flushes its queue once per frame from Update. It keeps the set of joined channel names and a
 * history of every model raised on ChatMessageRecievedEvent. Awake creates the event and
 * collections, so they are null before it runs.
 */
using UnityEngine;
using gs;
using gs.chat;
using System.Collections.Generic;

public class ChatService: MonoBehaviour, IChatService
{
    public HashSet<string> Channels
    {
        get;
        private set;
    }

    public List<ChatMessageModel> History
    {
        get;
        private set;
    }

    /// <summary>
    /// Awake registers trackChatHistory first, so every raised model is appended to History, which
    /// nothing here trims.
    /// </summary>
    public LANVANIAEvent<ChatMessageModel> ChatMessageRecievedEvent
    {
        get;
        private set;
    }

    private void Awake()
    {
        ChatMessageRecievedEvent = new LANVANIAEvent<ChatMessageModel>();
        ChatMessageRecievedEvent.Register(trackChatHistory);
        Channels = new HashSet<string>();
        History = new List<ChatMessageModel>();
    }
    
    private void Update()
    {
        if (ServiceManager.M3AClient.ChatAccess != null)
        {
            ServiceManager.M3AClient.ChatAccess.TrySend();
        }
    }

    public void Send(string message)
    {
        if (ServiceManager.M3AClient.ChatAccess != null)
        {
            ServiceManager.M3AClient.ChatAccess.SendMessage(message);
        }
    }

    public void RequestInvite(string playerId)
    {
        if (ServiceManager.M3AClient.ChatAccess != null)
        {
            ServiceManager.M3AClient.ChatAccess.RequestInvite(playerId);
        }
    }

    public void Fulfill(string requestId)
    {
        if (ServiceManager.M3AClient.ChatAccess != null)
        {
            ServiceManager.M3AClient.ChatAccess.ReceivedGift(requestId);
        }
    }

    public void CancelRequest(string requestId)
    {
        if (ServiceManager.M3AClient.ChatAccess != null)
        {
            ServiceManager.M3AClient.ChatAccess.CancelGiftRequest(requestId);
        }
    }

    /// <summary>
    /// Sends the same message as RequestInvite.
    /// </summary>
    public void Invite(string playerId)
    {
        if (ServiceManager.M3AClient.ChatAccess != null)
        {
            ServiceManager.M3AClient.ChatAccess.RequestInvite(playerId);
        }
    }

    public void Uninvite(string playerId)
    {
        if (ServiceManager.M3AClient.ChatAccess != null)
        {
            ServiceManager.M3AClient.ChatAccess.Uninvite(playerId);
        }
    }

    public void SendAchievement(string id)
    {
        if (ServiceManager.M3AClient.ChatAccess != null)
        {
            ServiceManager.M3AClient.ChatAccess.SendAchievement(id);
        }
    }

    public void SendBoast(string playerId, int levelId, int score)
    {
        if (ServiceManager.M3AClient.ChatAccess != null)
        {
            ServiceManager.M3AClient.ChatAccess.SendBoast(playerId, levelId, score);
        }
    }

    public void Connect(string channel)
    {
        if (ServiceManager.M3AClient.ChatAccess != null)
        {
            ServiceManager.M3AClient.ChatAccess.Connect(channel);
        }
        // The channel set is updated even when ChatAccess is null, so the constructor of a later
        // ChatManagerAccess can reconnect to it.
        Channels.Add(channel);
    }

    public void Disconnect(string channel)
    {
        if (ServiceManager.M3AClient.ChatAccess != null)
        {
            ServiceManager.M3AClient.ChatAccess.Disconnect(channel);
        }
        Channels.Remove(channel);
    }

    void trackChatHistory(ChatMessageModel model)
    {
        History.Add(model);
    }
}
