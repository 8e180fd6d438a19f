using System;
using System.Collections.Generic;
using notifications.api.service;

namespace notifications.api
{
	/// <summary>
	/// The notification service of one app. Local notifications and channels are kept here by id
	/// until cancelled; no push service is present, so remote registration never answers and there
	/// is no push token.
	/// </summary>
	public class Notifications : INotificationService, IAndroidService
	{
		private int _lastId;
		private readonly Dictionary<int, NotificationWrapper> _scheduled = new Dictionary<int, NotificationWrapper>();
		private readonly List<ChannelInformation> _channels = new List<ChannelInformation>();

		public Notifications(int appId)
		{
		}

		public IAndroidService AndroidService
		{
			get { return this; }
		}

		public int SendNotification(NotificationWrapper wrapper)
		{
			_scheduled[++_lastId] = wrapper;
			return _lastId;
		}

		public int SendRepeatingNotification(NotificationWrapper wrapper, RepeatInterval repeatInterval)
		{
			return SendNotification(wrapper);
		}

		public void CancelNotification(int id)
		{
			_scheduled.Remove(id);
		}

		/// <summary>
		/// None has been delivered: no time passes on a device here.
		/// </summary>
		public void ClearNotifications()
		{
		}

		public void CancelAllLocalNotifications()
		{
			_scheduled.Clear();
		}

		public NotificationInfo GetNotificationInfo()
		{
			return new NotificationInfo();
		}

		public void RegisterForRemoteNotifications(Action<string> registeredCallback)
		{
		}

		public void UnregisterForRemoteNotifications()
		{
		}

		public string GetPushToken()
		{
			return null;
		}

		public void CreateChannelGroup(ChannelInformation channel)
		{
			_channels.Add(channel);
		}

		public void DeleteChannelGroup(string channelId)
		{
			_channels.RemoveAll(c => c.Id == channelId);
		}

		public void CreateDefaultChannel(string channelName, string channelDescription = null)
		{
			_channels.Add(new ChannelInformation { Id = channelName, Name = channelName, Description = channelDescription });
		}

		public ChannelInformation[] GetNotificationChannels()
		{
			return _channels.ToArray();
		}
	}
}
