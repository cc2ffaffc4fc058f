using Plugin.FirebasePushNotification;
using sollaza.Persistence;

namespace sollaza.Utils
{
    /// <summary>
    /// Push topics of the app: every phone follows the default topic, a signed-in member also the
    /// topic named by the licence number. Each message received is stored in the Notifications table.
    /// </summary>
    public static class NotificationHelper
    {
        private const string DefaultTopic = "sollaza";

        private static bool isListening;

        private static void listen()
        {
            if (isListening) return;
            isListening = true;
            CrossFirebasePushNotification.Current.OnNotificationReceived += async (s, p) =>
            {
                await NotificationEntity.HandleNotificationActionAsync(p.Data);
            };
        }

        public static void subscribeToDefaultTopic()
        {
            SubscribeToTopic(DefaultTopic);
        }

        public static void SubscribeToTopic(string topic)
        {
            listen();
            CrossFirebasePushNotification.Current.Subscribe(topic);
        }

        public static void UnsubscribeToTopic(string topic)
        {
            CrossFirebasePushNotification.Current.Unsubscribe(topic);
        }

        public static void UnsubscribeAll()
        {
            CrossFirebasePushNotification.Current.UnsubscribeAll();
        }
    }
}
