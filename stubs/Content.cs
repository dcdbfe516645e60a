// Stand-in for Mono.Android's Android.Content (with .PM and .Res) and Android.Database, written
// from the library's calls: contexts, intents, broadcast receivers, shared preferences, services
// and the content resolver. Not the real Android.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Views.InputMethods;

namespace Android.Content
{
    /// <summary>
    /// One app runs in the process: its package, resources, preferences, services and content are
    /// shared by all of its contexts.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string PowerService = "power";

        static readonly PackageManager packageManager = new PackageManager();
        static readonly Resources resources = new Resources();
        static readonly ContentResolver contentResolver = new ContentResolver();
        static readonly Dictionary<string, Java.Lang.Object> systemServices = new Dictionary<string, Java.Lang.Object>
        {
            { ConnectivityService, new ConnectivityManager() },
            { InputMethodService, new InputMethodManager() },
            { PowerService, new PowerManager() }
        };
        static readonly Dictionary<string, SharedPreferences> preferences = new Dictionary<string, SharedPreferences>();
        static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();

        public virtual Context ApplicationContext
        {
            get { return Application.Context; }
        }

        /// <summary>
        /// The app's package name; the setter is the stand-in's, as the manifest gives it.
        /// </summary>
        public string PackageName
        {
            get { return packageManager.App.PackageName; }
            set { packageManager.App.PackageName = value; }
        }

        public PackageManager PackageManager
        {
            get { return packageManager; }
        }

        public Resources Resources
        {
            get { return resources; }
        }

        public ContentResolver ContentResolver
        {
            get { return contentResolver; }
        }

