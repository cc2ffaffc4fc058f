// Stand-in for the push-message service (Firebase Cloud Messaging through Plugin.FirebasePushNotification):
// topic subscriptions kept in memory and printed on change; Deliver raises a received message, as the
// launcher's push command does.
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
	public class FirebasePushNotificationDataEventArgs : EventArgs
	{
		public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) { Data = data; }
		public IDictionary<string, object> Data { get; }
	}

	public class FirebasePushNotification
	{
		readonly SortedSet<string> topics = new SortedSet<string>();

		public string[] SubscribedTopics { get { lock (topics) return new List<string>(topics).ToArray(); } }

		public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;

		public void Subscribe(string topic) { lock (topics) if (topics.Add(topic)) Print(); }

		public void Unsubscribe(string topic) { lock (topics) if (topics.Remove(topic)) Print(); }

		public void UnsubscribeAll() { lock (topics) { topics.Clear(); Print(); } }

		public void Deliver(IDictionary<string, object> data) =>
			OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));

		void Print() => Console.WriteLine("push topics: " + string.Join(", ", topics));
	}

	public static class CrossFirebasePushNotification
	{
		public static FirebasePushNotification Current { get; } = new FirebasePushNotification();
	}
}
