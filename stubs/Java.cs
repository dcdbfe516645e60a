// Stand-in for Mono.Android's Java.Lang and Java.IO, written from the library's calls: the Java
// base object and file paths. Not the real Android.
using System;

namespace Java.Lang
{
    /// <summary>
    /// Base of the Java-side types; disposing it frees nothing here.
    /// </summary>
    public class Object : IDisposable
    {
        public void Dispose()
        {
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public string AbsolutePath
        {
            get { return System.IO.Path.GetFullPath(Path); }
        }

        public override string ToString()
        {
            return Path;
        }
    }
}
