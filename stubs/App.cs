// Stand-in for Mono.Android's Android.App and Android.Widget, written from the library's calls:
// the application, activities, services, dialogs, toasts and list views. Not the real Android.
// What a person would see on the screen is written as one line to standard output.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// Creating one makes it the process's application context.
    /// </summary>
    public class Application : Context
    {
        static Application current;

        public Application()
        {
            current = this;
        }

        public Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : this()
        {
        }

        public static Context Context
        {
            get { return current; }
        }
    }

    public class Activity : Context
    {
        static readonly IWindowManager windowManager = new DeviceWindowManager();

        public virtual ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        public IWindowManager WindowManager
        {
            get { return windowManager; }
        }

        /// <summary>
        /// Runs the action at once on the main thread, else posts it there.
        /// </summary>
        public void RunOnUiThread(Action action)
        {
            if (MainThread.IsCurrent)
            {
                action();
            }
            else
            {
                MainThread.Post(action);
            }
        }

        /// <summary>
        /// This device has a chooser, a browser (http and https) and a viewer (content with a
        /// type), and no store app: any other intent finds no activity.
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            var scheme = intent.Data == null ? null : intent.Data.Scheme;
            if (intent.Action != Intent.ActionChooser && !(intent.Action == Intent.ActionView &&
                (scheme == "http" || scheme == "https" || (scheme == "content" && intent.Type != null))))
            {
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            }
            Console.WriteLine("[activity] started: " + intent);
        }

        public ICursor ManagedQuery(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            return ContentResolver.Query(uri, projection, selection, selectionArgs);
        }

        /// <summary>
        /// The user's back press: it goes to the top dialog that this activity shows.
        /// </summary>
        public virtual void OnBackPressed()
        {
            var dialog = Dialog.Top(this);
            if (dialog != null)
            {
                dialog.OnBackPressed();
            }
        }

        class DeviceWindowManager : Java.Lang.Object, IWindowManager
        {
            public Display DefaultDisplay { get; } = new Display();
        }
    }

    public enum StartCommandResult
    {
        NotSticky = 2,
        Sticky = 1
    }

    [Flags]
    public enum StartCommandFlags
    {
    }

    public abstract class Service : Context
    {
        internal int LastStartId;

        public Application Application
        {
            get { return (Application)Application.Context; }
        }

        public abstract IBinder OnBind(Intent intent);

        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public virtual void OnDestroy()
        {
        }

        public bool StopSelfResult(int startId)
        {
            return StopService(this, startId);
        }
    }

    /// <summary>
    /// Hands its starts one after another to OnHandleIntent on its worker thread, and stops
    /// itself when no newer start is waiting.
    /// </summary>
    public abstract class IntentService : Service
    {
        BlockingCollection<KeyValuePair<Intent, int>> starts;

        protected IntentService()
        {
        }

        protected IntentService(string name)
        {
        }

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override void OnCreate()
        {
            var queue = starts = new BlockingCollection<KeyValuePair<Intent, int>>();
            new Thread(() =>
            {
                foreach (var start in queue.GetConsumingEnumerable())
                {
                    OnHandleIntent(start.Key);
                    StopSelfResult(start.Value);
                }
            }) { IsBackground = true, Name = GetType().Name }.Start();
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            starts.Add(new KeyValuePair<Intent, int>(intent, startId));
            return StartCommandResult.NotSticky;
        }

        public override void OnDestroy()
        {
            starts.CompleteAdding();
        }

        protected abstract void OnHandleIntent(Intent intent);
    }

    /// <summary>
    /// Cancel and dismiss listeners run on the main thread after the call that caused them.
    /// </summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        static readonly List<Dialog> showing = new List<Dialog>();

        readonly Context context;
        IDialogInterfaceOnCancelListener cancelListener;
        bool cancelable = true;
        bool canceled;

        public Dialog(Context context)
        {
            this.context = context;
        }

        public event EventHandler CancelEvent;

        public event EventHandler DismissEvent;

        public bool IsShowing { get; private set; }

        internal static Dialog Top(Context context)
        {
            lock (showing) return showing.LastOrDefault(d => d.context == context);
        }

        /// <summary>
        /// What the dialog shows, for its line on the screen.
        /// </summary>
        protected virtual string Describe()
        {
            return GetType().Name;
        }

        public void SetCancelable(bool flag)
        {
            cancelable = flag;
        }

        /// <summary>
        /// As on Android, true also makes the dialog cancelable.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel)
        {
            if (cancel)
            {
                cancelable = true;
            }
        }

        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener)
        {
            cancelListener = listener;
        }

        public void Show()
        {
            lock (showing)
            {
                if (IsShowing)
                {
                    return;
                }
                IsShowing = true;
                canceled = false;
                showing.Add(this);
            }
            Console.WriteLine("[dialog] shown: " + Describe() + (cancelable ? "" : ", not cancelable"));
        }

        public void Dismiss()
        {
            lock (showing)
            {
                if (!IsShowing)
                {
                    return;
                }
                IsShowing = false;
                showing.Remove(this);
            }
            Console.WriteLine("[dialog] closed: " + Describe());
            MainThread.Post(() => DismissEvent?.Invoke(this, EventArgs.Empty));
        }

        public void Cancel()
        {
            if (!canceled)
            {
                canceled = true;
                MainThread.Post(() =>
                {
                    cancelListener?.OnCancel(this);
                    CancelEvent?.Invoke(this, EventArgs.Empty);
                });
            }
            Dismiss();
        }

        /// <summary>
        /// Cancels only a cancelable dialog.
        /// </summary>
        public virtual void OnBackPressed()
        {
            if (cancelable)
            {
                Cancel();
            }
        }
    }

    public class ProgressDialog : Dialog
    {
        string title;
        string message;

        public ProgressDialog(Context context) : base(context)
        {
        }

        public static ProgressDialog Show(Context context, string title, string message, bool indeterminate, bool cancelable)
        {
            var dialog = new ProgressDialog(context) { title = title, message = message };
            dialog.SetCancelable(cancelable);
            dialog.Show();
            return dialog;
        }

        public void SetMessage(string message)
        {
            this.message = message;
            if (IsShowing)
            {
                Console.WriteLine("[dialog] message: " + message);
            }
        }

        protected override string Describe()
        {
            return "progress, title=\"" + title + "\", message=\"" + message + "\"";
        }
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        string text;

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast { text = text };
        }

        public void Show()
        {
            Console.WriteLine("[toast] " + text);
        }
    }

    public interface IListAdapter
    {
    }

    public class ListView : View
    {
        public ListView(Context context) : base(context)
        {
        }

        public IListAdapter Adapter { get; set; }
    }
}
