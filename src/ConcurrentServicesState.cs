/*
 * Holds a reference count and a wake lock, with a fixed tag string; this class itself changes
 * neither.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;

namespace DortaZa
{
    public class ConcurrentServicesState
    {
        public const string WAKELOCK_KEY = "EVTAVIK_CON_SERVICE";

        public int RefCount { get; set; }
        public PowerManager.WakeLock WakeLock { get; set; }
    }
}
