// Stand-in for the Android Support Library (v4 and v7), written from the library's calls:
// fragments, local broadcasts, the file provider and the app-compat alert dialog. Not the real
// library. A dialog shown or closed is written as one line to standard output.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
    public class Fragment : Java.Lang.Object
    {
        public FragmentActivity Activity { get; private set; }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnResume()
        {
        }

        internal void Attach(FragmentActivity activity)
        {
            Activity = activity;
            OnCreate(null);
            // The support library hands OnCreateView a real inflater and container. Here all are
            // null and the returned view is dropped.
            OnCreateView(null, null, null);
            OnResume();
        }
    }

    public class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity()
        {
            SupportFragmentManager = new FragmentManager(this);
        }

        public FragmentManager SupportFragmentManager { get; }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity activity;

        internal FragmentManager(FragmentActivity activity)
        {
            this.activity = activity;
        }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(activity);
        }
    }

    /// <summary>
    /// Commit attaches the added fragments on the main thread: created, given a view, resumed.
    /// </summary>
    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentActivity activity;
        readonly List<Fragment> added = new List<Fragment>();

        internal FragmentTransaction(FragmentActivity activity)
        {
            this.activity = activity;
        }

        /// <summary>
        /// The container ID is ignored. The support library places the fragment's view in that
        /// container.
        /// </summary>
        public FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            added.Add(fragment);
            return this;
        }

        public int Commit()
        {
            activity.RunOnUiThread(() => added.ForEach(f => f.Attach(activity)));
            // Always 0. The support library returns a negative number when nothing was added to
            // the back stack.
            return 0;
        }
    }
}

namespace Android.Support.V4.Content
{
    /// <summary>
    /// One per app; SendBroadcastSync calls every receiver whose filter has the intent's action,
    /// on the calling thread, before it returns.
    /// </summary>
    public class LocalBroadcastManager : Java.Lang.Object
    {
        static LocalBroadcastManager instance;

        readonly Context context;
        readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();

        LocalBroadcastManager(Context context)
        {
            this.context = context;
        }

        public static LocalBroadcastManager GetInstance(Context context)
        {
            lock (typeof(LocalBroadcastManager))
            {
                return instance ?? (instance = new LocalBroadcastManager(context.ApplicationContext));
            }
        }

        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers) receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers) receivers.RemoveAll(r => r.Key == receiver);
        }

        public void SendBroadcastSync(Intent intent)
        {
            KeyValuePair<BroadcastReceiver, IntentFilter>[] matching;
            // Matches on action alone. The support library also checks the filter's data type,
            // scheme and categories.
            lock (receivers) matching = receivers.Where(r => r.Value.HasAction(intent.Action)).ToArray();
            foreach (var receiver in matching)
            {
                receiver.Key.OnReceive(context, intent);
            }
        }
    }

    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            // The context is ignored. The support library maps the file onto a configured root and
            // throws when it lies under none.
            return Android.Net.Uri.Parse("content://" + authority + Android.Net.Uri.EncodePath(file.AbsolutePath));
        }
    }
}

namespace Android.Support.V7.App
{
    public class AlertDialog : Android.App.Dialog
    {
        string title;
        string message;
        int iconId;
        View view;

        protected AlertDialog(Context context) : base(context)
        {
        }

        public void SetView(View view)
        {
            this.view = view;
        }

        protected override string Describe()
        {
            return "title=\"" + title + "\", message=\"" + message + "\"" + (iconId != 0 ? ", icon=" + iconId : "") + (view != null ? ", view=" + view.GetType().Name : "");
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            string title;
            string message;
            int iconId;

            public Builder(Context context)
            {
                this.context = context;
            }

            /// <summary>
            /// The theme is ignored, unlike in the support library.
            /// </summary>
            public Builder(Context context, int themeResId) : this(context)
            {
            }

            public Builder SetTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetTitle(int titleId)
            {
                return SetTitle(context.Resources.GetString(titleId));
            }

            public Builder SetMessage(string message)
            {
                this.message = message;
                return this;
            }

            public Builder SetMessage(int messageId)
            {
                return SetMessage(context.Resources.GetString(messageId));
            }

            public Builder SetIcon(int iconId)
            {
                this.iconId = iconId;
                return this;
            }

            public AlertDialog Create()
            {
                return new AlertDialog(context) { title = title, message = message, iconId = iconId };
            }
        }
    }
}
