/*
 * Static helpers for an Android app, built on the application-wide Context. They cover typed read
 * and write pairs over private SharedPreferences files, a coarse check of the active network,
 * package version lookup, Play Store navigation and storage paths. They also cover view, keyboard,
 * orientation and file-viewing helpers. Each preference call opens the named file afresh, so
 * nothing is cached between calls. Store navigation and file viewing send ACTION_VIEW intents and
 * fall back to a web URL or a Toast when no activity handles them. ReleaseScreenOrientationLock
 * undoes LockScreenOrientation by setting the requested orientation back to Unspecified.
 */
using System;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Telephony;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Graphics;
using Android.Views.Animations;
using Android.Locations;
using Android.Database;
using Android.Provider;
using System.IO;
using Android.OS;
using Android.Webkit;
using Java.IO;
using Android.Content.PM;
using Android.Runtime;

namespace DortaZa
{
    public static class PlatformUtils
    {
        #region Preferences
        /// <summary>
        /// Opens prefName in private mode and returns the string stored under prefKey, or defValue
        /// when the key is absent; platform exceptions are not caught here and reach the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetStringPreference(string prefName, string prefKey, string defValue)
        {
            using (var pref = Application.Context.GetSharedPreferences(prefName, FileCreationMode.Private))
            {
                return pref.GetString(prefKey, defValue);
            }
        }

