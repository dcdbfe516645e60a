using Android.App;
using SQLite;
using System;
using System.Collections.Generic;

namespace DortaZa
{
    /// <summary>
    /// class for handling all data management & accesses.
    /// </summary>
    public class DataAccessLayer
    {
        private readonly SQLiteConnection _database;

        /// <summary>
        /// SQLite Database connection.
        /// </summary>
        public SQLiteConnection Database
        {
            get { return _database; }
        }

        /// <summary>
        /// running context.
        /// </summary>
        readonly Android.Content.Context runningContext;

        /// <summary>
        /// initializing constructor.
        /// </summary>
        /// <param name="dbFilePath"></param>
        /// <param name="storeDateTimeAsTicks"></param>
        public DataAccessLayer(string dbFilePath, bool storeDateTimeAsTicks = true)
        {
            //http://developer.xamarin.com/guides/android/platform_features/introduction/#Android_Application_Context
            //get the current running context
            runningContext = Android.App.Application.Context;
            // With storeDateTimeAsTicks set to true, DateTime columns are stored as tick counts.
            // An existing file should be opened with the same setting it was written with, or
            // stored dates are read wrongly.
            _database = new SQLiteConnection(dbFilePath, storeDateTimeAsTicks);
        }

        /// <summary>
        /// Gets the item matching the ID.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id"></param>
        /// <returns></returns>
        public T GetItem<T>(int id) where T : SQLiteTableBase, new()
        {
            // Every member locks the one application context, so all calls through any
            // DataAccessLayer in the process run one at a time. The nested lock taken in
            // QueryRecord is re-entrant, so this does not deadlock.
            lock (runningContext)
            {
                // The table name is taken from the class name of T, so that class's table must
                // carry the same name. The id is an int, so only digits are concatenated into the
                // query.
                string query = "SELECT * FROM " + typeof(T).Name + " WHERE ID = " + id + " COLLATE NOCASE";
                return QueryRecord<T>(query);
            }
        }

        /// <summary>
        /// Gets the item of given key.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public T GetItem<T>(string key) where T : SQLiteTableBase, new()
        {
            lock (runningContext)
            {
                // The key is bound as a parameter, and NOCASE makes the match case-insensitive.
                string query = "SELECT * FROM " + typeof(T).Name + " WHERE key=?  COLLATE NOCASE";
                return QueryRecord<T>(query, key);
            }
        }

        /// <summary>
        /// Gets the all items matching the key.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public IEnumerable<T> GetItems<T>(string key) where T : SQLiteTableBase, new()
        {
            lock (runningContext)
            {
                // Ordering by ID returns matches in insertion order, because IDs are
                // auto-incremented.
                string query = "SELECT * FROM " + typeof(T).Name + " WHERE key=?  COLLATE NOCASE ORDER BY ID";
                return QueryRecords<T>(query, key);
            }
        }

        /// <summary>
        /// Gets all items of type T.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public IEnumerable<T> GetAllItems<T>() where T : SQLiteTableBase, new()
        {
            lock (runningContext)
            {
                string query = "SELECT * FROM " + typeof(T).Name;
                return QueryRecords<T>(query);
            }
        }
        /// <summary>
        /// Save or update the given item
        /// </summary>
        /// <param name="item"></param>
        /// <returns>Returns the item ID on update, the inserted row count on insert, or 0 if failed.</returns>
        public int SaveItem<T>(T item) where T : SQLiteTableBase
        {
            lock (runningContext)
            {
                int retVal = 0;
                try
                {
                    // An ID of 0 marks an item that has never been stored, since the constructor
                    // sets 0. Insert returns the row count, for example 1, not the new ID; read
                    // item.ID afterwards for the ID.
                    if (item.ID != 0)
                    {
                        _database.Update(item);
                        retVal = item.ID;
                    }
                    else
                    {
                        retVal = _database.Insert(item);
                    }
                }
                catch (Exception exp)
                {
                }
                return retVal;
            }
        }

        /// <summary>
        /// Deletes the given item.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id"></param>
        /// <returns></returns>
        public int DeleteItem<T>(int id) where T : SQLiteTableBase, new()
        {
            lock (runningContext)
            {
                // This deletes by primary key and returns the number of rows removed, which is 0
                // when no row has that id.
                return _database.Delete<T>(id);
            }
        }

        /// <summary>
        /// Deletes the given item.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="item"></param>
        /// <returns></returns>
        public int DeleteItem<T>(T item) where T : SQLiteTableBase
        {
            lock (runningContext)
            {
                // This uses the item's primary key value, so an item with an ID of 0 matches no
                // row.
                return _database.Delete(item);
            }
        }

        /// <summary>
        /// Query Records.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sQuery"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public List<T> QueryRecords<T>(String sQuery, params object[] args) where T : SQLiteTableBase, new()
        {
            lock (runningContext)
            {
                return _database.Query<T>(sQuery, args);
            }
        }

        /// <summary>
        /// Query first Record.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sQuery"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public T QueryRecord<T>(String sQuery, params object[] args) where T : SQLiteTableBase, new()
        {
            lock (runningContext)
            {
                List<T> records = _database.Query<T>(sQuery, args);
                // When no row matches, a new T with an ID of 0 is returned instead of null.
                // Callers detect "not found" by checking ID == 0.
                return records.Count > 0 ? records[0] : new T();
            }
        }

        /// <summary>
        /// Query the keys list for a query.
        /// </summary>
        /// <param name="sQuery"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public List<string> QueryKeyList(String sQuery, params object[] args)
        {
            lock (runningContext)
            {
                List<string> keysList = new List<string>();
                // Rows are mapped to the base type, so only the ID and Key columns are read. The
                // query must select a column named Key.
                List<SQLiteTableBase> records = _database.Query<SQLiteTableBase>(sQuery, args);
                foreach (SQLiteTableBase record in records)
                {
                    keysList.Add(record.Key);
                }
                return keysList;
            }
        }

        /// <summary>
        /// Execute a query.
        /// </summary>
        /// <param name="sQuery"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public int Execute(String sQuery, params object[] args)
        {
            lock (runningContext)
            {
                return _database.Execute(sQuery, args);
            }
        }

        /// <summary>
        /// Excute a scaler query & get the scaler value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sQuery"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public T ExecuteScalerValue<T>(String sQuery, params object[] args)
        {
            lock (runningContext)
            {
                // Only the first column of the first result row is returned.
                return _database.ExecuteScalar<T>(sQuery, args);
            }
        }
    }

    /// <summary>
    /// Basic implementaion of table storing all infromation centrally.
    /// </summary>
    public class SQLiteTableBase
    {
        /// <summary>
        /// initializing constructor.
        /// </summary>
        public SQLiteTableBase()
        {
            ID = 0;
        }

        int _id;
        /// <summary>
        /// Item ID.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        string _key;

        /// <summary>
        /// Key.
        /// </summary>
        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }
    }
}
