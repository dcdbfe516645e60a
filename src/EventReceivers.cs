/*
 * Stamps each incoming broadcast intent with the current tick count and, when the receiver was
 * built with both a callback and an activity, hands the intent to that callback on the activity's
 * UI thread. A separate class offers an empty, overridable hook for global events.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using System;

namespace DortaZa
{
    [BroadcastReceiver]
    public class EventReceiver : BroadcastReceiver
    {
        readonly EventCallback callback;
        readonly Activity activity;
        public EventReceiver(EventCallback cb, Activity act)
        {
            callback = cb;
            activity = act;
        }

        /// <summary>
        /// With this constructor both fields stay null, so OnReceive only stamps the intent.
        /// </summary>
        public EventReceiver()
        { }

        public override void OnReceive(Android.Content.Context context, Android.Content.Intent intent)
        {
            try
            {
                intent.PutExtra("appReceiveTimestamp", "" + DateTime.Now.Ticks);
                if ((null != activity) && (null != callback))
                {
                    activity.RunOnUiThread(() => callback(intent));
                }
            }
            catch (Exception e)
            {
            }
        }
    }
    public class GlobalEventReceiver
    {
        public virtual void OnGlobalEventReceived(Android.Content.Context context, Android.Content.Intent intent)
        {

        }
    }
}