        /// <summary>
        /// The result reflects only whether an exception occurred; the boolean that Commit itself
        /// returns is not used, and any exception is swallowed and reported as false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetStringPreference(string prefName, string prefKey, string value)
        {
            try
            {
                using (var pref = Application.Context.GetSharedPreferences(prefName, FileCreationMode.Private))
                using (var edit = pref.Edit())
                {
                    edit.PutString(prefKey, value);
                    // Commit writes synchronously, unlike Apply, so a read straight after this
                    // call sees the new value.
                    edit.Commit();
                    return true;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Android's getBoolean throws ClassCastException when prefKey holds a value of another
        /// type, and that exception reaches the caller rather than yielding defValue.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetBoolPreference(string prefName, string prefKey, bool defValue)
        {
            using (var pref = Application.Context.GetSharedPreferences(prefName, FileCreationMode.Private))
            {
                return pref.GetBoolean(prefKey, defValue);
            }
        }

        /// <summary>
        /// Boolean counterpart of SetStringPreference, with the same false-on-exception rule.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetBoolPreference(string prefName, string prefKey, bool value)
        {
            try
            {
                using (var pref = Application.Context.GetSharedPreferences(prefName, FileCreationMode.Private))
                using (var edit = pref.Edit())
                {
                    edit.PutBoolean(prefKey, value);
                    edit.Commit();
                    return true;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Falls back to defValue only when prefKey is missing; a key written with another type,
        /// such as a float from SetFloatPreference, makes getInt throw instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetIntPreference(string prefName, string prefKey, int defValue)
        {
            using (var pref = Application.Context.GetSharedPreferences(prefName, FileCreationMode.Private))
            {
                return pref.GetInt(prefKey, defValue);
            }
        }

        /// <summary>
        /// Integer counterpart of SetStringPreference; the same key must later be read with
        /// GetIntPreference.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetIntPreference(string prefName, string prefKey, int value)
        {
            try
            {
                using (var pref = Application.Context.GetSharedPreferences(prefName, FileCreationMode.Private))
                using (var edit = pref.Edit())
                {
                    edit.PutInt(prefKey, value);
                    edit.Commit();
                    return true;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Float counterpart of GetStringPreference, with the same type-mismatch behaviour as the
        /// other getters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static float GetFloatPreference(string prefName, string prefKey, float defValue)
        {
            using (var pref = Application.Context.GetSharedPreferences(prefName, FileCreationMode.Private))
            {
                return pref.GetFloat(prefKey, defValue);
            }
        }

        /// <summary>
        /// Float counterpart of SetStringPreference, returning false only when an exception is
        /// thrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetFloatPreference(string prefName, string prefKey, float value)
        {
            try
            {
                using (var pref = Application.Context.GetSharedPreferences(prefName, FileCreationMode.Private))
                using (var edit = pref.Edit())
                {
                    edit.PutFloat(prefKey, value);
                    edit.Commit();
                    return true;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }
        #endregion

        #region Internet Connection

        /// <summary>
        /// Coarse result of GetInternetConnectionType: None when no active network is connected,
        /// Wifi for Wi-Fi or WiMAX, and Mobile for every other connected type and for any failure
        /// during the check.
        /// </summary>
        public enum InternetConnectionType
        {
            None,
            Wifi,
            Mobile
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static InternetConnectionType GetInternetConnectionType()
        {
            try
            {
                // ActiveNetworkInfo is null when there is no default network, which the next check
                // handles before any member is read.
                using (ConnectivityManager connectivityManager = (ConnectivityManager)Application.Context
                    .GetSystemService(Context.ConnectivityService))
                using (NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo)
                {
                    // A network can be active yet not connected, for example while it is still
                    // connecting, so both null and IsConnected are checked before classifying.
                    bool isOnline = (activeConnection != null) && activeConnection.IsConnected;
                    if (!isOnline)
                    {
                        return InternetConnectionType.None;
                    }

                    // Only Wifi and Wimax are matched, so Ethernet, Bluetooth, VPN and any other
                    // connected type all fall through to Mobile.
                    return activeConnection.Type == ConnectivityType.Wifi
                        || activeConnection.Type == ConnectivityType.Wimax
                        ? InternetConnectionType.Wifi
                        : InternetConnectionType.Mobile;
                }
            }
            catch (Exception)
            {

            }

            // Reached only when the lookup threw, for example without the network-state
            // permission; the result is then Mobile, not None.
            return InternetConnectionType.Mobile;
        }
        #endregion
        #region Essentials

        /// <summary>
        /// Reads the display versionName from this app's own package info; flags 0 requests no
        /// extra data.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetApplicationVersionName()
        {
            var pm = Application.Context.PackageManager;
            //GET VERSION
            var v = pm.GetPackageInfo(Application.Context.PackageName, 0);
            return v.VersionName;
        }

        /// <summary>
        /// Returns the integer versionCode, while GetApplicationVersionName returns the display
        /// string from the same package info.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetApplicationVersionNumber()
        {
            var pm = Application.Context.PackageManager;
            //GET VERSION
            var v = pm.GetPackageInfo(Application.Context.PackageName, 0);
            return v.VersionCode;
        }

        /// <summary>
        /// Tries playStoreAppUrl first, then the same intent with playStoreWebUrl, and shows a
        /// Toast only if neither resolves; OpenPage treats only ActivityNotFoundException as
        /// failure, so other exceptions propagate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TakeUserToAppPageInPlayStore(Activity ctx, string playStoreAppUrl, string playStoreWebUrl)
        {
            var intent = new Intent(Intent.ActionView);
            intent.SetData(Android.Net.Uri.Parse(playStoreAppUrl));
            if (!OpenPage(ctx, intent))
            {
                // The intent object is reused, so only its data changes between the two attempts.
                intent.SetData(Android.Net.Uri.Parse(playStoreWebUrl));
                if (!OpenPage(ctx, intent))
                {
                    Toast.MakeText(ctx, "The Google Play store could not be opened.", ToastLength.Long).Show();
                }
            }
         }

        /// <summary>
        /// Builds both URLs from the running package name; any exception from the first
        /// StartActivity switches to the web URL, and an exception from that second call is not
        /// caught.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OpenAppInPlayStore(Activity ctx)
        {
            try
            {
                ctx.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + ctx.ApplicationContext.PackageName)));
            }
            catch (Exception)
            {
                ctx.StartActivity(new Intent(Intent.ActionView,
                                    Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + ctx.ApplicationContext.PackageName)));
            }
        }

        /// <summary>
        /// Returns false only for ActivityNotFoundException, meaning no installed activity handles
        /// the intent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool OpenPage(Activity context, Intent intent)
        {
            try
            {
                context.StartActivity(intent);
                return true;
            }
            catch (ActivityNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// On Xamarin.Android, SpecialFolder.Personal resolves to the app's private files
        /// directory.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetAppDataDirectoryPath()
        {
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        }

        /// <summary>
        /// Returns the root of shared external storage; whether it can be read or written depends
        /// on storage permissions, unlike GetAppDataDirectoryPath.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static String GetExternalStorageDirectoryPath()
        {
            return Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
        }

        /// <summary>
        /// Returns the public Downloads folder on shared storage as an absolute path string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static String GetDownloadDirectoryPath()
        {
            return Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath;
        }

        /// <summary>
        /// Translates the view from 0 toward xDelta under a CycleInterpolator, which follows a sine
        /// wave. With the defaults the view swings between +8 and -8 pixels four times within 300
        /// ms and ends where it started.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShakeView(Android.Views.View view, float xDelta = 8.0f,
                                 float cycle = 4.0f,
                                 long duration = 300)
        {
            TranslateAnimation animation = new TranslateAnimation(0f, xDelta, 0f, 0f);
            animation.Interpolator = new CycleInterpolator(cycle);
            animation.Duration = duration;

            view.StartAnimation(animation);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void HideKeypad(Context ctx, Android.Views.View view)
        {
            // view supplies the window token, so it must be attached to a window for the keyboard
            // to be hidden.
            var imm = (InputMethodManager)ctx.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(view.WindowToken, 0);
        }

        /// <summary>
        /// Combines the configuration's portrait or landscape value with the display rotation to
        /// pin the activity to the orientation it shows now, so later device rotation is ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LockScreenOrientation(this Activity act)
        {
            if (act.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Portrait)
            {
                // In portrait, rotations 0 and 270 map to Portrait and 90 and 180 to
                // ReversePortrait; a phone held upside down reports 180 and is locked to
                // ReversePortrait.
                switch (act.WindowManager.DefaultDisplay.Rotation)
                {
                    case SurfaceOrientation.Rotation0:     // 0
                    case SurfaceOrientation.Rotation270:   // 3
                        act.RequestedOrientation = ScreenOrientation.Portrait;
                        break;
                    case SurfaceOrientation.Rotation90:    // 1
                    case SurfaceOrientation.Rotation180:   // 2
                        act.RequestedOrientation = ScreenOrientation.ReversePortrait;
                        break;
                    // An unlisted rotation leaves RequestedOrientation unchanged.
                    default:
                        break;
                }
            }
            else if (act.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                // In landscape, 0 and 90 give Landscape and 180 and 270 give ReverseLandscape; a
                // device reporting 270 is locked to ReverseLandscape.
                switch (act.WindowManager.DefaultDisplay.Rotation)
                {
                    case SurfaceOrientation.Rotation0:     // 0
                    case SurfaceOrientation.Rotation90:    // 1
                        act.RequestedOrientation = ScreenOrientation.Landscape;
                        break;
                    case SurfaceOrientation.Rotation180:   // 2
                    case SurfaceOrientation.Rotation270:   // 3
                        act.RequestedOrientation = ScreenOrientation.ReverseLandscape;
                        break;
                    default:
                        break;
                }
            }

            else if (act.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Square)
            {
                // Square configurations map each of the four rotations to its own orientation.
                switch (act.WindowManager.DefaultDisplay.Rotation)
                {
                    case SurfaceOrientation.Rotation0:     
                        act.RequestedOrientation = ScreenOrientation.Portrait;
                        break;
                    case SurfaceOrientation.Rotation90:    
                        act.RequestedOrientation = ScreenOrientation.Landscape;
                        break;
                    case SurfaceOrientation.Rotation180:   
                        act.RequestedOrientation = ScreenOrientation.ReversePortrait;
                        break;
                    case SurfaceOrientation.Rotation270:   
                        act.RequestedOrientation = ScreenOrientation.ReverseLandscape;
                        break;
                    default:
                        break;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReleaseScreenOrientationLock(this Activity act)
        {
            act.RequestedOrientation = ScreenOrientation.Unspecified;
        }

        /// <summary>
        /// Opens filePath in a viewer the user picks. An empty extension argument is derived from
        /// the path, so "Report.PDF" gives ".PDF", then "PDF", then "pdf" for the MIME lookup, and
        /// no extension means a silent return. Unlike the two-argument overload, it neither checks
        /// that the file exists nor catches exceptions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OpenFileInOtherApp(Activity act, string filePath, string tempFilePath, string extension)
        {
            if (string.IsNullOrEmpty(extension))
            {
                //HANDLE PRODUCT FILE EXTENSION
                extension = System.IO.Path.GetExtension(filePath);
                // GetExtension keeps the leading dot, which MimeTypeMap does not expect, so the
                // dot is stripped.
                if (!string.IsNullOrEmpty(extension))
                    extension = extension.Substring(1);
            }

            if (string.IsNullOrEmpty(extension))
                return;

            //OPEN FILE FOR VIEWING
            var mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension.ToLower());
            // A null or empty MIME type means MimeTypeMap does not know the extension, so a Toast
            // is shown and no app is launched.
            if (!string.IsNullOrEmpty(mimeType))
            {
                using (var file = new Java.IO.File(filePath))
                {
                    var intent = new Intent(Intent.ActionView);
                    // The authority must match a FileProvider declared in the manifest whose paths
                    // cover filePath, or GetUriForFile throws; a content URI is what lets another
                    // app reach a private file.
                    var uri = Android.Support.V4.Content.FileProvider.GetUriForFile(act, act.ApplicationContext.PackageName + ".provider",
                               file);
                    intent.SetDataAndType(uri, mimeType);
                    // Grants the chosen app temporary read access to the content URI; without it
                    // the viewer cannot open the file.
                    intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                    // CreateChooser shows the app picker on every call instead of reusing a
                    // default handler.
                    act.StartActivity(Intent.CreateChooser(intent, "Choose an application"));
                }
            }
            else
            {
                Toast.MakeText(act, "The file is not supported. You can only view .jpg, .png, .avi, .mp3, .mp4, .pdf, .ppt(x) or .doc(x) files.", ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Checks that the file exists first and wraps the whole flow in a catch-all, so a missing
        /// viewer or a FileProvider mismatch ends in a Toast rather than an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OpenFileInOtherApp(Activity act, string filePath)
        {
            try
            {
                if (!System.IO.File.Exists(filePath))
                {
                    Toast.MakeText(act, "The file could not be found on the disk. Please try to locate the file manually.", ToastLength.Long).Show();
                    return;
                }

                //HANDLE FILE EXTENSION
                string extension = System.IO.Path.GetExtension(filePath);
                if (!string.IsNullOrEmpty(extension))
                    extension = extension.Substring(1);

                // A path with no extension returns silently, with no Toast.
                if (string.IsNullOrEmpty(extension))
                    return;

                //OPEN FILE FOR VIEWING
                var mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension.ToLower());
                if (!string.IsNullOrEmpty(mimeType))
                {
                    using (var file = new Java.IO.File(filePath))
                    {
                        var intent = new Intent(Intent.ActionView);
                        var uri = Android.Support.V4.Content.FileProvider.GetUriForFile(act, act.ApplicationContext.PackageName + ".provider", 
                                  file);
                        intent.SetDataAndType(uri, mimeType);
                        intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                        act.StartActivity(Intent.CreateChooser(intent, "Choose an application"));
                    }
                }
                else
                {
                    Toast.MakeText(act, "The file is not supported. You can only view .jpg, .png, .avi, .mp3, .mp4, .pdf, .ppt(x) or .doc(x) files.", ToastLength.Long).Show();
                }
            }
            catch (Exception)
            {
                Toast.MakeText(act, "The file could not be opened in other application. Compatible application is not installed on the device or .", ToastLength.Long).Show();
            }
        }
        #endregion
    }
}
