/*
 * Runs the library as a device would and prints each result. It sets up the application, its
 * package, version and string resources. It then shows and cancels an alert, sends and receives a
 * local event, runs a queued background task, and saves and reads back a SQLite row. Each
 * asynchronous step waits up to five seconds on a ManualResetEventSlim that its callback sets, and
 * a timeout is ignored.
 */
using System;
using System.IO;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Support.V4.Content;
using DortaZa;

namespace Example
{
    /// <summary>
    /// The app's own state, as an app hands it to the library.
    /// </summary>
    class ExampleState : ApplicationState
    {
        public override void InitRegisterGcmTokenToServer()
        {
            Console.WriteLine("push token registered with the server");
        }

        public override void CheckAndRegisterGcmTokenToServerIfRequired()
        {
            Console.WriteLine("push token already registered");
        }
    }

    /// <summary>
    /// A background task that the app queues.
    /// </summary>
    class NoteTask : SequencialService
    {
        /// <summary>
        /// Static because Main passes only the task's type to QueueServiceTask and never holds the
        /// instance, so this event is how Main learns the task ran.
        /// </summary>
        public static readonly ManualResetEventSlim Done = new ManualResetEventSlim();

        public NoteTask() : base("NoteTask")
        {
        }

        protected override void ExecuteBackgroundTask(Intent intent)
        {
            Console.WriteLine("background task ran with note: " + intent.GetStringExtra("note"));
            Done.Set();
        }
    }

    class Note : SQLiteTableBase
    {
        public string Text { get; set; }
    }

    /// <summary>
    /// Does the device's part: creates the app and an activity, as a phone starts an app, then
    /// calls a few of the library's jobs and prints what comes back.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            var app = new DortaZa.Application();
            app.MainAppState = new ExampleState { GcmId1 = "1234567890", GcmId2 = "news", PNGeneral = "push", PKGcmToken = "token" };
            app.PackageName = "com.example.dortaza";
            var package = app.PackageManager.GetPackageInfo(app.PackageName, 0);
            package.VersionName = "1.0";
            package.VersionCode = 1;
            // Ids 1 and 2 are the TitleResource and MessageResource of the alert below.
            // Resources.GetString throws NotFoundException for an id not in this table.
            app.Resources.Strings[1] = "Welcome";
            app.Resources.Strings[2] = "The library runs on the Android stand-in.";
            var activity = new Activity();
            Console.WriteLine("app version: " + PlatformUtils.GetApplicationVersionName() + " (" + PlatformUtils.GetApplicationVersionNumber() + ")");

            var dismissed = new ManualResetEventSlim();
            var alert = new Alert(activity, id => { Console.WriteLine("alert " + id + " dismissed"); dismissed.Set(); }, 7);
            alert.TitleResource = 1;
            alert.MessageResource = 2;
            alert.IsCancelable = true;
            alert.Display();
            activity.OnBackPressed();
            dismissed.Wait(5000);

            var received = new ManualResetEventSlim();
            LocalBroadcastManager.GetInstance(app).RegisterReceiver(new EventReceiver(intent =>
            {
                Console.WriteLine("event received: " + intent.GetStringExtra("text"));
                received.Set();
            }, activity), new IntentFilter("example.event"));
            app.SendEvent(new Intent("example.event").PutExtra("text", "hello"), EventFlowStrategy.LocalOnly);
            received.Wait(5000);

            app.QueueServiceTask(new Intent().PutExtra("note", "saved"), typeof(NoteTask));
            NoteTask.Done.Wait(5000);

            var dbPath = Path.Combine(Path.GetTempPath(), "dortaza-example.db");
            // File.Delete does nothing when the file is missing. Removing an earlier run's
            // database means the save below does not meet an existing row.
            File.Delete(dbPath);
            var dal = new DataAccessLayer(dbPath);
            dal.Database.CreateTable<Note>();
            dal.SaveItem(new Note { Key = "greeting", Text = "Hello from SQLite" });
            Console.WriteLine("row read back: " + dal.GetItem<Note>("greeting").Text);
        }
    }
}
