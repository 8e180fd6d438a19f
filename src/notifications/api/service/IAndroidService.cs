using notifications.api;

namespace notifications.api.service
{
    /// <summary>
    /// Android notification channel management.
    /// </summary>
    public interface IAndroidService
	{
        /// <summary>
        /// Creates a new notification channel group
        /// </summary>
        /// <param name="channel">The new channel</param>
        void CreateChannelGroup(ChannelInformation channel);

        /// <summary>
        /// Deletes a notification channel group
        /// </summary>
        /// <param name="channelId">The id of the channel to delete</param>
        void DeleteChannelGroup(string channelId);

        /// <summary>
        /// Creates a new default notification channel
        /// </summary>
        /// <param name="channelName">The new channel name</param>
        /// <param name="channelDescription">The new channel description</param>
        void CreateDefaultChannel(string channelName, string channelDescription = null);
        
        /// <summary>
        /// Returns the notification channels currently known on the device.
        /// </summary>
        ChannelInformation[] GetNotificationChannels();
	}
}
