/*
 * Chat contract: a set of channel names with per-channel Connect and Disconnect, a message history
 * and a received-message event. Separate calls send text, fulfil or cancel requests, invite or
 * uninvite players, and share achievements or score boasts.
 */
using System.Collections.Generic;

public interface IChatService
{
    HashSet<string> Channels { get; }
    List<ChatMessageModel> History { get; }
    LANVANIAEvent<ChatMessageModel> ChatMessageRecievedEvent { get; }

    void Send(string message);
    void Fulfill(string requestId);
    void CancelRequest(string requestId);
    void Invite(string playerId);
    void Uninvite(string playerId);
    void SendAchievement(string id);
    void SendBoast(string playerId, int levelId, int score);
    void Connect(string channel);
    void Disconnect(string channel);
}
