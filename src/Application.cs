/*
 * Custom Android application object that routes app events and keeps the device awake while
 * background service tasks run. SendEvent hands an intent, off the caller's thread, to local
 * broadcast receivers, to a global receiver object, or to both. QueueServiceTask starts a service
 * and holds one partial wake lock per family, sequential or concurrent, with a count of queued
 * tasks. ServiceTaskCompleted lowers that count and releases the lock at zero. Both lock on the
 * application context, so count and lock changes happen one caller at a time.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.OS;
using Android.Util;
using Android.Support.V4.Content;
using Java.Lang;
using DortaZa.Utils;

namespace DortaZa
{
    public class Application : Android.App.Application
    {
        /// <summary>
        /// Typed as object; SendEvent uses it only when it is a GlobalEventReceiver, and otherwise
        /// skips it without error.
        /// </summary>
        private object globalEventReceiver;
        public object GlobalEventReceiver
        {
            get { return globalEventReceiver; }
            set { globalEventReceiver = value; }
        }

        private object gcmHandler;
        public object GcmHandler
        {
            get { return gcmHandler; }
            set { gcmHandler = value; }
        }

        /// <summary>
        /// Null while no task of that family is tracked; reset to null at count zero, so the next
        /// queued task gets fresh state and a new wake lock.
        /// </summary>
        private object sequencesServiceState;
        private object concurrentServiceState;
        
        private ApplicationState mainAppState;
        public ApplicationState MainAppState
        {
            get { return mainAppState; }
            set { mainAppState = value; }
        }

        public Application() : base() { }

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public void SendEvent(Intent eventIntent, EventFlowStrategy strategy)
        {
            // Routing runs on a thread-pool task, so the caller does not wait and receivers run
            // off the calling thread.
            Task.Run(() =>
            {
                if (strategy == EventFlowStrategy.GlobalOnly)
                {
                    if (GlobalEventReceiver != null)
                    {
                        GlobalEventReceiver gr = GlobalEventReceiver as GlobalEventReceiver;
                        if (gr != null) gr.OnGlobalEventReceived(global::Android.App.Application.Context, eventIntent);
                    }
                }
                else
                {
                    // SendBroadcastSync returns only after local receivers have run, so the status
                    // check below happens after them.
                    LocalBroadcastManager.GetInstance(global::Android.App.Application.Context).SendBroadcastSync(eventIntent);
                    // Both always forwards to the global receiver; GlobalIfNoLocalHandlerExit
                    // forwards unless the pxtutils.eventstatus extra equals complete; any other
                    // strategy stays local.
                    if (strategy == EventFlowStrategy.Both || (strategy == EventFlowStrategy.GlobalIfNoLocalHandlerExit &&
                        eventIntent.GetStringExtra("pxtutils.eventstatus") != "complete"))
                    {
                        if (GlobalEventReceiver != null)
                        {
                            GlobalEventReceiver gr = GlobalEventReceiver as GlobalEventReceiver;
                            if (gr != null) gr.OnGlobalEventReceived(global::Android.App.Application.Context, eventIntent);
                        }
                    }
                }
            });
        }

        public void QueueServiceTask(Intent intent, System.Type classType)
        {
            lock (global::Android.App.Application.Context)
            {
                try
                {
                    // IsSubclassOf is false for the base class itself, so SequencialService,
                    // ConcurrentService or an unrelated type starts nothing and counts nothing.
                    if (classType.IsSubclassOf(typeof(SequencialService)))
                    {
                        if (sequencesServiceState == null) sequencesServiceState = new SequencialServicesState();

                        SequencialServicesState s = sequencesServiceState as SequencialServicesState;
                        // Started first, so a start that throws takes no lock and no count; the task
                        // cannot complete before both, as completion waits for this lock.
                        intent.SetClass(global::Android.App.Application.Context, classType);
                        global::Android.App.Application.Context.StartService(intent);

                        // Only the first task of a family acquires the wake lock; later tasks just
                        // raise RefCount.
                        if (s.WakeLock == null)
                        {
                            PowerManager powerMan = PowerManager.FromContext(global::Android.App.Application.Context);
                            s.WakeLock = powerMan.NewWakeLock(WakeLockFlags.Partial, "SQLite_Sequencial_Tasks");
                            s.WakeLock.Acquire();
                        }

                        s.RefCount++;
                    }
                    else if (classType.IsSubclassOf(typeof(ConcurrentService)))
                    {
                        if (concurrentServiceState == null) concurrentServiceState = new ConcurrentServicesState();

                        ConcurrentServicesState s = concurrentServiceState as ConcurrentServicesState;
                        intent.SetClass(global::Android.App.Application.Context, classType);
                        global::Android.App.Application.Context.StartService(intent);

                        if (s.WakeLock == null)
                        {
                            PowerManager powerMan = PowerManager.FromContext(global::Android.App.Application.Context);
                            s.WakeLock = powerMan.NewWakeLock(WakeLockFlags.Partial, "SQLite_Concurrent_Tasks");
                            s.WakeLock.Acquire();
                        }

                        s.RefCount++;
                    }
                }
                catch (System.Exception) { }
            }
        }

        public bool ServiceTaskCompleted(int identifier)
        {
            // 1001 selects the sequential family and 1002 the concurrent one; any other identifier
            // touches no state and returns true.
            if (identifier != 1001 &&
                    identifier != 1002)
                return true;

            bool freeWakeLock = false;

            lock (global::Android.App.Application.Context)
            {
                try
                {
                    if (identifier == 1001)
                    {
                        if (sequencesServiceState != null)
                        {
                            SequencialServicesState s = sequencesServiceState as SequencialServicesState;
                            // Example: two queued sequential tasks give RefCount 2; the first
                            // completion leaves 1 and returns false, and the second reaches 0,
                            // releases the lock and returns true.
                            s.RefCount--;
                            if (s.RefCount <= 0)
                            {
                                s.WakeLock.Release();
                                sequencesServiceState = null;
                                freeWakeLock = true;
                            }
                        }
                    }
                    else
                    {
                        if (concurrentServiceState != null)
                        {
                            ConcurrentServicesState s = concurrentServiceState as ConcurrentServicesState;
                            s.RefCount--;
                            if (s.RefCount <= 0)
                            {
                                s.WakeLock.Release();
                                concurrentServiceState = null;
                                freeWakeLock = true;
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                    // Any exception inside the lock makes the method return true.
                    freeWakeLock = true;
                }
            }

            // False when tasks of that family are still counted or no state was tracked.
            return freeWakeLock;
        }
    }
}
