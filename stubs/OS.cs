// Stand-in for Mono.Android's Android.OS, written from the library's calls: the main thread, wake
// locks, external storage and the device's API level. Not the real Android.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Android.Content;

namespace Android.OS
{
    /// <summary>
    /// The app's main (UI) thread: runs what is posted to it, one after another, in order.
    /// </summary>
    internal static class MainThread
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static readonly Thread thread = Start();

        static Thread Start()
        {
            var t = new Thread(() =>
            {
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("[main] " + e);
                    }
                }
            }) { IsBackground = true, Name = "main" };
            t.Start();
            return t;
        }

        public static bool IsCurrent
        {
            get { return Thread.CurrentThread == thread; }
        }

        public static void Post(Action action)
        {
            queue.Add(action);
        }
    }

    public class Bundle : Java.Lang.Object
    {
    }

    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public interface IParcelable
    {
    }

    public enum WakeLockFlags
    {
        Partial = 1,
        ScreenDim = 6
    }

    public class PowerManager : Java.Lang.Object
    {
        static readonly List<WakeLock> wakeLocks = new List<WakeLock>();

        public static PowerManager FromContext(Context context)
        {
            return (PowerManager)context.GetSystemService(Context.PowerService);
        }

        /// <summary>
        /// Stand-in: every wake lock made in the process, as the device's power report lists them.
        /// </summary>
        public static IList<WakeLock> WakeLocks
        {
            get { lock (wakeLocks) return wakeLocks.ToArray(); }
        }

        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag)
        {
            var wakeLock = new WakeLock(levelAndFlags, tag);
            lock (wakeLocks) wakeLocks.Add(wakeLock);
            return wakeLock;
        }

        /// <summary>
        /// Counts its acquires; releasing a lock that is not held throws, as on Android.
        /// </summary>
        public class WakeLock : Java.Lang.Object
        {
            int count;

            internal WakeLock(WakeLockFlags levelAndFlags, string tag)
            {
                Flags = levelAndFlags;
                Tag = tag;
            }

            public WakeLockFlags Flags { get; }

            public string Tag { get; }

            public bool IsHeld
            {
                get { lock (this) return count > 0; }
            }

            public void Acquire()
            {
                lock (this) count++;
            }

            public void Release()
            {
                lock (this)
                {
                    if (count == 0)
                    {
                        throw new InvalidOperationException("WakeLock under-locked " + Tag);
                    }
                    count--;
                }
            }
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";

        /// <summary>
        /// The folder named by EXTERNAL_STORAGE, else one under the temp folder.
        /// </summary>
        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                var path = System.Environment.GetEnvironmentVariable("EXTERNAL_STORAGE");
                return new Java.IO.File(string.IsNullOrEmpty(path) ? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sdcard") : path);
            }
        }

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(System.IO.Path.Combine(ExternalStorageDirectory.AbsolutePath, type));
        }
    }

    public enum BuildVersionCodes
    {
        Kitkat = 19,
        M = 23
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// The stand-in device's API level.
            /// </summary>
            public static BuildVersionCodes SdkInt
            {
                get { return BuildVersionCodes.M; }
            }
        }
    }
}
