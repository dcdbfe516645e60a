/*
 * Drives the alert, simple-dialog and progress-indicator wrappers on one TestActivity. The tests
 * check both their callbacks and the lines they print, which Device.Screen captures after the main
 * thread has run. The constructor loads strings 101 and 102 into the app's resources so that
 * dialogs built from resource ids have text to show. A back press on the activity is how each test
 * cancels as a user would: cancelable dialogs close and report, while non-cancelable ones stay
 * open until code dismisses them. Progress indicators may also lock orientation and hold a dim
 * wake lock, which cancelling releases.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Xunit;

namespace DortaZa.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// Each test instance gets its own activity, and the indicators change its
        /// RequestedOrientation, which the tests read back.
        /// </summary>
        readonly TestActivity activity = new TestActivity();

        public DialogTests()
        {
            // Ids 101 and 102 must be present before any dialog resolves TitleResource or
            // MessageResource.
            Device.App.Resources.Strings[101] = "Title from id";
            Device.App.Resources.Strings[102] = "Message from id";
        }

        [Fact]
        public void AlertShowsItsIdsAndReportsABackPressWithItsActionId()
        {
            var dismissed = new List<int>();
            var prepared = new List<string>();
            AlertDialog dialog = null;
            // The dismiss callback receives 5, the action id given here. The 9 passed to Display
            // goes only to the prepare callback.
            var alert = new Alert(activity, dismissed.Add, 5) { TitleResource = 101, MessageResource = 102, IconResource = 7, IsCancelable = true };

            var screen = Device.Screen(() =>
            {
                // The prepare callback runs before the dialog is showing, which is why "9 not
                // shown" is recorded. It also keeps the dialog so the test can check that it
                // closed.
                alert.Display((d, id) => { dialog = d; prepared.Add(id + (d.IsShowing ? " shown" : " not shown")); }, 9);
                activity.OnBackPressed();
            });

            Assert.Contains("[dialog] shown: title=\"Title from id\", message=\"Message from id\", icon=7\n", screen);
            Assert.Contains("[dialog] closed", screen);
            Assert.Equal(new[] { "9 not shown" }, prepared);
            Assert.Equal(new[] { 5 }, dismissed);
            Assert.False(dialog.IsShowing);
        }

        [Fact]
        public void AlertCancelsOnTouchOutsideByDefaultAndDismissesTwiceSafely()
        {
            var dismissed = new List<int>();
            Assert.Contains("[dialog] closed", Device.Screen(() =>
            {
                // With no options set, the alert closes on a back press and passes its id 2 to the
                // dismiss callback.
                new Alert(activity, dismissed.Add, 2).Display();
                activity.OnBackPressed();
            }));
            // With CancelOnTouchOutside off, the printed line says "not cancelable", the icon of
            // -1 is left out, and the back press leaves the dialog open.
            var alert = new Alert(activity, 0, dismissed.Add, 3) { Title = "T", Message = "M", IconResource = -1, CancelOnTouchOutside = false };

            var screen = Device.Screen(() =>
            {
                alert.Display();
                activity.OnBackPressed();
            });
            Assert.Contains("[dialog] shown: title=\"T\", message=\"M\", not cancelable\n", screen);
            Assert.DoesNotContain("closed", screen);

            screen = Device.Screen(() =>
            {
                // Two Dismiss calls print "closed" only once and do not call the callback, so
                // dismissed keeps just the 2 from the first alert.
                alert.Dismiss();
                alert.Dismiss();
            });
            Assert.Equal(1, screen.Split('\n').Count(l => l.StartsWith("[dialog] closed")));
            Assert.Equal(new[] { 2 }, dismissed);
        }

        [Fact]
        public void SimpleAlertDialogReportsABackPressOnlyWhenCancelable()
        {
            var calls = 0;
            // The callback takes no argument. Displayed as cancelable with a custom view, the
            // dialog closes on a back press and calls it once.
            var simple = new SimpleAlertDialog(activity, 0, "Title", "", () => calls++);
            simple.SetPromptIcon(4);
            var screen = Device.Screen(() =>
            {
                simple.Display(true, new View(activity));
                activity.OnBackPressed();
            });
            Assert.Contains("[dialog] shown: title=\"Title\", message=\"\", icon=4, view=View\n", screen);
            Assert.Contains("[dialog] closed", screen);
            Assert.Equal(1, calls);

            // Displayed with false, the dialog ignores the back press. Dismiss from code then
            // closes it without calling the callback, so calls stays at 1.
            simple = new SimpleAlertDialog(activity, 0, "Strict", "Wait", () => calls++);
            screen = Device.Screen(() =>
            {
                simple.Display(false);
                activity.OnBackPressed();
            });
            Assert.DoesNotContain("closed", screen);
            Assert.Contains("closed", Device.Screen(simple.Dismiss));
            Assert.Equal(1, calls);
        }

        [Fact]
        public void SimpleAlertDialogTakesTextOrIdsAndLeavesOutEmptyOnes()
        {
            var screen = Device.Screen(() =>
            {
                // Each pairing of text and ids is shown here: -1 and "" become empty fields, while
                // 101 and 102 resolve to their resource text.
                new SimpleAlertDialog(activity, 0, 101, -1).Display();
                new SimpleAlertDialog(activity, 0, "", 102).Display();
                new SimpleAlertDialog(activity, 0, -1, "Text").Display();
                new SimpleAlertDialog(activity, 0, 101, 102).Display();
            });
            Assert.Contains("title=\"Title from id\", message=\"\"\n", screen);
            Assert.Contains("title=\"\", message=\"Message from id\"\n", screen);
            Assert.Contains("title=\"\", message=\"Text\"\n", screen);
            Assert.Contains("title=\"Title from id\", message=\"Message from id\"\n", screen);
        }

        [Fact]
        public void ProgressIndicatorReportsAUsersCancelOnceAndReleasesLockAndOrientation()
        {
            var canceled = new List<int>();
            // The cancel callback receives id 8, and the wake lock is later found by its tag.
            var indicator = new ProgressIndicator(activity, 8, enableDimScreenWakeLock: true, cancelCallback: canceled.Add);

            var screen = Device.Screen(() =>
            {
                // ResetMessage changes the text of the dialog already open and prints a message
                // line, rather than showing a second dialog.
                indicator.Show("Working");
                indicator.ResetMessage("Still working");
            });
            var wakeLock = Device.LastWakeLock("TeamsJobInProgressIndicator");
            Assert.Contains("[dialog] shown: progress, title=\"\", message=\"Working\"\n", screen);
            Assert.Contains("[dialog] message: Still working", screen);
            Assert.Equal(ScreenOrientation.Portrait, activity.RequestedOrientation);
            Assert.True(wakeLock.IsHeld);
            Assert.Equal(WakeLockFlags.ScreenDim, wakeLock.Flags);

            // A user's back press passes 8 to the callback, releases the wake lock and returns
            // orientation to Unspecified.
            Device.Screen(activity.OnBackPressed);
            Assert.Equal(new[] { 8 }, canceled);
            Assert.False(wakeLock.IsHeld);
            Assert.Equal(ScreenOrientation.Unspecified, activity.RequestedOrientation);
        }

        [Fact]
        public void ProgressIndicatorCancelFromCodeReleasesWithoutTheCallback()
        {
            var canceled = new List<int>();
            // The third argument, false, makes this indicator ignore the back press. Show after
            // Cancel locks portrait and holds the wake lock again until the second Cancel. Neither
            // Cancel reaches the callback.
            var indicator = new ProgressIndicator(activity, 8, false, enableDimScreenWakeLock: true, cancelCallback: canceled.Add);
            var screen = Device.Screen(() =>
            {
                indicator.Show("Working");
                activity.OnBackPressed();
                indicator.Cancel();
                indicator.Show("Again");
            });
            Assert.Contains("not cancelable", screen);
            Assert.Contains("[dialog] closed", screen);
            Assert.True(Device.LastWakeLock("TeamsJobInProgressIndicator").IsHeld);
            Assert.Equal(ScreenOrientation.Portrait, activity.RequestedOrientation);
            Device.Screen(indicator.Cancel);
            Assert.Empty(canceled);
            Assert.False(Device.LastWakeLock("TeamsJobInProgressIndicator").IsHeld);
            Assert.Equal(ScreenOrientation.Unspecified, activity.RequestedOrientation);
        }

        [Fact]
        public void OptionalProgressIndicatorReportsOnlyABackPress()
        {
            var killed = 0;
            // This callback takes no id. A back press calls it and shows the slow-request toast,
            // while Cancel after a fresh Show does neither. Orientation stays Unspecified here.
            var indicator = new OptionalProgressIndicator(activity, () => killed++);
            var screen = Device.Screen(() =>
            {
                indicator.Show("Loading");
                indicator.SetMessage("Loading more");
                activity.OnBackPressed();
            });
            Assert.Equal(ScreenOrientation.Unspecified, activity.RequestedOrientation);
            Assert.Contains("[dialog] message: Loading more", screen);
            Assert.Contains("[toast] Your request is taking unusually long time.", screen);
            Assert.Equal(1, killed);

            screen = Device.Screen(() =>
            {
                indicator.Show("Loading");
                indicator.Cancel();
            });
            Assert.DoesNotContain("[toast]", screen);
            Assert.Equal(1, killed);
            Assert.Equal(ScreenOrientation.Unspecified, activity.RequestedOrientation);
        }

        [Fact]
        public void OptionalProgressIndicatorLocksOrientationByChoiceAndCancelBeforeShowReleasesIt()
        {
            // Landscape is set first to show that Cancel before any Show still resets orientation
            // to Unspecified.
            activity.RequestedOrientation = ScreenOrientation.Landscape;
            new OptionalProgressIndicator(activity).Cancel();
            Assert.Equal(ScreenOrientation.Unspecified, activity.RequestedOrientation);

            // Built with false, Show leaves orientation unlocked.
            var unlocked = new OptionalProgressIndicator(activity, false);
            Device.Screen(() => unlocked.Show("Loading"));
            Assert.Equal(ScreenOrientation.Unspecified, activity.RequestedOrientation);
            unlocked.Cancel();
        }

        [Fact]
        public void StrictProgressIndicatorCannotBeCanceledByTheUser()
        {
            // The strict indicator prints "not cancelable", stays open through the back press
            // while locking portrait, and Cancel closes it and unlocks orientation.
            var strict = new StrictProgressIndicator(activity);
            var screen = Device.Screen(() =>
            {
                strict.Show("Saving");
                activity.OnBackPressed();
            });
            Assert.Contains("[dialog] shown: progress, title=\"\", message=\"Saving\", not cancelable", screen);
            Assert.DoesNotContain("closed", screen);
            Assert.Equal(ScreenOrientation.Portrait, activity.RequestedOrientation);

            Assert.Contains("[dialog] closed", Device.Screen(strict.Cancel));
            Assert.Equal(ScreenOrientation.Unspecified, activity.RequestedOrientation);
        }
    }
}
