/*
 * Runs each start request's work on a thread-pool task, then reports completion to the app object
 * with code 1002 and stops the service only when that report returns true. Subclasses override
 * ExecuteBackgroundTask.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;

namespace DortaZa
{
    public class ConcurrentService: Service
    {
        int _startId;

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            _startId = startId;
            System.Threading.Tasks.Task.Run(() => 
            {
                try
                {
                    ExecuteBackgroundTask(intent);
                }
                catch (Exception)
                {
                }
                var app = Application as Application;
                // StopSelfResult gets the latest stored start id, so a task that ends while newer
                // starts are pending stops nothing.
                if(app.ServiceTaskCompleted(1002))
                    StopSelfResult(_startId);
            });
            return StartCommandResult.NotSticky;
        }

        protected virtual void ExecuteBackgroundTask(Intent intent)
        {
        }
    }
}
