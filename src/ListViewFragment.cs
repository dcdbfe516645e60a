/*
 * Refreshes a list view's adapter each time the fragment resumes, without knowing the adapter's
 * type. Reflection calls the adapter's Init method on a worker thread. Then, on the UI thread, it
 * stores the result in the adapter's Data property, calls Refresh and raises the
 * OnListViewRefreshed hook. InitializeListView must run before the first resume, or the refresh
 * fails silently.
 */
namespace DortaZa
{
    using System;
    using System.Reflection;
    using System.Threading.Tasks;
    using Android.Content;
    using Android.OS;
    using Android.Support.V4.App;
    using Android.Views;
    using Android.Widget;

    public class ListViewFragment : Fragment
    {
        public ListView ListViewControl { get; set; }

        public override void OnResume()
        {
            base.OnResume();

            // Init runs off the UI thread, and any exception is swallowed, so nothing is
            // refreshed; this includes a null ListViewControl or adapter, or no public Init
            // method.
            Task.Run(
                () =>
                    {
                        try
                        {
                            var adapter = this.ListViewControl.Adapter;

                            var adapterType = adapter.GetType();

                            var newData = adapterType.GetMethod("Init").Invoke(adapter, null);

                            // Data and Refresh are applied only after Init has returned its
                            // result.
                            this.Activity.RunOnUiThread(
                                () =>
                                    {
                                        // This runs later on the UI thread, outside the try above.
                                        try
                                        {
                                            adapterType.GetProperty("Data").SetValue(adapter, newData);
                                            adapterType.GetMethod("Refresh").Invoke(adapter, null);

                                            this.OnListViewRefreshed();

                                            // Two full garbage collections run on a worker thread
                                            // once the refresh is done, so the UI thread does not
                                            // wait for them.
                                            Task.Run(() =>
                                                         {
                                                             GC.Collect();
                                                             GC.Collect();
                                                         });
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    });
                        }
                        catch (Exception)
                        {
                        }
                    });
        }

        public virtual void InitializeListView(ListView listView, object adapter)
        {
            this.ListViewControl = listView;
            // The cast throws if the adapter does not implement IListAdapter.
            this.ListViewControl.Adapter = (IListAdapter)adapter;
        }

        /// <summary>
        /// Hook for subclasses, called on the UI thread after each refresh that gets past Refresh
        /// without an exception; it is empty by default.
        /// </summary>
        public virtual void OnListViewRefreshed()
        {
        }
    }
}