        /// <summary>
        /// Only the connectivity, input method and power services exist here. Any other name, such
        /// as "window" or "clipboard", gives null in this stub, whereas Android provides those
        /// services.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            Java.Lang.Object service;
            return systemServices.TryGetValue(name, out service) ? service : null;
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            lock (preferences)
            {
                SharedPreferences pref;
                if (!preferences.TryGetValue(name, out pref))
                {
                    preferences.Add(name, pref = new SharedPreferences());
                }
                return pref;
            }
        }

        /// <summary>
        /// One instance per service class: made and created on the first start; each start is
        /// handed to OnStartCommand with the next start id, on the main thread.
        /// </summary>
        public void StartService(Intent service)
        {
            // Returns nothing here, whereas Android's StartService returns the started
            // ComponentName.
            Service instance;
            bool created = false;
            int startId;
            lock (services)
            {
                if (!services.TryGetValue(service.ComponentType, out instance))
                {
                    instance = (Service)Activator.CreateInstance(service.ComponentType, true);
                    services.Add(service.ComponentType, instance);
                    created = true;
                }
                startId = ++instance.LastStartId;
            }
            MainThread.Post(() =>
            {
                if (created)
                {
                    instance.OnCreate();
                }
                instance.OnStartCommand(service, 0, startId);
            });
        }

        /// <summary>
        /// Stops and destroys the service only when startId is its latest start.
        /// </summary>
        internal static bool StopService(Service service, int startId)
        {
            lock (services)
            {
                Service current;
                if (startId != service.LastStartId || !services.TryGetValue(service.GetType(), out current) || current != service)
                {
                    return false;
                }
                services.Remove(service.GetType());
            }
            MainThread.Post(service.OnDestroy);
            return true;
        }
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri) : this(action)
        {
            Data = uri;
        }

        public string Action { get; private set; }

        public Android.Net.Uri Data { get; private set; }

        public string Type { get; private set; }

        public ActivityFlags Flags { get; private set; }

        internal Type ComponentType { get; private set; }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.extras[ExtraIntent] = target;
            chooser.extras[ExtraTitle] = title;
            return chooser;
        }

        /// <summary>
        /// As on Android, setting the type clears the data, and setting the data clears the type.
        /// </summary>
        public Intent SetType(string type)
        {
            return SetDataAndType(null, type);
        }

        public Intent SetData(Android.Net.Uri data)
        {
            return SetDataAndType(data, null);
        }

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetClass(Context packageContext, Type type)
        {
            // The context argument is ignored and only the type is kept, whereas Android records a
            // ComponentName built from the context's package and the class name.
            ComponentType = type;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string[] value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            return GetExtra(name) as string;
        }

        public string[] GetStringArrayExtra(string name)
        {
            return GetExtra(name) as string[];
        }

        public IList<IParcelable> GetParcelableArrayListExtra(string name)
        {
            return GetExtra(name) as IList<IParcelable>;
        }

        public IParcelable GetParcelableExtra(string name)
        {
            return GetExtra(name) as IParcelable;
        }

        object GetExtra(string name)
        {
            object value;
            return extras.TryGetValue(name, out value) ? value : null;
        }

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (Data != null) parts.Add("dat=" + Data);
            if (Type != null) parts.Add("typ=" + Type);
            if (Flags != 0) parts.Add("flg=" + Flags);
            if (ComponentType != null) parts.Add("cmp=" + ComponentType.Name);
            foreach (var extra in extras)
            {
                var list = extra.Value as System.Collections.IEnumerable;
                // Android's Intent.ToString prints only "(has extras)"; this stub lists every
                // extra with its value, and expands arrays and lists.
                var text = list == null || extra.Value is string ? "" + extra.Value : "[" + string.Join(", ", list.Cast<object>()) + "]";
                parts.Add(extra.Key + "=" + text);
            }
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class IntentFilter : Java.Lang.Object
    {
        readonly string action;

        public IntentFilter(string action)
        {
            // Holds a single action, whereas an Android IntentFilter can match several actions.
            this.action = action;
        }

        public bool HasAction(string action)
        {
            return this.action == action;
        }
    }

    public interface IDialogInterface
    {
        void Cancel();

        void Dismiss();
    }

    public interface IDialogInterfaceOnCancelListener
    {
        void OnCancel(IDialogInterface dialog);
    }

    public interface ISharedPreferences : IDisposable
    {
        ISharedPreferencesEditor Edit();

        string GetString(string key, string defValue);

        bool GetBoolean(string key, bool defValue);

        int GetInt(string key, int defValue);

        float GetFloat(string key, float defValue);
    }

    public interface ISharedPreferencesEditor : IDisposable
    {
        ISharedPreferencesEditor PutString(string key, string value);

        ISharedPreferencesEditor PutBoolean(string key, bool value);

        ISharedPreferencesEditor PutInt(string key, int value);

        ISharedPreferencesEditor PutFloat(string key, float value);

        bool Commit();
    }

    /// <summary>
    /// One named store of the process; an editor's changes land on Commit.
    /// </summary>
    class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public ISharedPreferencesEditor Edit()
        {
            return new Editor(this);
        }

        T Get<T>(string key, T defValue)
        {
            lock (values)
            {
                object value;
                return values.TryGetValue(key, out value) ? (T)value : defValue;
            }
        }

        public string GetString(string key, string defValue)
        {
            return Get(key, defValue);
        }

        public bool GetBoolean(string key, bool defValue)
        {
            return Get(key, defValue);
        }

        public int GetInt(string key, int defValue)
        {
            return Get(key, defValue);
        }

        public float GetFloat(string key, float defValue)
        {
            return Get(key, defValue);
        }

        class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences store;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();

            public Editor(SharedPreferences store)
            {
                this.store = store;
            }

            ISharedPreferencesEditor Put(string key, object value)
            {
                // A null value is stored as null, so a later GetString returns null. On Android,
                // putting null removes the key, and the getter then returns its default.
                changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                return Put(key, value);
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value)
            {
                return Put(key, value);
            }

            public ISharedPreferencesEditor PutInt(string key, int value)
            {
                return Put(key, value);
            }

            public ISharedPreferencesEditor PutFloat(string key, float value)
            {
                return Put(key, value);
            }

            public bool Commit()
            {
                // Nothing is written to disk, so values last only for the process and Commit
                // always returns true. Android's Commit persists the values and returns false if
                // the write fails.
                lock (store.values)
                {
                    foreach (var change in changes)
                    {
                        store.values[change.Key] = change.Value;
                    }
                }
                return true;
            }
        }
    }

    public class ContentValues : Java.Lang.Object
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public void Put(string key, string value)
        {
            Values[key] = value;
        }
    }

    public static class ContentUris
    {
        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id)
        {
            return Android.Net.Uri.Parse(contentUri + "/" + id);
        }
    }

    /// <summary>
    /// Holds the rows that the host inserts, by uri; each row gets the next id under its uri.
    /// </summary>
    public class ContentResolver : Java.Lang.Object
    {
        readonly Dictionary<string, List<ContentValues>> tables = new Dictionary<string, List<ContentValues>>();

        /// <summary>
        /// Accepts any uri and keeps its rows in memory, with no content provider behind it. The
        /// new row's id is its 1-based position under that uri.
        /// </summary>
        public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values)
        {
            lock (tables)
            {
                List<ContentValues> rows;
                if (!tables.TryGetValue(url.ToString(), out rows))
                {
                    tables.Add(url.ToString(), rows = new List<ContentValues>());
                }
                rows.Add(values);
                return ContentUris.WithAppendedId(url, rows.Count);
            }
        }

        /// <summary>
        /// A row's own uri/ID gives that row; a table's uri gives its rows, or the one that
        /// "_id=?" selects; a uri with no rows ever put under it gives null.
        /// </summary>
        internal ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs)
        {
            lock (tables)
            {
                var key = uri.ToString();
                long id = -1;
                List<ContentValues> rows;
                if (!tables.TryGetValue(key, out rows))
                {
                    var slash = key.LastIndexOf('/');
                    if (slash < 0 || !long.TryParse(key.Substring(slash + 1), out id) || !tables.TryGetValue(key.Substring(0, slash), out rows))
                    {
                        return null;
                    }
                }
                else if (selection == "_id=?")
                {
                    id = long.Parse(selectionArgs[0]);
                }
                // Only the "_id=?" selection is understood. Any other selection is ignored and
                // every row comes back, whereas an Android provider applies the selection it is
                // given.
                return new Cursor(projection, rows.Where((row, index) => id < 0 || index + 1 == id).ToList());
            }
        }

        class Cursor : Java.Lang.Object, ICursor
        {
            readonly string[] projection;
            readonly List<ContentValues> rows;
            int position = -1;

            public Cursor(string[] projection, List<ContentValues> rows)
            {
                this.projection = projection;
                this.rows = rows;
            }

            public int GetColumnIndexOrThrow(string columnName)
            {
                // A null projection throws here, whereas Android's default is to return all
                // columns.
                var index = Array.IndexOf(projection, columnName);
                if (index < 0)
                {
                    throw new ArgumentException("column '" + columnName + "' does not exist");
                }
                return index;
            }

            public bool MoveToFirst()
            {
                position = 0;
                return rows.Count > 0;
            }

            public string GetString(int columnIndex)
            {
                if (position < 0 || position >= rows.Count)
                {
                    throw new IndexOutOfRangeException("Index " + position + " requested, with a size of " + rows.Count);
                }
                string value;
                return rows[position].Values.TryGetValue(projection[columnIndex], out value) ? value : null;
            }
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        ReverseLandscape = 8,
        ReversePortrait = 9
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }

        public string VersionName { get; set; }

        public int VersionCode { get; set; }
    }

    /// <summary>
    /// Knows the running app's package alone.
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        internal readonly PackageInfo App = new PackageInfo();

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName == null || packageName != App.PackageName)
            {
                throw new NameNotFoundException(packageName);
            }
            return App;
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}

namespace Android.Content.Res
{
    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
        Square = 3
    }

    public class Configuration : Java.Lang.Object
    {
        /// <summary>
        /// Stays Portrait unless set, whereas Android reports the device's current orientation.
        /// </summary>
        public Orientation Orientation { get; set; } = Orientation.Portrait;
    }

    public class Resources : Java.Lang.Object
    {
        /// <summary>
        /// Stand-in: the app's string table, by id, as its resources give it.
        /// </summary>
        public IDictionary<int, string> Strings { get; } = new Dictionary<int, string>();

        public Configuration Configuration { get; } = new Configuration();

        public string GetString(int id)
        {
            string value;
            if (!Strings.TryGetValue(id, out value))
            {
                throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
            }
            return value;
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int GetColumnIndexOrThrow(string columnName);

        bool MoveToFirst();

        string GetString(int columnIndex);
    }
}
