/*
 * Extends the support alert dialog builder with constructors that take the title and message as
 * text or resource ids, then shows the built dialog through Display and closes it through Dismiss.
 * Only the first constructor accepts a callback, and it runs when the user cancels the dialog.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Android.Views;
using Android.Support.V7.App;

namespace DortaZa
{
    public class SimpleAlertDialog : AlertDialog.Builder, IDialogInterfaceOnCancelListener
    {
        /// <summary>
        /// Null unless passed to the first constructor.
        /// </summary>
        readonly DortaZa.OnDialogDismissed _dialogDismissed;
        AlertDialog _dialog;

        public SimpleAlertDialog(Context context, int themeId, string title, string message, DortaZa.OnDialogDismissed odd = null)
            : base(context, themeId)
        {
            if (!string.IsNullOrEmpty(title))
            {
                SetTitle(title);
            }
            if (!string.IsNullOrEmpty(message))
            {
                SetMessage(message);
            }
            _dialogDismissed = odd;
        }

        public SimpleAlertDialog(Context context, int themeId, int titleId, int messageId)
            : base(context, themeId)
        {
            // A resource id of -1 or lower leaves that field unset.
            if (titleId > -1)
            {
                SetTitle(context.Resources.GetString(titleId));
            }
            if (messageId > -1)
            {
                SetMessage(context.Resources.GetString(messageId));
            }
        }

        public SimpleAlertDialog(Context context, int themeId, string title, int messageId)
            : base(context, themeId)
        {
            if (!string.IsNullOrEmpty(title))
            {
                SetTitle(title);
            }
            if (messageId > -1)
            {
                SetMessage(context.Resources.GetString(messageId));
            }
        }

        public SimpleAlertDialog(Context context, int themeId, int titleId, string message)
            : base(context, themeId)
        {
            if (titleId > -1)
            {
                SetTitle(context.Resources.GetString(titleId));
            }
            if (!string.IsNullOrEmpty(message))
            {
                SetMessage(message);
            }
        }

        public void SetPromptIcon(int resId)
        {
            SetIcon(resId);
        }

        public void Display(bool isCancelable = true, View view = null)
        {
            // Each call builds a new dialog and replaces the held one, so Dismiss closes only the
            // latest.
            _dialog = Create();
            _dialog.SetOnCancelListener(this);
            // Touching outside never cancels; with isCancelable false the back key does not cancel
            // either.
            _dialog.SetCanceledOnTouchOutside(false);
            if (!isCancelable) _dialog.SetCancelable(false);
            if (view != null) _dialog.SetView(view);
            _dialog.Show();
        }

        /// <summary>
        /// Runs only when the dialog is cancelled, not when the Dismiss method below closes it;
        /// without a callback it does nothing.
        /// </summary>
        public void OnCancel(IDialogInterface dialog)
        {
            if (_dialogDismissed != null)
                _dialogDismissed();
        }

        public void Dismiss()
        {
            if (_dialog != null)
            {
                _dialog.Dismiss();
                // Clearing the reference makes a second Dismiss call do nothing.
                _dialog = null;
            }
        }

    }
}
