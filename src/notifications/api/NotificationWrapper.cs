using System;

namespace notifications.api
{
	/// <summary>
	/// A local notification to send: its texts, when it is delivered (local time) and its Android icon.
	/// </summary>
	public class NotificationWrapper
	{
		public readonly string Title;
		public readonly string Body;
		public readonly DateTime DeliveryTime;
		public string AndroidImage;

		public NotificationWrapper(string title, string body, DateTime deliveryTime)
		{
			Title = title;
			Body = body;
			DeliveryTime = deliveryTime;
		}

		public void AddAndroidImage(string image)
		{
			AndroidImage = image;
		}
	}
}
