// Stand-in for the Plugin.FirebasePushNotification package; the device delivers notifications (`push key=value...`).
using System;
using System.Collections.Generic;
using Plugin.FirebasePushNotification.Abstractions;

namespace Plugin.FirebasePushNotification.Abstractions
{
    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data)
        {
            Data = data;
        }

        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data, string identifier = "")
        {
            Data = data;
            Identifier = identifier;
        }

        public IDictionary<string, object> Data { get; }

        public string Identifier { get; }
    }

    public delegate void FirebasePushNotificationDataEventHandler(object source, FirebasePushNotificationDataEventArgs e);

    public delegate void FirebasePushNotificationResponseEventHandler(object source, FirebasePushNotificationResponseEventArgs e);

    public interface IFirebasePushNotification
    {
        string[] SubscribedTopics { get; }

        void Subscribe(string topic);

        void Unsubscribe(string[] topics);

        event FirebasePushNotificationDataEventHandler OnNotificationReceived;

        event FirebasePushNotificationResponseEventHandler OnNotificationOpened;

        event FirebasePushNotificationResponseEventHandler OnNotificationAction;
    }
}

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationManager : IFirebasePushNotification
    {
        readonly List<string> topics = new List<string>();

        public string[] SubscribedTopics => topics.ToArray();

        /// <summary>
        /// Topics are kept only in this in-memory list; the package also subscribes the device with
        /// Firebase Cloud Messaging.
        /// </summary>
        public void Subscribe(string topic)
        {
            if (!topics.Contains(topic))
                topics.Add(topic);
        }

        public void Unsubscribe(string[] topics)
        {
            this.topics.RemoveAll(t => Array.IndexOf(topics, t) >= 0);
        }

        public event FirebasePushNotificationDataEventHandler OnNotificationReceived;

        public event FirebasePushNotificationResponseEventHandler OnNotificationOpened;

        /// <summary>
        /// Nothing here raises OnNotificationAction, which the package raises when the user taps an
        /// action button of a notification.
        /// </summary>
        public event FirebasePushNotificationResponseEventHandler OnNotificationAction;

        /// <summary>Not in the package: the device delivers a notification and the user opens it.</summary>
        public void Deliver(IDictionary<string, object> data)
        {
            OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
            OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs(data));
        }

        /// <summary>Not in the package: the app's process ends, and with it its handlers and topics.</summary>
        public void Reset()
        {
            topics.Clear();
            OnNotificationReceived = null;
            OnNotificationOpened = null;
            OnNotificationAction = null;
        }
    }

    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; } = new FirebasePushNotificationManager();
    }
}
