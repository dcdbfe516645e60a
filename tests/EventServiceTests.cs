/*
 * Tests event delivery, background task queues, GCM registration and the listener service bases,
 * using small subclasses whose static signals let tests wait for work done on other threads.
 * SendEvent routes an intent to the local receiver, the app's global receiver or both, according
 * to the strategy. Under GlobalIfNoLocalHandlerExit, a local receiver that marks the intent
 * complete keeps it from reaching the global receiver. Sequencial tasks run one at a time under
 * one partial wake lock and concurrent tasks overlap, while registration stores and subscribes a
 * token only once a sender id is set. The signals are static, so each one is used by one test.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Gms.Gcm;
using Android.Gms.Iid;
using Android.OS;
using Android.Support.V4.Content;
using Xunit;

namespace DortaZa.Tests
{
    class Global : GlobalEventReceiver
    {
        /// <summary>
        /// Set when the app hands an event to the global receiver, and waited on with a timeout.
        /// </summary>
        public readonly ManualResetEventSlim Got = new ManualResetEventSlim();

        public override void OnGlobalEventReceived(Context context, Intent intent) { Got.Set(); }
    }

    class Local : BroadcastReceiver
    {
        public int Count;
        public bool Complete;

        public override void OnReceive(Context context, Intent intent)
        {
            Count++;
            // Writing this extra marks the event as complete, which under
            // GlobalIfNoLocalHandlerExit stops the global step.
            if (Complete) intent.PutExtra("pxtutils.eventstatus", "complete");
        }
    }

    public class SeqTask : SequencialService
    {
        /// <summary>
        /// Shared by every task instance and written under a lock. The countdown starts at 3 to
        /// match the three queued intents.
        /// </summary>
        public static readonly List<string> Log = new List<string>();
        public static readonly CountdownEvent Done = new CountdownEvent(3);

        public SeqTask() : base("SeqTask") { }

        protected override void ExecuteBackgroundTask(Intent intent)
        {
            lock (Log) Log.Add("start " + intent.GetStringExtra("n"));
            Thread.Sleep(30);
            // The end entry also records whether the sequencial wake lock is still held while the
            // task runs.
            lock (Log) Log.Add("end " + intent.GetStringExtra("n") + (Device.LastWakeLock("SQLite_Sequencial_Tasks").IsHeld ? " held" : ""));
            Done.Signal();
        }
    }

    /// <summary>
    /// A task whose service cannot be made: it has no parameterless constructor.
    /// </summary>
    public class UnstartableTask : SequencialService
    {
        public UnstartableTask(string identifier) : base(identifier) { }
    }

    public class ConTask : ConcurrentService
    {
        /// <summary>
        /// The two-party barrier succeeds only if both tasks are inside at the same time, and each
        /// success adds to SideBySide, so a total of 2 shows they overlapped. The 5 s timeout keeps
        /// a serial run from hanging.
        /// </summary>
        public static readonly Barrier Both = new Barrier(2);
        public static readonly CountdownEvent Done = new CountdownEvent(2);
        public static int SideBySide;

        protected override void ExecuteBackgroundTask(Intent intent)
        {
            if (Both.SignalAndWait(5000)) Interlocked.Increment(ref SideBySide);
            Done.Signal();
        }
    }

    class State : ApplicationState
    {
        public readonly List<string> Calls = new List<string>();

        /// <summary>
        /// Records which registration hook ran, so the test can tell a first registration from the
        /// check of an unchanged token.
        /// </summary>
        public override void InitRegisterGcmTokenToServer() { Calls.Add("init"); }

        public override void CheckAndRegisterGcmTokenToServerIfRequired() { Calls.Add("check"); }
    }

    public class RegService : EvtavikGcmRegistrationService
    {
        public static readonly AutoResetEvent Handled = new AutoResetEvent(false);

        protected override void OnHandleIntent(Intent intent)
        {
            // The signal is set only after the base handling ends, so the test reads state once
            // registration is done. AutoResetEvent lets the same signal serve all three starts.
            base.OnHandleIntent(intent);
            Handled.Set();
        }
    }

    public class Listener : EvtavikGcmListenerService
    {
        public static readonly ManualResetEventSlim Started = new ManualResetEventSlim();

        public override Intent GetNotificationIntent() { return new Intent(Intent.ActionView); }

        public override Android.App.StartCommandResult OnStartCommand(Intent intent, Android.App.StartCommandFlags flags, int startId)
        {
            // Calls the message hooks directly before the base start, so they run without any real
            // message arriving.
            OnDeletedMessages();
            OnMessageSent("m1");
            OnSendError("m2", "error");
            Started.Set();
            return base.OnStartCommand(intent, flags, startId);
        }
    }

    public class TokenListener : EvtavikInstanceIDListenerService
    {
        public static readonly ManualResetEventSlim Created = new ManualResetEventSlim();

        public override void OnCreate() { Created.Set(); }
    }

    public class EventServiceTests
    {
        readonly Application app = Device.App;

        /// <summary>
        /// Each row gives the strategy, whether the local receiver marks the event complete, and
        /// whether the local and global receivers should get it.
        /// </summary>
        [Theory]
        [InlineData(EventFlowStrategy.LocalOnly, false, true, false)]
        [InlineData(EventFlowStrategy.GlobalOnly, false, false, true)]
        [InlineData(EventFlowStrategy.Both, true, true, true)]
        [InlineData(EventFlowStrategy.GlobalIfNoLocalHandlerExit, false, true, true)]
        [InlineData(EventFlowStrategy.GlobalIfNoLocalHandlerExit, true, true, false)]
        public void SendEventReachesTheReceiversThatTheStrategyNames(EventFlowStrategy strategy, bool localCompletes, bool local, bool global)
        {
            // The action name changes per row so that receivers left from other rows cannot match
            // it.
            var action = "event." + strategy + localCompletes;
            var localReceiver = new Local { Complete = localCompletes };
            var globalReceiver = new Global();
            LocalBroadcastManager.GetInstance(app).RegisterReceiver(localReceiver, new IntentFilter(action));
            app.GlobalEventReceiver = globalReceiver;

            app.SendEvent(new Intent(action), strategy);

            // The global receiver is given 5 s when it is expected and 0.5 s when it is not. The
            // local count is checked right after.
            Assert.Equal(global, globalReceiver.Got.Wait(global ? 5000 : 500));
            Assert.Equal(local ? 1 : 0, localReceiver.Count);
            LocalBroadcastManager.GetInstance(app).UnregisterReceiver(localReceiver);
        }

        [Fact]
        public void EventReceiverHandsTheIntentToTheCallbackOnTheMainThreadWithItsReceiveTime()
        {
            var activity = new TestActivity();
            int mainThread = 0, callbackThread = -1;
            // Records the main thread's id, to compare with the thread the callback runs on.
            activity.RunOnUiThread(() => mainThread = Thread.CurrentThread.ManagedThreadId);
            var received = new ManualResetEventSlim();
            Intent got = null;
            var receiver = new EventReceiver(intent => { got = intent; callbackThread = Thread.CurrentThread.ManagedThreadId; received.Set(); }, activity);
            LocalBroadcastManager.GetInstance(app).RegisterReceiver(receiver, new IntentFilter("event.timed"));
            var before = DateTime.Now.Ticks;

            app.SendEvent(new Intent("event.timed").PutExtra("text", "hi"), EventFlowStrategy.LocalOnly);

            Assert.True(received.Wait(5000));
            Assert.Equal(mainThread, callbackThread);
            Assert.Equal("hi", got.GetStringExtra("text"));
            // The receiver adds appReceiveTimestamp as DateTime ticks, which must lie between
            // before and the current time.
            Assert.InRange(long.Parse(got.GetStringExtra("appReceiveTimestamp")), before, DateTime.Now.Ticks);
            LocalBroadcastManager.GetInstance(app).UnregisterReceiver(receiver);
        }

        [Fact]
        public void SequencialTasksRunOneAfterAnotherUnderOneWakeLock()
        {
            var locks = PowerManager.WakeLocks.Count;
            // A task type that cannot be constructed is dropped without taking a wake lock.
            app.QueueServiceTask(new Intent(), typeof(UnstartableTask));
            Assert.Equal(locks, PowerManager.WakeLocks.Count);
            for (var i = 1; i <= 3; i++)
            {
                app.QueueServiceTask(new Intent().PutExtra("n", "" + i), typeof(SeqTask));
            }

            Assert.True(SeqTask.Done.Wait(5000));
            // Start and end strictly alternate, so the tasks run one at a time, and "held" on each
            // end shows the lock lasts across all three. Only one new lock appears, and it is
            // released afterwards.
            Assert.Equal(new[] { "start 1", "end 1 held", "start 2", "end 2 held", "start 3", "end 3 held" }, SeqTask.Log);
            Assert.Equal(locks + 1, PowerManager.WakeLocks.Count);
            Assert.Equal(WakeLockFlags.Partial, Device.LastWakeLock("SQLite_Sequencial_Tasks").Flags);
            Assert.True(SpinWait.SpinUntil(() => !Device.LastWakeLock("SQLite_Sequencial_Tasks").IsHeld, 5000));
        }

        [Fact]
        public void ConcurrentTasksRunSideBySideAndAnOtherTypeIsIgnored()
        {
            var locks = PowerManager.WakeLocks.Count;
            // A type that derives from neither service base is ignored, and no wake lock is taken.
            app.QueueServiceTask(new Intent(), typeof(string));
            Assert.Equal(locks, PowerManager.WakeLocks.Count);

            app.QueueServiceTask(new Intent(), typeof(ConTask));
            app.QueueServiceTask(new Intent(), typeof(ConTask));

            Assert.True(ConTask.Done.Wait(10000));
            Assert.Equal(2, ConTask.SideBySide);
            Assert.Equal(locks + 1, PowerManager.WakeLocks.Count);
            Assert.True(SpinWait.SpinUntil(() => !Device.LastWakeLock("SQLite_Concurrent_Tasks").IsHeld, 5000));
        }

        [Fact]
        public void RegistrationSubscribesAndStoresANewTokenAndOnlyChecksAnUnchangedOne()
        {
            // The GUID makes the preference name unique. The empty first sender id makes the first
            // start do nothing: no hook is called and no token is stored.
            var state = new State { GcmId1 = "", GcmId2 = "news", PNGeneral = "push" + Guid.NewGuid(), PKGcmToken = "token" };
            app.MainAppState = state;
            var start = new Intent().SetClass(app, typeof(RegService));

            app.StartService(start);
            Assert.True(RegService.Handled.WaitOne(5000));
            Assert.Empty(state.Calls);
            Assert.Equal("", PlatformUtils.GetStringPreference(state.PNGeneral, "token", ""));

            // Once a sender id is set, the start stores the token, subscribes it to the topic
            // named by the second id, and calls init.
            state.GcmId1 = "sender";
            app.StartService(start);
            Assert.True(RegService.Handled.WaitOne(5000));
            var token = InstanceID.GetInstance(app).GetToken("sender", GoogleCloudMessaging.InstanceIdScopeGcm);
            Assert.Equal(token, PlatformUtils.GetStringPreference(state.PNGeneral, "token", ""));
            Assert.Contains(new KeyValuePair<string, string>(token, "/topics/news"), GcmPubSub.GetInstance(app).Subscriptions);
            Assert.Equal(new[] { "init" }, state.Calls);

            // A third start with the same token only calls check.
            app.StartService(start);
            Assert.True(RegService.Handled.WaitOne(5000));
            Assert.Equal(new[] { "init", "check" }, state.Calls);
        }

        [Fact]
        public void ListenerServicesOfTheAppRunOnThePlayServicesBases()
        {
            // Each service is started by its class, and each subclass signals from its own hook.
            app.StartService(new Intent().SetClass(app, typeof(Listener)));
            app.StartService(new Intent().SetClass(app, typeof(TokenListener)));

            Assert.True(Listener.Started.Wait(5000));
            Assert.True(TokenListener.Created.Wait(5000));
        }
    }
}
