/*
 * Handles file-system chores: creating folders, copying, moving, finding a free name, resolving
 * Android content and document URIs to file paths, reading a short uppercase extension and hashing
 * a file with SHA-256. New folders made by the create, copy and move helpers get an empty .nomedia
 * file through PreventFolderFromAppearingInGallery. Several helpers report failure through a false
 * or empty result rather than an exception, though each catches a different range of exceptions.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Util;
using System;
using System.IO;
using System.Security.Cryptography;

namespace DortaZa
{
    public static class FileUtils
    {
        /// <summary>
        /// Returns true also when the folder already exists, and then writes no .nomedia file; any
        /// exception, including one from writing .nomedia, gives false.
        /// </summary>
        public static bool CreateDirectory(string sDirPath, bool preventFolderFromAppearingInGallery = true)
        {
            try
            {
                if (!Directory.Exists(sDirPath))
                {
                    Directory.CreateDirectory(sDirPath);
                    if (preventFolderFromAppearingInGallery)
                    {
                        PreventFolderFromAppearingInGallery(sDirPath);
                    }
                }
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Only IOException is turned into false; other exceptions, such as access or argument
        /// errors, reach the caller.
        /// </summary>
        public static bool CopyFile(string srcFilePath, string dstFilePath, bool overwrite = true, bool deleteSourceAfterCopy = false, bool preventGalleryAppearence = true)
        {
            try
            {
                // Let's check destination dir icontains extra dirs
                var dirPath = Path.GetDirectoryName(dstFilePath);
                if (!Directory.Exists (dirPath)) 
                {
                    Directory.CreateDirectory (dirPath);
                    if (preventGalleryAppearence)
                    {
                        PreventFolderFromAppearingInGallery(dirPath);
                    }
                }

                File.Copy(srcFilePath, dstFilePath, overwrite);
                // The source is deleted only after the copy succeeded, so a failed copy leaves it
                // in place.
                if (deleteSourceAfterCopy)
                {
                    File.Delete(srcFilePath);
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public static bool MoveFile(string srcFilePath, string dstFilePath)
        {
            try
            {
                // Let's check destination dir icontains extra dirs
                var dirPath = Path.GetDirectoryName(dstFilePath);
                // Unlike CopyFile, a newly made destination folder always gets a .nomedia file
                // here.
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                    PreventFolderFromAppearingInGallery(dirPath);
                }

                // File.Move does not overwrite and throws IOException when the destination exists,
                // which returns false.
                File.Move(srcFilePath, dstFilePath);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Adds "_1", "_2", ... before the extension until the path is free; for example "a.txt"
        /// becomes "a_1.txt". Returns false when "_49" is taken too, and filePath then keeps that
        /// last tried value.
        /// </summary>
        public static bool GetUniqueFilePath(ref string filePath)
        {
            int uniqueCount = 1;
            string dstDirPath = Path.GetDirectoryName(filePath);
            string dstFilePathNoEx = Path.GetFileNameWithoutExtension(filePath);
            string dstFilePathExt = Path.GetExtension(filePath);
            // If filePath is free on entry the loop never runs and the path comes back unchanged
            // with true.
            while (File.Exists(filePath))
            {
                if (uniqueCount == 50) // no point in waiting for too long
                    break;
                filePath = Path.Combine(dstDirPath, dstFilePathNoEx + "_" + uniqueCount + dstFilePathExt);
                uniqueCount++;
            }
            return !File.Exists(filePath);
        }

        /// <summary>
        /// Returns an empty string whenever the URI matches none of the handled cases.
        /// </summary>
        public static string GetAbsoluteFilePathFromUri(Android.Net.Uri uri, Activity activity)
        {
            // Document URIs from the external storage, downloads and media providers need their id
            // decoded; other document authorities fall through to an empty result.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat && DocumentsContract.IsDocumentUri(activity, uri))
            {
                if (IsExternalStorageDocument(uri))
                {
                    // A document id such as "primary:DCIM/a.jpg" splits into volume "primary" and
                    // the path below the external storage root; other volumes give an empty
                    // result.
                    var split = DocumentsContract.GetDocumentId(uri).Split(':');
                    var type = split[0];

                    if ("primary".Equals(type, StringComparison.OrdinalIgnoreCase))
                    {
                        return Android.OS.Environment.ExternalStorageDirectory + "/" + split[1];
                    }
                }
                else if (IsDownloadsDocument(uri))
                {
                    var id = DocumentsContract.GetDocumentId(uri);
                    // Only a numeric id is a row id; any other id maps to no path.
                    long rowId;
                    if (!long.TryParse(id, out rowId)) return string.Empty;
                    // The numeric id is appended to the public downloads content URI, so row 42
                    // gives ".../public_downloads/42", which is then queried for its _data path.
                    var contentUri = ContentUris.WithAppendedId(Android.Net.Uri.Parse("content://downloads/public_downloads"), rowId);

                    return GetDataColumn(activity, contentUri, null, null);
                }
                else if (IsMediaDocument(uri))
                {
                    var split = DocumentsContract.GetDocumentId(uri).Split(':');
                    var type = split[0];

                    // Stays null when the type is not image, video or audio, and such a document maps
                    // to no path.
                    Android.Net.Uri contentUri = null;
                    if ("image".Equals(type, StringComparison.OrdinalIgnoreCase))
                    {
                        contentUri = Android.Provider.MediaStore.Images.Media.ExternalContentUri;
                    }
                    else if ("video".Equals(type, StringComparison.OrdinalIgnoreCase))
                    {
                        contentUri = Android.Provider.MediaStore.Video.Media.ExternalContentUri;
                    }
                    else if ("audio".Equals(type, StringComparison.OrdinalIgnoreCase))
                    {
                        contentUri = Android.Provider.MediaStore.Audio.Media.ExternalContentUri;
                    }

                    if (contentUri == null) return string.Empty;
                    // The part after the colon is the media row id, matched through the _id
                    // selection.
                    var selectionArgs = new string[] { split[1] };
                    return GetDataColumn(activity, contentUri, "_id=?", selectionArgs);
                }
            }
            else
            {
                // For plain URIs a content scheme is queried directly, a file scheme yields its
                // path, and any other scheme falls through to an empty string.
                if ("content".Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase))
                {
                    return GetDataColumn(activity, uri, null, null);
                }
                else if ("file".Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase))
                {
                    return uri.Path;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads the _data column of the first row; returns an empty string when the query returns
        /// no cursor or no row.
        /// </summary>
        public static string GetDataColumn(Activity activity, Android.Net.Uri uri, string selection, string[] selectionArgs)
        {
            var result = string.Empty;
            var projection = new string[] { Android.Provider.MediaStore.MediaColumns.Data };

            using (var c = activity.ManagedQuery(uri, projection, selection, selectionArgs, null))
            {
                if (c != null)
                {
                    // GetColumnIndexOrThrow throws when the provider lacks the _data column; that
                    // exception is not caught here.
                    int columnIndex = c.GetColumnIndexOrThrow(Android.Provider.MediaStore.MediaColumns.Data);
                    if (c.MoveToFirst()) result = c.GetString(columnIndex);
                }
            }
            return result;
        }

        public static bool IsExternalStorageDocument(Android.Net.Uri uri)
        {
            return "com.android.externalstorage.documents".Equals(uri.Authority);
        }

        public static bool IsDownloadsDocument(Android.Net.Uri uri)
        {
            return "com.android.providers.downloads.documents".Equals(uri.Authority);
        }

        public static bool IsMediaDocument(Android.Net.Uri uri)
        {
            return "com.android.providers.media.documents".Equals(uri.Authority);
        }

        public static void PreventFolderFromAppearingInGallery(string folderPath)
        {
            // File.Create makes or truncates an empty .nomedia file, and the using block closes
            // the handle at once.
            using(File.Create(Path.Combine(folderPath, ".nomedia"))) {}
        }

        public static string GetFileExtension(string filePath)
        {
            // The leading dot is dropped, the rest uppercased and cut to four characters:
            // "photo.jpeg" gives "JPEG", "a.tar.gz" gives "GZ", and a name with no extension gives
            // an empty string.
            var ext = Path.GetExtension(filePath);
            if(!string.IsNullOrEmpty(ext)) ext = ext.Substring(1).ToUpper();
            if(ext.Length > 4) ext = ext.Substring(0, 4).ToUpper();
            return ext;
        }

        public static string GetFileChecksum(string filePath)
        {
            // Returns the SHA-256 as 64 lowercase hex digits, or an empty string when opening or
            // reading the file fails.
            string fileChecksum = string.Empty;
            FileStream fs = null;
            try
            {
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                fs.Position = 0;
                var sha256 = SHA256.Create();

                var hashValue = sha256.ComputeHash(fs);

                //Let's build a hex string representation of our SHA256
                foreach (byte hashByte in hashValue)
                {
                    // "{0:x2}" pads each byte to two digits, so 10 becomes "0a" and the string
                    // length stays fixed.
                    fileChecksum += string.Format("{0:x2}", hashByte);
                }
            }
            catch(Exception)
            {
            }
            // The stream is closed whether hashing succeeded or not.
            if (fs != null) fs.Close();
            return fileChecksum;
        }

        public static string GetAppDataDirectoryPath()
        {
            // Resolves to the path of the Personal special folder.
            return global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.Personal);
        }
    }
}
