/*
 * Tests the data-access layer and the file and storage helpers, each against its own temporary
 * database file and temporary folder. xUnit builds a new instance for every test, so each test
 * gets a fresh DataAccessLayer with an empty Note table and a folder name no other test shares.
 * The folder is created only by the tests that need it. The URI test first inserts rows through
 * the app's content resolver. It then checks that each kind of content URI resolves to the stored
 * data path, or to an empty string when it cannot be resolved.
 */
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Provider;
using Xunit;
using AndroidUri = Android.Net.Uri;

namespace DortaZa.Tests
{
    /// <summary>
    /// The smallest row type the tests need: Key and ID come from the base class, and Text is the
    /// one column added here.
    /// </summary>
    public class Note : SQLiteTableBase
    {
        public string Text { get; set; }
    }

    public class DataFileTests
    {
        static readonly Application app = Device.App;
        readonly DataAccessLayer dal;
        /// <summary>
        /// Unique per test instance, but not created here, so any test that needs the folder on
        /// disk creates it first.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public DataFileTests()
        {
            // A GUID-named file keeps each test's database separate, and CreateTable must run
            // before any save or query touches Note.
            dal = new DataAccessLayer(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db"));
            dal.Database.CreateTable<Note>();
        }

        /// <summary>
        /// Inserts a note and returns the same object, whose ID SaveItem has filled in, so tests
        /// can delete or compare by ID.
        /// </summary>
        Note Save(string key, string text)
        {
            var note = new Note { Key = key, Text = text };
            dal.SaveItem(note);
            return note;
        }

        [Fact]
        public void SaveItemInsertsOrUpdatesAndGetItemFindsByIdOrKey()
        {
            var note = new Note { Key = "k", Text = "one" };
            // A first save returns 1 and sets a nonzero ID, while saving the same object again
            // returns that ID; GetAllItems later finds a single row, so the second save updated
            // the row rather than inserting one.
            Assert.Equal(1, dal.SaveItem(note));
            Assert.NotEqual(0, note.ID);
            note.Text = "two";
            Assert.Equal(note.ID, dal.SaveItem(note));

            Assert.Equal("two", dal.GetItem<Note>(note.ID).Text);
            // Asking for "K" finds the row saved as "k", so key lookup ignores case. A miss by key
            // or by ID returns an object whose ID is 0, not null.
            Assert.Equal(note.ID, dal.GetItem<Note>("K").ID);
            Assert.Equal(0, dal.GetItem<Note>("missing").ID);
            Assert.Equal(0, dal.GetItem<Note>(999).ID);
            Assert.Single(dal.GetAllItems<Note>());
        }

        [Fact]
        public void GetItemsByKeyInIdOrderAndDeleteItems()
        {
            var a = Save("k", "a");
            var b = Save("other", "b");
            var c = Save("K", "c");

            // Both "k" and "K" match the key "k", and they come back in ID order (a, then c),
            // while "other" is skipped.
            Assert.Equal(new[] { "a", "c" }, dal.GetItems<Note>("k").Select(n => n.Text));
            // Deleting by ID and by object each report one row removed, an unknown ID reports 0,
            // and only b is left afterwards.
            Assert.Equal(1, dal.DeleteItem<Note>(a.ID));
            Assert.Equal(1, dal.DeleteItem(c));
            Assert.Equal(0, dal.DeleteItem<Note>(999));
            Assert.Equal(new[] { b.ID }, dal.GetAllItems<Note>().Select(n => n.ID));
        }

        [Fact]
        public void QueriesAndStatementsTakeTheirValuesAsParameters()
        {
            Save("a", "x");
            Save("b", "y");
            Save("c", "x");

            // Values are passed as ? parameters. For example, Text = "x" matches a and c in ID
            // order, while a query that matches nothing returns an object with ID 0.
            Assert.Equal(new[] { "a", "c" }, dal.QueryRecords<Note>("SELECT * FROM Note WHERE Text = ? ORDER BY ID", "x").Select(n => n.Key));
            Assert.Equal("b", dal.QueryRecord<Note>("SELECT * FROM Note WHERE Text = ?", "y").Key);
            Assert.Equal(0, dal.QueryRecord<Note>("SELECT * FROM Note WHERE Text = ?", "z").ID);
            // QueryKeyList returns the selected column as strings in the query's own order, here
            // newest ID first.
            Assert.Equal(new[] { "c", "b", "a" }, dal.QueryKeyList("SELECT Key FROM Note ORDER BY ID DESC"));
            // Execute returns the number of rows changed: both "x" rows become "z", so counting
            // "z" afterwards gives 2.
            Assert.Equal(2, dal.Execute("UPDATE Note SET Text = ? WHERE Text = ?", "z", "x"));
            Assert.Equal(2, dal.ExecuteScalerValue<int>("SELECT COUNT(*) FROM Note WHERE Text = ?", "z"));
        }

        [Fact]
        public void CreateDirectoryMarksOnlyAFolderThatItMakes()
        {
            // A newly made folder gets a .nomedia marker. A folder that already exists still
            // returns true but gets no marker, and passing false leaves the marker out of a new
            // folder.
            Assert.True(FileUtils.CreateDirectory(dir));
            Assert.True(File.Exists(Path.Combine(dir, ".nomedia")));

            var existing = Directory.CreateDirectory(Path.Combine(dir, "existing")).FullName;
            Assert.True(FileUtils.CreateDirectory(existing));
            Assert.True(FileUtils.CreateDirectory(Path.Combine(dir, "shown"), false));
            Assert.False(File.Exists(Path.Combine(existing, ".nomedia")));
            Assert.False(File.Exists(Path.Combine(dir, "shown", ".nomedia")));
        }

        [Fact]
        public void CopyAndMoveMakeTheDestinationFolder()
        {
            Directory.CreateDirectory(dir);
            var source = Path.Combine(dir, "source.txt");
            var copy = Path.Combine(dir, "copies", "copy.txt");
            File.WriteAllText(source, "one");

            // CopyFile creates the missing copies folder and marks it with .nomedia.
            Assert.True(FileUtils.CopyFile(source, copy));
            Assert.True(File.Exists(Path.Combine(dir, "copies", ".nomedia")));
            File.WriteAllText(source, "two");
            // With overwrite set to false, an existing target makes the copy return false.
            Assert.False(FileUtils.CopyFile(source, copy, false));
            // The default call overwrites the old copy with "two", and deleteSourceAfterCopy
            // removes the source.
            Assert.True(FileUtils.CopyFile(source, copy, deleteSourceAfterCopy: true));
            Assert.Equal("two", File.ReadAllText(copy));
            Assert.False(File.Exists(source));

            var moved = Path.Combine(dir, "moved", "moved.txt");
            // MoveFile also creates and marks its target folder. Moving a second time returns
            // false because the source no longer exists.
            Assert.True(FileUtils.MoveFile(copy, moved));
            Assert.False(File.Exists(copy));
            Assert.Equal("two", File.ReadAllText(moved));
            Assert.True(File.Exists(Path.Combine(dir, "moved", ".nomedia")));
            Assert.False(FileUtils.MoveFile(copy, moved));
        }

        [Fact]
        public void UniquePathExtensionAndChecksum()
        {
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, "a.txt");
            File.WriteAllText(path, "abc");
            // Because a_1.txt already exists, the unique path for a.txt skips to a_2.txt and is
            // written back through the ref argument.
            File.WriteAllText(Path.Combine(dir, "a_1.txt"), "");

            var unique = path;
            Assert.True(FileUtils.GetUniqueFilePath(ref unique));
            Assert.Equal(Path.Combine(dir, "a_2.txt"), unique);
            // The extension comes back in upper case without the dot, and "x.jpeg2" gives "JPEG",
            // not "JPEG2".
            Assert.Equal("TXT", FileUtils.GetFileExtension(path));
            Assert.Equal("JPEG", FileUtils.GetFileExtension("x.jpeg2"));
            // The three-byte content gives this fixed lowercase hex string, and a missing file
            // gives an empty string instead of throwing.
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", FileUtils.GetFileChecksum(path));
            Assert.Equal("", FileUtils.GetFileChecksum(Path.Combine(dir, "missing")));
        }

