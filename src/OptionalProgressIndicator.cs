using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Util;
using Android.Widget;

namespace DortaZa
{
    /// <summary>
    /// Progress dialog that can prevent screen rotation while it is in the foreground.
    /// </summary>
    public class OptionalProgressIndicator {

        readonly Activity m_activity;
        readonly OnProgressKilled m_onProgressKilled;
        ProgressDialog m_progress;
        bool m_progressKilledExceptionally;
        bool m_lockScreenOrientation;

        /// <summary>
        /// Time stamp of the indicator.
        /// </summary>
        public string TimeStamp;

        /// <summary>
        /// Function creates an overlay dialog box to block user from interacting with the screen,
        /// while an action is happening. The screen orientation is locked while the dialog is shown.
        /// </summary>
        /// <param name="activity">Activity in which the dialog is created</param>
        /// <param name="opk">Optional call back that is called when the dialog is dismissed other than by <see cref="Cancel"/></param>
        public OptionalProgressIndicator (Activity activity, OnProgressKilled opk = null) {
            // Orientation locking is on by default with this constructor.
            m_activity = activity;
            m_onProgressKilled = opk;
            m_lockScreenOrientation = true;
        }

        /// <summary>
        /// Creates a progress indicator with or without locking the screen orientation
        /// </summary>
        /// <param name="activity">Activity in which the dialog is created</param>
        /// <param name="lockScreenOrientation">If true, the screen orientation is locked</param>
        /// <param name="opk">Optional call back that is called when the dialog is dismissed other than by <see cref="Cancel"/></param>
        public OptionalProgressIndicator (Activity activity, bool lockScreenOrientation, OnProgressKilled opk = null)
        {
            m_activity = activity;
            m_onProgressKilled = opk;
            m_lockScreenOrientation = lockScreenOrientation;
        }

        /// <summary>
        /// Shows the progress indicator with the particular text in it.
        /// </summary>
        /// <param name="message">Message to show in the center of the progress bar</param>
        public void Show (string message) {
            if (m_lockScreenOrientation)
                PlatformUtils.LockScreenOrientation (m_activity);

            // The flag is reset on every call, so only a later Cancel on this instance suppresses
            // the callback and the toast.
            m_progressKilledExceptionally = false;
            // The last argument makes the dialog cancelable with the back button, and that kind of
            // dismissal reaches the DismissEvent handler below.
            m_progress = ProgressDialog.Show (m_activity, string.Empty, message, true, true);
            // Touching outside the dialog does not close it, so only the back button or Cancel can
            // dismiss it.
            m_progress.SetCanceledOnTouchOutside (false);
            m_progress.DismissEvent += delegate {
			// Cancel sets the flag before dismissing, so this branch runs only when the dialog
			// closes some other way, such as the back button.
			if (!m_progressKilledExceptionally) {
				if (m_lockScreenOrientation)
					PlatformUtils.ReleaseScreenOrientationLock (m_activity);
				m_onProgressKilled?.Invoke ();
				Toast.MakeText (m_activity, "Your request is taking unusually long time. You can wait or try again.", ToastLength.Short).Show ();
			}
            };
        }

        /// <summary>
        /// Changes the message on the progress indicator. If the indicator is not shown,
        /// the function does nothing.
        /// </summary>
        /// <param name="msg"></param>
        public void SetMessage(string msg)
        {
            if (m_progress != null)
            {
                m_progress.SetMessage(msg);
            }
        }

        /// <summary>
        /// Cancels the progress indicator. 
        /// </summary>
        public void Cancel () {
            // The flag must be set before the dialog is cancelled, because cancelling fires the
            // DismissEvent handler, which checks it.
            m_progressKilledExceptionally = true;
            // If Show was never called, the dialog is null; the exception is swallowed so the
            // orientation lock below is still released.
            try {
                m_progress.Cancel ();
                m_progress.Dispose ();
                m_progress = null;
            } catch (Exception) {
            }

            // This undoes the lock taken in Show; it runs even if closing the dialog failed.
            if (m_lockScreenOrientation)
                PlatformUtils.ReleaseScreenOrientationLock (m_activity);
        }
    }
}
