/*
 * Handles each intent on the IntentService worker thread, one at a time, drops any exception from
 * the task, then reports completion with code 1001 and ignores the result. Subclasses override
 * ExecuteBackgroundTask.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;

namespace DortaZa
{
    public class SequencialService : IntentService
    {
        public SequencialService(string identifier) : base(identifier)
        {
        }

        protected override void OnHandleIntent(Intent intent)
        {
            try
            {
                ExecuteBackgroundTask(intent);
            }
            catch (Exception)
            {
            }
            var app = Application as Application;
            app.ServiceTaskCompleted(1001);
        }

        protected virtual void ExecuteBackgroundTask(Intent intent)
        {
        }
    }
}
