using Android.OS;
using Android.Views;

namespace DortaZa
{
    /// <summary>
    /// Base class which is used instead of the native Android framework's <see cref="Android.App.Fragment"/>.
    /// This way, we only rely on the support library, which makes it easier to support older versions of Android too
    /// </summary>
    public class Fragment : Android.Support.V4.App.Fragment
	{
        /// <summary>
        /// Creates the fragment by passing the call on to the base class.
        /// </summary>
        /// <param name="savedInstanceState"></param>
        public override void OnCreate (Bundle savedInstanceState) {
            // Derived fragments should keep this base call, because the support library requires
            // it.
            base.OnCreate (savedInstanceState);
        }

        /// <summary>
        /// Creates the fragment's view by passing the call on to the base class.
        /// </summary>
        /// <param name="inflater"></param>
        /// <param name="container"></param>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
			// The base call returns no view, so a fragment with a layout must override this method
			// without calling it.
			return base.OnCreateView (inflater, container, savedInstanceState);
		}
	}
}
