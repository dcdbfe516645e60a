using Android.App;
using Android.Content;
using Android.Gms.Gcm;
using Android.OS;

namespace DortaZa
{
    /// <summary>
    /// Base service that extends the Google's push notification's service.
    /// </summary>
    public abstract class EvtavikGcmListenerService : GcmListenerService
	{
        /// <summary>
        /// Placeholder function to get intent to launch the application if user clicks on the notification.
        /// </summary>
        /// <returns>Intent that can be processed when user clicks the notification</returns>
        public abstract Intent GetNotificationIntent();

        /// <summary>
        /// Function overriden to ensure that the parent function's call is not missed.
        /// </summary>
		public override void OnDeletedMessages () {
			// Subclasses should call this base method when they override it, so the service's
			// default handling of deleted messages still runs.
			base.OnDeletedMessages ();
		}

        /// <summary>
        /// Function overriden to ensure that the parent function's call is not missed.
        /// </summary>
        /// <param name="msgId"></param>
		public override void OnMessageSent (string msgId) {
			// Kept as a pass-through so overriding subclasses can chain to the base service.
			base.OnMessageSent (msgId);
		}

        /// <summary>
        /// Function overriden to ensure that the parent function's call is not missed.
        /// </summary>
        /// <param name="msgId"></param>
        /// <param name="error"></param>
		public override void OnSendError (string msgId, string error) {
			// Kept as a pass-through so overriding subclasses can chain to the base service.
			base.OnSendError (msgId, error);
		}
    }
}