        [Fact]
        public void StoragePathsFollowTheDevice()
        {
            // Both helpers resolve app data to the Personal special folder.
            var personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            Assert.Equal(personal, FileUtils.GetAppDataDirectoryPath());
            Assert.Equal(personal, PlatformUtils.GetAppDataDirectoryPath());

            // External storage and Download follow the EXTERNAL_STORAGE variable, which is cleared
            // in finally so later tests see the default again.
            Environment.SetEnvironmentVariable("EXTERNAL_STORAGE", dir);
            try
            {
                Assert.Equal(dir, PlatformUtils.GetExternalStorageDirectoryPath());
                Assert.Equal(Path.Combine(dir, "Download"), PlatformUtils.GetDownloadDirectoryPath());
            }
            finally
            {
                Environment.SetEnvironmentVariable("EXTERNAL_STORAGE", null);
            }
        }

        /// <summary>
        /// Inserts a row holding only the data column into the given table and returns the new
        /// row's id, taken as the last segment of the returned URI, so it can be placed into
        /// document URIs.
        /// </summary>
        static string Row(AndroidUri table, string data)
        {
            var values = new ContentValues();
            values.Put(MediaStore.MediaColumns.Data, data);
            return app.ContentResolver.Insert(table, values).PathSegments.Last();
        }

