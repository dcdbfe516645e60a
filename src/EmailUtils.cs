/*
 * Builds a send intent from an optional subject, body, recipient and attachment paths, then lets
 * the user pick the sending app through a chooser.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Java.IO;

namespace DortaZa
{
    public static class EmailUtils
    {
        public static void InitiateEmailSend(Activity caller, string subject, string txtBody, string[] attachmentFilPaths,  string toAddress = "")
        {
            var email = new Intent(Intent.ActionSend);
            // Each optional extra is added only when its value is non-empty, so blank arguments
            // leave those fields unset.
            email.SetType("plain/text");

            if (!string.IsNullOrEmpty(subject))
                email.PutExtra(Intent.ExtraSubject, subject);

            if (!string.IsNullOrEmpty(txtBody))
                email.PutExtra(Intent.ExtraText, txtBody);

            if (!string.IsNullOrEmpty(toAddress))
                email.PutExtra(Intent.ExtraEmail, new string[] { toAddress });

            if (attachmentFilPaths != null && attachmentFilPaths.Length > 0)
            {
                // Attachments go in as a parcelable list under ExtraStream, which a multiple send
                // carries; empty or null paths are skipped.
                email.SetAction(Intent.ActionSendMultiple);
                var uris = new Android.Runtime.JavaList<IParcelable>();
                for (int i = 0; i < attachmentFilPaths.Length; ++i)
                {
                    if (!string.IsNullOrEmpty(attachmentFilPaths[i]))
                    {
                        var file = new Java.IO.File(attachmentFilPaths[i]);
                        // Attachments become file-scheme URIs; the Java file wrapper is disposed
                        // right after, as only the URI is kept.
                        var uri = Android.Net.Uri.FromFile(file);
                        uris.Add(uri);
                        file.Dispose();
                    }
                }
                email.PutParcelableArrayListExtra(Intent.ExtraStream, uris);
            }

            // If every path was empty, the intent still goes out as a multiple send with an empty
            // stream list.
            caller.StartActivity(Intent.CreateChooser(email, "Send mail..."));
        }
    }
}
