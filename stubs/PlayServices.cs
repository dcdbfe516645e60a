// Stand-in for Google Play Services (GCM and Instance ID), written from the library's calls. Not
// the real Play Services: tokens are made on this device, and a topic subscription is recorded and
// written as one line to standard output.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Gms.Iid
{
    public class InstanceID : Java.Lang.Object
    {
        static readonly InstanceID instance = new InstanceID();

        readonly Dictionary<string, string> tokens = new Dictionary<string, string>();

        public static InstanceID GetInstance(Context context)
        {
            return instance;
        }

        /// <summary>
        /// A token for this install and sender: the same one each time within the process.
        /// </summary>
        public string GetToken(string authorizedEntity, string scope)
        {
            lock (tokens)
            {
                string token;
                if (!tokens.TryGetValue(authorizedEntity + " " + scope, out token))
                {
                    tokens.Add(authorizedEntity + " " + scope, token = Guid.NewGuid().ToString("N"));
                }
                return token;
            }
        }
    }

    public class InstanceIDListenerService : Service
    {
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }
    }
}

namespace Android.Gms.Gcm
{
    public static class GoogleCloudMessaging
    {
        public const string InstanceIdScopeGcm = "GCM";
    }

    public class GcmPubSub : Java.Lang.Object
    {
        static readonly GcmPubSub instance = new GcmPubSub();

        readonly List<KeyValuePair<string, string>> subscriptions = new List<KeyValuePair<string, string>>();

        public static GcmPubSub GetInstance(Context context)
        {
            return instance;
        }

        /// <summary>
        /// Stand-in: the subscriptions made, as pairs of token and topic.
        /// </summary>
        public IList<KeyValuePair<string, string>> Subscriptions
        {
            get { lock (subscriptions) return subscriptions.ToArray(); }
        }

        public void Subscribe(string registrationToken, string topic, Bundle extras)
        {
            if (topic == null || !topic.StartsWith("/topics/"))
            {
                throw new ArgumentException("Invalid topic name: " + topic);
            }
            lock (subscriptions) subscriptions.Add(new KeyValuePair<string, string>(registrationToken, topic));
            Console.WriteLine("[gcm] subscribed " + registrationToken + " to " + topic);
        }
    }

    public abstract class GcmListenerService : Service
    {
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public virtual void OnDeletedMessages()
        {
        }

        public virtual void OnMessageSent(string msgId)
        {
        }

        public virtual void OnSendError(string msgId, string error)
        {
        }
    }
}
