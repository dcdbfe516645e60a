// Stand-in for Mono.Android's Android.Net, Android.Provider and Android.Webkit, written from the
// library's calls: URIs, the device's network, documents and media, and MIME types. Not the real
// Android.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.Net
{
    /// <summary>
    /// scheme:[//authority][path][?query][#fragment]; Path and PathSegments are decoded.
    /// </summary>
    public class Uri : Java.Lang.Object, IParcelable
    {
        readonly string text;
        readonly string rawPath = "";

        Uri(string text)
        {
            this.text = text;
            var rest = text;
            var colon = text.IndexOf(':');
            var stop = text.IndexOfAny(new[] { '/', '?', '#' });
            if (colon > 0 && (stop < 0 || colon < stop))
            {
                Scheme = text.Substring(0, colon);
                rest = text.Substring(colon + 1);
            }
            if (rest.StartsWith("//"))
            {
                var end = rest.IndexOfAny(new[] { '/', '?', '#' }, 2);
                end = end < 0 ? rest.Length : end;
                Authority = rest.Substring(2, end - 2);
                rest = rest.Substring(end);
            }
            var query = rest.IndexOfAny(new[] { '?', '#' });
            rawPath = query < 0 ? rest : rest.Substring(0, query);
        }

        public string Scheme { get; }

        public string Authority { get; }

        public string Path
        {
            get { return rawPath.Length == 0 ? null : System.Uri.UnescapeDataString(rawPath); }
        }

        public IList<string> PathSegments
        {
            get { return rawPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(System.Uri.UnescapeDataString).ToList(); }
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public static Uri FromFile(Java.IO.File file)
        {
            return new Uri("file://" + EncodePath(file.AbsolutePath));
        }

        internal static string EncodePath(string path)
        {
            return string.Join("/", path.Split('/').Select(System.Uri.EscapeDataString));
        }

        public override string ToString()
        {
            return text;
        }
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
        Wimax = 6
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public NetworkInfo(ConnectivityType type, bool connected)
        {
            Type = type;
            IsConnected = connected;
        }

        public ConnectivityType Type { get; }

        public bool IsConnected { get; }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>
        /// The device's network, null when it has none; the setter is the stand-in's.
        /// </summary>
        public NetworkInfo ActiveNetworkInfo { get; set; }
    }
}

namespace Android.Provider
{
    /// <summary>
    /// Document URIs have the form content://authority/document/ID.
    /// </summary>
    public static class DocumentsContract
    {
        public static bool IsDocumentUri(Context context, Android.Net.Uri uri)
        {
            var segments = uri.PathSegments;
            // Ignores the context and checks only the path shape. Android also requires the
            // authority to belong to a documents provider, and it accepts the tree/ID/document/ID
            // form.
            return uri.Scheme == "content" && segments.Count == 2 && segments[0] == "document";
        }

        public static string GetDocumentId(Android.Net.Uri documentUri)
        {
            var segments = documentUri.PathSegments;
            // Only the two-segment form is read. Android also takes the ID from the fourth segment
            // of a tree/ID/document/ID URI.
            if (segments.Count < 2 || segments[0] != "document")
            {
                throw new ArgumentException("Invalid URI: " + documentUri);
            }
            return segments[1];
        }
    }

    public static class MediaStore
    {
        public static class MediaColumns
        {
            public const string Data = "_data";
        }

        public static class Images
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");
            }
        }

        public static class Video
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/video/media");
            }
        }

        public static class Audio
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/audio/media");
            }
        }
    }
}

namespace Android.Webkit
{
    /// <summary>
    /// Hands on to the framework's own table of MIME types; an unknown extension gives null.
    /// </summary>
    public class MimeTypeMap : Java.Lang.Object
    {
        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public string GetMimeTypeFromExtension(string extension)
        {
            var type = System.Web.MimeMapping.GetMimeMapping("file." + extension);
            return type == "application/octet-stream" ? null : type;
        }
    }
}
