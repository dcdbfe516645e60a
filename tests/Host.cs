using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;

namespace DortaZa.Tests
{
    /// <summary>
    /// The device and the app around the library: one app per process, as on a phone.
    /// </summary>
    static class Device
    {
        public static readonly Application App = CreateApp();

        static Application CreateApp()
        {
            var app = new Application();
            app.PackageName = "com.example.dortaza";
            var package = app.PackageManager.GetPackageInfo(app.PackageName, 0);
            package.VersionName = "2.1";
            package.VersionCode = 21;
            return app;
        }

        /// <summary>
        /// The newest wake lock with the tag, from the device's power report.
        /// </summary>
        public static PowerManager.WakeLock LastWakeLock(string tag)
        {
            return PowerManager.WakeLocks.Last(l => l.Tag == tag);
        }

        /// <summary>
        /// Waits until the main thread has run what was posted to it, and what that posted.
        /// </summary>
        public static void WaitForUi(int rounds = 2)
        {
            for (var i = 0; i < rounds; i++)
            {
                var done = new ManualResetEventSlim();
                new Android.App.Activity().RunOnUiThread(done.Set);
                done.Wait(5000);
            }
        }

        /// <summary>
        /// What the screen shows while the action and the main thread's work after it run.
        /// </summary>
        public static string Screen(Action action)
        {
            var screen = new StringWriter();
            var console = Console.Out;
            Console.SetOut(screen);
            try
            {
                action();
                WaitForUi();
            }
            finally
            {
                Console.SetOut(console);
            }
            return screen.ToString();
        }
    }

    /// <summary>
    /// An activity of the app that keeps the intents it started.
    /// </summary>
    class TestActivity : FragmentActivity
    {
        public readonly System.Collections.Generic.List<Intent> Started = new System.Collections.Generic.List<Intent>();

        public TestActivity()
        {
            // The app runs before any of its activities, as on a device.
            var app = Device.App;
        }

        public override void StartActivity(Intent intent)
        {
            base.StartActivity(intent);
            Started.Add(intent);
        }
    }
}
