// Stand-in for Mono.Android's Android.Views, Android.Views.Animations and
// Android.Views.InputMethods, written from the library's calls. Not the real Android. An animation
// started on a view and the keyboard hidden are written as one line to standard output.
using System;
using Android.Content;
using Android.OS;
using Android.Views.Animations;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
        }

        public Animation Animation { get; set; }

        /// <summary>
        /// Always a token. On Android, a view that is not attached to a window gives null.
        /// </summary>
        public IBinder WindowToken { get; } = new Binder();

        public void StartAnimation(Animation animation)
        {
            Animation = animation;
            Console.WriteLine("[view] " + GetType().Name + " animation started: " + animation);
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
    }

    public enum SurfaceOrientation
    {
        Rotation0 = 0,
        Rotation90 = 1,
        Rotation180 = 2,
        Rotation270 = 3
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class Display : Java.Lang.Object
    {
        /// <summary>
        /// The device's rotation; the setter is the stand-in's, as the device turns.
        /// </summary>
        public SurfaceOrientation Rotation { get; set; }
    }
}

namespace Android.Views.Animations
{
    public interface IInterpolator
    {
    }

    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }

        public IInterpolator Interpolator { get; set; }
    }

    public class TranslateAnimation : Animation
    {
        readonly float fromXDelta, toXDelta, fromYDelta, toYDelta;

        public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta)
        {
            this.fromXDelta = fromXDelta;
            this.toXDelta = toXDelta;
            this.fromYDelta = fromYDelta;
            this.toYDelta = toYDelta;
        }

        public override string ToString()
        {
            return string.Format("translate x {0} to {1}, y {2} to {3}, {4}, {5} ms", fromXDelta, toXDelta, fromYDelta, toYDelta, Interpolator, Duration);
        }
    }

    public class CycleInterpolator : Java.Lang.Object, IInterpolator
    {
        readonly float cycles;

        public CycleInterpolator(float cycles)
        {
            this.cycles = cycles;
        }

        public override string ToString()
        {
            return cycles + " cycles";
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0
    }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Ignores the token and flags and always returns true. Android returns false when the
        /// token is not that of the window whose view holds input focus.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            Console.WriteLine("[keyboard] hidden");
            return true;
        }
    }
}
