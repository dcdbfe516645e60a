/*
 * Shows a modal, indeterminate progress dialog while an action runs, and locks the activity's
 * screen orientation while it is open. It can also hold a screen-dim wake lock for that time. Show
 * opens the dialog and marks it shown, and Cancel closes it from code. A user cancel or dismiss
 * reaches OnDialogCanceled or OnDialogDismissed. Each path goes through DoCancelProgressDialog,
 * which releases the wake lock, the dialog and the orientation lock, and only a user close of a
 * shown dialog sends actionId to cancelCallback.
 */
namespace DortaZa
{
    using System;
    using Android.App;
    using Android.OS;
    using Android.Views;

    // ProgressIndicator setup could only be initiated on UI thread
    public class ProgressIndicator
    {
        private readonly Activity activity;

        private ProgressDialog dialog;

        private readonly OnProgressIndicatorCanceled cancelCallback;

        private PowerManager.WakeLock wakeLock;

        private bool IsCancelable;

        private bool CancelOnTouchOutside;

        private bool EnableDimScreenWakeLock;

        /// <summary>
        /// True from Show until the dialog closes; the handlers use it to call cancelCallback at
        /// most once per Show.
        /// </summary>
        private bool IsShown;

        /// <summary>
        /// Passed to cancelCallback to identify which action was closed.
        /// </summary>
        private int actionId;

        public ProgressIndicator(Activity activity, int actionId, bool isCancelable = true, bool cancelOnTouchOutside = false, bool enableDimScreenWakeLock = false, OnProgressIndicatorCanceled cancelCallback = null)
        {
            this.activity = activity;
            this.cancelCallback = cancelCallback;
            this.IsCancelable = isCancelable;
            this.CancelOnTouchOutside = cancelOnTouchOutside;
            this.EnableDimScreenWakeLock = enableDimScreenWakeLock;
            this.IsShown = false;
            this.actionId = actionId;
        }

        public void Show(string message)
        {
            this.activity.LockScreenOrientation();

            // ScreenDim keeps the screen on but dimmed while the dialog is open;
            // DoCancelProgressDialog releases it.
            if (this.EnableDimScreenWakeLock)
            {
                using (PowerManager pm = PowerManager.FromContext(Application.Context))
                {
                    this.wakeLock = pm.NewWakeLock(
                        WakeLockFlags.ScreenDim,
                        "TeamsJobInProgressIndicator");

                    if (this.wakeLock != null)
                    {
                        this.wakeLock.Acquire();
                    }
                }
            }

            this.IsShown = true;

            // Empty title and an indeterminate spinner; IsCancelable decides whether the back key
            // can cancel the dialog.
            this.dialog = ProgressDialog.Show(
                this.activity,
                string.Empty,
                message,
                true,
                this.IsCancelable);

            this.dialog.SetCanceledOnTouchOutside(this.CancelOnTouchOutside);

            // A cancel raises both events; the first handler to run closes the dialog through
            // DoCancelProgressDialog, which unhooks both, so the other does not run.
            this.dialog.DismissEvent += OnDialogDismissed;
            this.dialog.CancelEvent += OnDialogCanceled;
        }

        public void ResetMessage(string message)
        {
            if (this.dialog != null)
            {
                this.dialog.SetMessage(message);
            }
        }

        public void Cancel()
        {
            // DoCancelProgressDialog unhooks the dialog's events before closing it, so a cancel made
            // here does not invoke cancelCallback, nor close a dialog that a later Show opens.
            this.DoCancelProgressDialog();
            this.IsShown = false;
        }

        private void DoCancelProgressDialog()
        {
            // Errors from releasing the wake lock are ignored, so the dialog and orientation lock
            // are still released.
            try
            {
                if (this.wakeLock != null)
                {
                    this.wakeLock.Release();
                    this.wakeLock.Dispose();
                    this.wakeLock = null;
                }
            }
            catch (Exception)
            {
            }

            if (this.dialog != null)
            {
                this.dialog.DismissEvent -= OnDialogDismissed;
                this.dialog.CancelEvent -= OnDialogCanceled;
                this.dialog.Cancel();
                this.dialog.Dispose();
                this.dialog = null;
            }

            // Runs even when no dialog is open, so each close undoes the orientation lock taken in
            // Show.
            this.activity.ReleaseScreenOrientationLock();
        }

        private void OnDialogDismissed(object sender, EventArgs e)
        {
            this.DoCancelProgressDialog();

            // The callback runs only if the dialog was still marked shown, and IsShown is then
            // cleared so no later event invokes it again.
            if (this.IsShown && this.cancelCallback != null)
            {
                this.cancelCallback(this.actionId);
            }

            this.IsShown = false;
        }

        private void OnDialogCanceled(object sender, EventArgs e)
        {
            this.DoCancelProgressDialog();

            if (this.IsShown && this.cancelCallback != null)
            {
                this.cancelCallback(this.actionId);
            }

            this.IsShown = false;
        }
    }
}
