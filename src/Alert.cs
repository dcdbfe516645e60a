/*
 * Builds, shows and cancels one support-library alert dialog, and reports a user cancel by id.
 * Title, message and icon go straight to the builder. The two cancel flags wait in fields until
 * Display creates the dialog and applies them. The dialog then calls OnCancel, which passes the
 * constructor's id to the dismissed callback; closing it through Dismiss does not.
 */
using Android.OS;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Util;
using Android.Widget;
using Android.Views;
using Android.Support.V7.App;
using DortaZa.Utils;

namespace DortaZa
{
    public class Alert : Android.Support.V7.App.AlertDialog.Builder, IDialogInterfaceOnCancelListener
    {
        /// <summary>
        /// Null until Display runs and again after Dismiss; each Display overwrites it with a newly
        /// created dialog.
        /// </summary>
        private Android.Support.V7.App.AlertDialog _dialog;
        /// <summary>
        /// Id passed to the dismissed callback; it is unrelated to the actionId argument of
        /// Display.
        /// </summary>
        private readonly int _id;
        private readonly OnAlertDismissed _dismissedCallback;

        private bool cancelOnTouchOutside;
        public bool CancelOnTouchOutside
        {
            get { return cancelOnTouchOutside; }
            set { cancelOnTouchOutside = value; }
        }

        private bool cancelable;
        public bool IsCancelable
        {
            get { return cancelable; }
            set { cancelable = value; }
        }

        public string Title
        {
            set { SetTitle(value); }
        }

        public int TitleResource
        {
            set { SetTitle(value); }
        }

        public string Message
        {
            set { SetMessage(value); }
        }

        public int MessageResource
        {
            set { SetMessage(value); }
        }

        public int IconResource
        {
            set
            {
                // -1 means no icon, so the builder keeps its current icon; any other value, 0
                // included, goes to SetIcon.
                if (value != -1)
                {
                    SetIcon(value);
                }
            }
        }

        public Alert(Context context, OnAlertDismissed dialogDismissedDel, int actionId) : base(context)
        {
            // Outside-touch cancel is on by default, and as on Android it makes the dialog
            // cancelable by back press too; IsCancelable alone gives back-press cancel only.
            CancelOnTouchOutside = true;
            _dismissedCallback = dialogDismissedDel;
            _id = actionId;
        }

        public Alert(Context context, int theme, OnAlertDismissed dialogDismissedDel, int actionId) : base(context, theme)
        {
            CancelOnTouchOutside = true;
            _dismissedCallback = dialogDismissedDel;
            _id = actionId;
        }

        public void Display(OnAlertPrepared onPreparedCallback = null, int actionId = 0)
        {
            _dialog = Create();
            _dialog.SetOnCancelListener(this);
            // SetCancelable(false) would turn outside-touch cancel off again, so it goes first.
            _dialog.SetCancelable(IsCancelable);
            _dialog.SetCanceledOnTouchOutside(CancelOnTouchOutside);
            // Runs after the flags are applied and before Show, and receives Display's actionId, 0
            // by default, not _id.
            if (onPreparedCallback != null) onPreparedCallback(_dialog, actionId);
            _dialog.Show();
        }

        /// <summary>
        /// The dialog calls this on a user cancel when the flags allow it, not when Dismiss closes
        /// it.
        /// </summary>
        public void OnCancel(IDialogInterface dialog)
        {
            if (_dismissedCallback != null) _dismissedCallback(_id);
        }

        public void Dismiss()
        {
            // Calling Dismiss before Display, or twice, does nothing.
            if (_dialog != null)
            {
                _dialog.Dismiss();
                _dialog = null;
            }
        }
    }
}
