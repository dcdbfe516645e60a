/*
 * Tests preferences, network type, app version, store and file-opening intents, orientation
 * locking, view helpers, email intents and the list fragment. Each test uses its own TestActivity,
 * reads the intents it started from its Started list, and reads printed output through
 * Device.Screen. The adapter classes differ only in which members they declare: ItemAdapter has
 * Data, Init and Refresh, DataOnlyAdapter lacks Refresh, and PlainAdapter has nothing. This lets
 * the fragment test show how reloading handles each one. Device settings that a test changes, such
 * as the active network or the display rotation, are restored in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Net;
using Android.Views;
using Android.Widget;
using Xunit;

namespace DortaZa.Tests
{
    /// <summary>
    /// Init supplies the rows that end up in Data, and Refresh counts how often the fragment asks
    /// for a redraw.
    /// </summary>
    public class ItemAdapter : IListAdapter
    {
        public string[] Data { get; set; }
        public int Refreshes;

        public string[] Init() { return new[] { "a", "b" }; }

        public void Refresh() { Refreshes++; }
    }

    /// <summary>
    /// Declares no members, so the fragment has nothing to load or refresh.
    /// </summary>
    class PlainAdapter : IListAdapter
    {
    }

    class DataOnlyAdapter : IListAdapter
    {
        public string[] Data { get; set; }

        public string[] Init() { return new[] { "a" }; }
    }

    class ItemsFragment : ListViewFragment
    {
        public readonly ManualResetEventSlim Refreshed = new ManualResetEventSlim();
        public bool Created;

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Calls OnCreateView with null arguments during OnCreate and records whether it
            // returns null.
            Created = OnCreateView(null, null, null) == null;
        }

        /// <summary>
        /// Tells the test that the fragment has finished a reload.
        /// </summary>
        public override void OnListViewRefreshed() { Refreshed.Set(); }
    }

    public class PlatformTests
    {
        readonly TestActivity activity = new TestActivity();
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        [Fact]
        public void PreferencesKeepWhatIsSetAndGiveTheDefaultWhenAbsent()
        {
            // A fresh name means absent keys really are absent. Another name with the same key
            // returns the given default, 7.
            var name = "prefs" + Guid.NewGuid();
            Assert.True(PlatformUtils.SetStringPreference(name, "s", "text"));
            Assert.True(PlatformUtils.SetBoolPreference(name, "b", true));
            Assert.True(PlatformUtils.SetIntPreference(name, "i", 42));
            Assert.True(PlatformUtils.SetFloatPreference(name, "f", 1.5f));

            Assert.Equal("text", PlatformUtils.GetStringPreference(name, "s", "none"));
            Assert.True(PlatformUtils.GetBoolPreference(name, "b", false));
            Assert.Equal(42, PlatformUtils.GetIntPreference(name, "i", 0));
            Assert.Equal(1.5f, PlatformUtils.GetFloatPreference(name, "f", 0));
            Assert.Equal("none", PlatformUtils.GetStringPreference(name, "missing", "none"));
            Assert.Equal(7, PlatformUtils.GetIntPreference("other" + name, "i", 7));
        }

        [Fact]
        public void InternetConnectionTypeFollowsTheDevicesNetwork()
        {
            var connectivity = (ConnectivityManager)activity.GetSystemService(Context.ConnectivityService);
            try
            {
                // No network, or a network that is not connected, reports None. Wimax counts as
                // Wifi, and Mobile is reported as its own type.
                connectivity.ActiveNetworkInfo = null;
                Assert.Equal(PlatformUtils.InternetConnectionType.None, PlatformUtils.GetInternetConnectionType());
                connectivity.ActiveNetworkInfo = new NetworkInfo(ConnectivityType.Wifi, false);
                Assert.Equal(PlatformUtils.InternetConnectionType.None, PlatformUtils.GetInternetConnectionType());
                connectivity.ActiveNetworkInfo = new NetworkInfo(ConnectivityType.Wifi, true);
                Assert.Equal(PlatformUtils.InternetConnectionType.Wifi, PlatformUtils.GetInternetConnectionType());
                connectivity.ActiveNetworkInfo = new NetworkInfo(ConnectivityType.Wimax, true);
                Assert.Equal(PlatformUtils.InternetConnectionType.Wifi, PlatformUtils.GetInternetConnectionType());
                connectivity.ActiveNetworkInfo = new NetworkInfo(ConnectivityType.Mobile, true);
                Assert.Equal(PlatformUtils.InternetConnectionType.Mobile, PlatformUtils.GetInternetConnectionType());
            }
            finally
            {
                // Cleared so that later tests start with no active network.
                connectivity.ActiveNetworkInfo = null;
            }
        }

        [Fact]
        public void VersionIsTheAppsOwn()
        {
            // Both values come from the package info that Device sets up when it creates the app.
            Assert.Equal("2.1", PlatformUtils.GetApplicationVersionName());
            Assert.Equal(21, PlatformUtils.GetApplicationVersionNumber());
        }

        [Fact]
        public void StorePagesFallBackToTheWebOrAToast()
        {
            // The market URI cannot be opened here, so the web URL is started instead. When the
            // fallback cannot be used either, a toast appears and nothing starts, which leaves two
            // intents in total.
            PlatformUtils.TakeUserToAppPageInPlayStore(activity, "market://details?id=x", "https://example.com/app");
            Assert.Equal("https://example.com/app", activity.Started.Single().Data.ToString());

            var screen = Device.Screen(() => PlatformUtils.TakeUserToAppPageInPlayStore(activity, "market://details?id=x", "store://app"));
            Assert.Contains("[toast] The Google Play store could not be opened.", screen);

            // The web store URL is built from the app's package name.
            PlatformUtils.OpenAppInPlayStore(activity);
            Assert.Equal("https://play.google.com/store/apps/details?id=com.example.dortaza", activity.Started.Last().Data.ToString());
            Assert.Equal(2, activity.Started.Count);
        }

        [Fact]
        public void OpenFileInOtherAppStartsAChooserForAKnownTypeElseAToast()
        {
            Directory.CreateDirectory(dir);
            var pdf = Path.Combine(dir, "report.PDF");
            var unknown = Path.Combine(dir, "data.zzz");
            File.WriteAllText(pdf, "");
            File.WriteAllText(unknown, "");

            // The extension is matched without regard to case, so "PDF" gives application/pdf.
            // Passing "pdf" explicitly also gives a chooser for the .tmp path, while a file with
            // no extension and none given starts nothing.
            PlatformUtils.OpenFileInOtherApp(activity, pdf);
            PlatformUtils.OpenFileInOtherApp(activity, pdf + ".tmp", null, "pdf");
            PlatformUtils.OpenFileInOtherApp(activity, Path.Combine(dir, "noextension"), null, null);
            Assert.Equal(2, activity.Started.Count);
            foreach (var chooser in activity.Started)
            {
                // Each chooser wraps a view intent that shares the file through the app's provider
                // authority and grants read permission.
                var view = (Intent)chooser.GetParcelableExtra(Intent.ExtraIntent);
                Assert.Equal(Intent.ActionChooser, chooser.Action);
                Assert.Equal(Intent.ActionView, view.Action);
                Assert.Equal("application/pdf", view.Type);
                Assert.Equal("content", view.Data.Scheme);
                Assert.Equal("com.example.dortaza.provider", view.Data.Authority);
                Assert.StartsWith(pdf, view.Data.Path);
                Assert.Equal(ActivityFlags.GrantReadUriPermission, view.Flags);
            }

            var screen = Device.Screen(() =>
            {
                // A missing file shows the not-found toast. An unknown extension shows the
                // unsupported toast, with or without the extra arguments.
                PlatformUtils.OpenFileInOtherApp(activity, Path.Combine(dir, "missing.pdf"));
                PlatformUtils.OpenFileInOtherApp(activity, unknown);
                PlatformUtils.OpenFileInOtherApp(activity, unknown, null, null);
            });
            Assert.Contains("[toast] The file could not be found on the disk.", screen);
            Assert.Equal(2, screen.Split('\n').Count(l => l.StartsWith("[toast] The file is not supported.")));
        }

        [Theory]
        [InlineData(Orientation.Portrait, SurfaceOrientation.Rotation0, ScreenOrientation.Portrait)]
        [InlineData(Orientation.Portrait, SurfaceOrientation.Rotation90, ScreenOrientation.ReversePortrait)]
        [InlineData(Orientation.Portrait, SurfaceOrientation.Rotation180, ScreenOrientation.ReversePortrait)]
        [InlineData(Orientation.Portrait, SurfaceOrientation.Rotation270, ScreenOrientation.Portrait)]
        [InlineData(Orientation.Landscape, SurfaceOrientation.Rotation0, ScreenOrientation.Landscape)]
        [InlineData(Orientation.Landscape, SurfaceOrientation.Rotation90, ScreenOrientation.Landscape)]
        [InlineData(Orientation.Landscape, SurfaceOrientation.Rotation180, ScreenOrientation.ReverseLandscape)]
        [InlineData(Orientation.Landscape, SurfaceOrientation.Rotation270, ScreenOrientation.ReverseLandscape)]
        [InlineData(Orientation.Square, SurfaceOrientation.Rotation0, ScreenOrientation.Portrait)]
        [InlineData(Orientation.Square, SurfaceOrientation.Rotation90, ScreenOrientation.Landscape)]
        [InlineData(Orientation.Square, SurfaceOrientation.Rotation180, ScreenOrientation.ReversePortrait)]
        [InlineData(Orientation.Square, SurfaceOrientation.Rotation270, ScreenOrientation.ReverseLandscape)]
        [InlineData(Orientation.Undefined, SurfaceOrientation.Rotation0, ScreenOrientation.Unspecified)]
        public void LockScreenOrientationHoldsTheCurrentOneUntilReleased(Orientation orientation, SurfaceOrientation rotation, ScreenOrientation locked)
        {
            // The locked value depends on the configured orientation together with the display
            // rotation. For example, portrait at 90 locks ReversePortrait, landscape at 90 locks
            // Landscape, and Undefined locks Unspecified.
            activity.Resources.Configuration.Orientation = orientation;
            activity.WindowManager.DefaultDisplay.Rotation = rotation;
            try
            {
                activity.LockScreenOrientation();
                Assert.Equal(locked, activity.RequestedOrientation);
                activity.ReleaseScreenOrientationLock();
                Assert.Equal(ScreenOrientation.Unspecified, activity.RequestedOrientation);
            }
            finally
            {
                // Restored so that other tests see portrait at rotation 0.
                activity.Resources.Configuration.Orientation = Orientation.Portrait;
                activity.WindowManager.DefaultDisplay.Rotation = SurfaceOrientation.Rotation0;
            }
        }

        [Fact]
        public void ShakeViewAnimatesAndHideKeypadHidesTheKeyboard()
        {
            var view = new View(activity);
            var screen = Device.Screen(() =>
            {
                // The arguments become a translation on x from 0 to 12 with 3 cycles over 500 ms,
                // as the printed animation line shows.
                PlatformUtils.ShakeView(view, 12f, 3f, 500);
                PlatformUtils.HideKeypad(activity, view);
            });
            Assert.Contains("[view] View animation started: translate x 0 to 12, y 0 to 0, 3 cycles, 500 ms", screen);
            Assert.Contains("[keyboard] hidden", screen);
        }

        [Fact]
        public void InitiateEmailSendStartsAChooserForASendWithTheGivenParts()
        {
            // Empty and null attachment paths are dropped, and the rest become file URIs with the
            // space encoded. The second call, with no body, attachments or recipients, yields a
            // plain-text SEND.
            EmailUtils.InitiateEmailSend(activity, "Subject", "Body", new[] { "/tmp/a.txt", "", null, "/tmp/b c.pdf" }, "to@example.com");
            EmailUtils.InitiateEmailSend(activity, "", null, null);

            var full = (Intent)activity.Started[0].GetParcelableExtra(Intent.ExtraIntent);
            Assert.Equal(Intent.ActionSendMultiple, full.Action);
            Assert.Equal("Subject", full.GetStringExtra(Intent.ExtraSubject));
            Assert.Equal("Body", full.GetStringExtra(Intent.ExtraText));
            Assert.Equal(new[] { "to@example.com" }, full.GetStringArrayExtra(Intent.ExtraEmail));
            Assert.Equal(new[] { "file:///tmp/a.txt", "file:///tmp/b%20c.pdf" }, full.GetParcelableArrayListExtra(Intent.ExtraStream).Select(u => u.ToString()));

            var bare = (Intent)activity.Started[1].GetParcelableExtra(Intent.ExtraIntent);
            Assert.Equal("Intent { act=android.intent.action.SEND typ=plain/text }", bare.ToString());
        }

        [Fact]
        public void ListViewFragmentReloadsItsAdapterOnResume()
        {
            var adapter = new ItemAdapter();
            var fragment = new ItemsFragment();
            fragment.InitializeListView(new ListView(activity), adapter);

            // Committing the fragment runs its lifecycle: Data is filled from Init, Refresh is
            // called once, and Refreshed is signaled.
            activity.SupportFragmentManager.BeginTransaction().Add(1, fragment).Commit();

            Assert.True(fragment.Refreshed.Wait(5000));
            Assert.True(fragment.Created);
            Assert.Equal(new[] { "a", "b" }, adapter.Data);
            Assert.Equal(1, adapter.Refreshes);

            var plain = new ItemsFragment();
            plain.InitializeListView(new ListView(activity), new PlainAdapter());
            activity.SupportFragmentManager.BeginTransaction().Add(1, plain).Commit();
            // With a member-less adapter, OnListViewRefreshed is not signaled within half a
            // second.
            Assert.False(plain.Refreshed.Wait(500));

            // An adapter without Refresh is skipped on the main thread too, with no crash there.
            var errors = new StringWriter();
            // Error output is captured so that a failure logged on the main thread shows up as a
            // "[main]" line.
            var console = Console.Error;
            Console.SetError(errors);
            try
            {
                var dataOnly = new DataOnlyAdapter();
                var noRefresh = new ItemsFragment();
                noRefresh.InitializeListView(new ListView(activity), dataOnly);
                activity.SupportFragmentManager.BeginTransaction().Add(1, noRefresh).Commit();
                // Once Data is filled, reloading has run. WaitForUi then lets the queued
                // main-thread work finish before the errors are checked.
                Assert.True(SpinWait.SpinUntil(() => dataOnly.Data != null, 5000));
                Device.WaitForUi();
            }
            finally
            {
                Console.SetError(console);
            }
            Assert.DoesNotContain("[main]", errors.ToString());
        }
    }
}
