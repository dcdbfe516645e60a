/*
 * Shows an indeterminate, non-cancelable progress dialog while the screen orientation is locked;
 * Cancel closes that dialog and releases the lock, so it needs a prior Show.
 */
using Android.App;
using Android.Content;

namespace DortaZa
{
    public class StrictProgressIndicator
    {
        readonly Activity _context;
        ProgressDialog _progressDialog;

        public StrictProgressIndicator(Activity activity)
        {
            _context = activity;
        }

        public void Show(string message)
        {
            PlatformUtils.LockScreenOrientation(_context);
            // Arguments: an empty title, the message, indeterminate, and not cancelable.
            _progressDialog = ProgressDialog.Show(_context, string.Empty, message, true, false);
        }

        public void Cancel()
        {
            _progressDialog.Cancel();
            _progressDialog.Dispose();
            PlatformUtils.ReleaseScreenOrientationLock(_context);
        }
    }
}
