// Stand-in for Mono.Android's Android.Runtime, written from the library's calls. Not the real
// Android. Android.Telephony, Android.Locations, Android.Graphics and Android.Util are imported by
// the library but nothing in them is used: one empty type each lets the imports resolve.
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
    /// <summary>
    /// Keeps members from the linker on a device; nothing to keep here.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0
    }

    public class JavaList<T> : List<T>
    {
    }
}

namespace Android.Telephony
{
    public class TelephonyManager
    {
    }
}

namespace Android.Locations
{
    public class Location
    {
    }
}

namespace Android.Graphics
{
    public class Color
    {
    }
}

namespace Android.Util
{
    public class Log
    {
    }
}