        [Fact]
        public void AbsoluteFilePathFromUriMapsEachKindOfUri()
        {
            var activity = new TestActivity();
            Func<string, string> pathOf = uri => FileUtils.GetAbsoluteFilePathFromUri(AndroidUri.Parse(uri), activity);

            // A file URI gives back its path with the space decoded. A primary external-storage
            // document maps under the external storage directory, while any other volume id gives
            // an empty string.
            Assert.Equal("/tmp/a b.txt", FileUtils.GetAbsoluteFilePathFromUri(AndroidUri.FromFile(new Java.IO.File("/tmp/a b.txt")), activity));
            Assert.Equal(Android.OS.Environment.ExternalStorageDirectory + "/DCIM/a.jpg", pathOf("content://com.android.externalstorage.documents/document/primary%3ADCIM%2Fa.jpg"));
            Assert.Equal("", pathOf("content://com.android.externalstorage.documents/document/1234-5678%3Aa.jpg"));

            // A downloads document id is looked up as a row of public_downloads, whereas a raw: id
            // further down gives an empty string.
            var download = Row(AndroidUri.Parse("content://downloads/public_downloads"), "/sdcard/Download/d.pdf");
            Assert.Equal("/sdcard/Download/d.pdf", pathOf("content://com.android.providers.downloads.documents/document/" + download));

            var image = Row(MediaStore.Images.Media.ExternalContentUri, "/sdcard/DCIM/i.jpg");
            var video = Row(MediaStore.Video.Media.ExternalContentUri, "/sdcard/Movies/v.mp4");
            var audio = Row(MediaStore.Audio.Media.ExternalContentUri, "/sdcard/Music/a.mp3");
            // The media document id splits at the encoded colon. Image, video and audio each pick
            // their own MediaStore table, while another type or an unknown row id gives an empty
            // string.
            Assert.Equal("/sdcard/DCIM/i.jpg", pathOf("content://com.android.providers.media.documents/document/image%3A" + image));
            Assert.Equal("/sdcard/Movies/v.mp4", pathOf("content://com.android.providers.media.documents/document/video%3A" + video));
            Assert.Equal("/sdcard/Music/a.mp3", pathOf("content://com.android.providers.media.documents/document/audio%3A" + audio));
            Assert.Equal("", pathOf("content://com.android.providers.media.documents/document/document%3A" + image));
            Assert.Equal("", pathOf("content://com.android.providers.media.documents/document/image%3A999"));
            Assert.Equal("", pathOf("content://com.android.providers.downloads.documents/document/raw%3A%2Fsdcard%2Fd.pdf"));

            // Any other content URI is queried directly for its data column. A provider with no
            // matching row, and a URI that is not content, both give an empty string.
            var item = Row(AndroidUri.Parse("content://com.example.files/items"), "/data/item.txt");
            Assert.Equal("/data/item.txt", pathOf("content://com.example.files/items/" + item));
            Assert.Equal("", pathOf("content://com.example.empty/items/1"));
            Assert.Equal("", pathOf("https://example.com/a.txt"));
        }
    }
}
