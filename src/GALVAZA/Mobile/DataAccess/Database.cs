/*
 * Wraps an SQLite connection for the app's model tables: it creates them on construction and
 * offers reads keyed by Id, by group and code, or as filtered, sorted and capped lists. Writes go
 * through AddModels or AddGroupModels, which compare incoming items with the stored rows and sort
 * them into inserts, updates (only where HasUpdate finds a changed property) and deletes, then
 * hand all three to PersistData. Port and Tariff lists are cached in static fields shared by every
 * instance; Reset clears them and can raise OnRepositoryUpdated. Initialize runs its work once per
 * instance: it records the current schema version, starts an asset data update when the stored
 * version is missing or lower, and queues a Reset through the app's UI action queue. Progress is
 * reported through TriggerUpdate, which raises OnRepositoryUpdate from a queued UI action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Content.Res;
using System.Json;
using SQLite;
using GALVAZA.Mobile.Models;
using GALVAZA.Mobile.Extensions;
using System.Diagnostics;


namespace GALVAZA.Mobile.DataAccess
{
    public class Database : SQLiteConnection
    {        
        /// <summary>
        /// Version number the code expects; Initialize compares it with the stored DatabaseVersion
        /// row and raises the stored value to it.
        /// </summary>
        public static int DatabaseVersion = 1;

        public delegate void RepositoryUpdated();
        public event RepositoryUpdated OnRepositoryUpdated;

        /// <summary>
        /// Progress callback: Number of Total steps done, with a text label.
        /// </summary>
        public  delegate void RepositoryUpdate(int Number, int Total, string Text);
        public event RepositoryUpdate OnRepositoryUpdate;

        /// <summary>
        /// Set once Initialize has run, so later Initialize calls do nothing.
        /// </summary>
        private bool _initialized = false;
        public bool Initialized
        {
            get
            {
                return _initialized;
            }
        }

        /// <summary>
        /// Static, so the Port and Tariff caches are shared by every Database instance; null means
        /// not loaded, and Reset sets them back to null.
        /// </summary>
        private static List<Port> _allPortModels = null;
        private static List<Tariff> _allTariffModels = null;


		public Database(String path) : base(path)
		{
            

            // Turns on sqlite-net's timing and SQL trace output for this connection.
            this.TimeExecution = true;
            this.Trace = true;
            Utility.LogInfo("Creating Tables...");
			// CreateTable does not drop an existing table, so calling it on every open keeps the
			// rows already stored.
			this.CreateTable<DatabaseVersion>();
			this.CreateTable<Html>();
			this.CreateTable<MenuAction>();
			this.CreateTable<MenuItem>();
			this.CreateTable<Tariff>();
			this.CreateTable<Term>();
			this.CreateTable<Banner>();
			this.CreateTable<Port>();
            Utility.LogInfo("Creating FINISHED!");
		}

        public void Initialize(Activity activity)
        {
            if (!_initialized)
            {
                // At most one DatabaseVersion row is expected; FirstOrDefault gives null on a
                // fresh database, which counts as an older version.
                DatabaseVersion DbVersion = GALVAZAMobileApplication.App.GALVAZARepository.GetModels<DatabaseVersion>().Values.FirstOrDefault();
                if (DbVersion == null || DbVersion.Version < Database.DatabaseVersion)
                {
                    Utility.LogInfo("****************** New Database Version: " + Database.DatabaseVersion);
                    List<DatabaseVersion> updateDbVersion = new List<DatabaseVersion>();
                    
                    if (DbVersion == null)
                    {
                        DbVersion = new DatabaseVersion() { Version = Database.DatabaseVersion };
                    }
                    else
                    {
                        DbVersion.Version = Database.DatabaseVersion; //Assuming all the updates in the Code have been applied.
                    }
                    updateDbVersion.Add(DbVersion);
                    // Update is true, so an existing version row whose Version changed is written
                    // back through HasUpdate and Update, and a new row is inserted.
                    GALVAZAMobileApplication.App.GALVAZARepository.AddModels<DatabaseVersion>(updateDbVersion, true, new List<DatabaseVersion>(), activity);

                    // The asset data update only runs when the version row was missing or lower,
                    // e.g. stored 0 with DatabaseVersion 1.
                    GALVAZADataUpdate.Update(activity, GALVAZADataUpdate.UpdateType.Asset);
                }
                else
                {
                    Utility.LogInfo("****************** Database Version same: " + DbVersion.Version);
                }

                // Reset runs as a queued UI action, so OnRepositoryUpdated subscribers are called
                // from there rather than from the caller of Initialize.
                GALVAZAMobileApplication.App.AddUIAction(() =>
                    {
                        this.Reset(true);
                    }, activity);

                _initialized = true;
            }
        }

        /// <summary>
        /// Clearing the caches makes the next Port or Tariff GetModels call reread the table;
        /// trigger also notifies subscribers.
        /// </summary>
        public void Reset(bool trigger)
        {
            _allPortModels = null;
            _allTariffModels = null;

            if (trigger)
            {
                this.TriggerUpdated();
            }
        }



        /// <summary>
        /// Looks up one item by code inside a group; default(T) is null here because T is a class,
        /// so a missing code returns null.
        /// </summary>
        public T GetModel<T>(string Group, string Code) where T : class,Models.IModelGrouping, new()
        {
            IDictionary<string, T> models = this.GetModels<T>(Group);
            if (models.ContainsKey(Code))
            {
                return models[Code];
            }
            else
            {
                return default(T);
            }
        }

        public T GetModel<T>(int Id) where T : class, Models.IModelId, new()
        {
            IDictionary<int, T> models = this.GetModels<T>();
            if (models.ContainsKey(Id))
            {
                return models[Id];
            }
            else
            {
                return default(T);
            }
        }

        /// <summary>
        /// SingleOrDefault returns null when nothing matches and throws when more than one item
        /// matches.
        /// </summary>
        public T GetModel<T>(Func<T,bool> WhereFunc) where T : class, Models.IModelId, new()
        {
            IDictionary<int, T> models = this.GetModels<T>();
            return models.Values.Where(WhereFunc).SingleOrDefault();
        }

    

        /// <summary>
        /// Reads every row of the table and keeps those whose GetGroup equals Group, keyed by
        /// GetCode.
        /// </summary>
        public IDictionary<string, T> GetModels<T>(string Group) where T : class, Models.IModelGrouping, new()
        {
            String TypeString = typeof(T).ToString();
            Dictionary<string, IDictionary<string, T>> modelQueryResults = new Dictionary<string, IDictionary<string, T>>();
            if (!modelQueryResults.ContainsKey(Group))
            {
                modelQueryResults[Group] = new Dictionary<string, T>();
                IEnumerable<T> results = this.Table<T>();
                foreach (var result in results)
                {
                    // Group comparison is exact and case-sensitive string equality.
                    if (result.GetGroup() == Group)
                    {
                        // When two rows share a group and code, the duplicate is logged and the
                        // later row replaces the earlier one in the result.
                        if (modelQueryResults[Group].ContainsKey(result.GetCode()))
                        {
                            Utility.LogInfo(TypeString + " ALREADY EXISTS: " + result.GetCode());
                        }

                        modelQueryResults[Group][result.GetCode()] = result;
                    }
                }

                Utility.LogInfo("DB LOOKUP");
            }
            Utility.LogInfo("Retrieved " + modelQueryResults[Group].Count() + " " + TypeString + " for Group " + Group);

            return modelQueryResults[Group];
        }


        /// <summary>
        /// Filters, sorts and caps the cached Port list in memory; a null argument skips that step,
        /// e.g. MaxCount 5 with OrderBy set returns the first five in sorted order.
        /// </summary>
        public List<Port> GetModels(Func<Port, bool> WhereFunc, Func<Port, string> OrderBy, Int32? MaxCount)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            IEnumerable<Port> resultQuery;
            // Null means the cache is unread or was invalidated. An empty list is not null, so it is returned
            // as it is and no read is done.
            if (_allPortModels == null)
            {
                Utility.LogInfo("Reading Data!!!");
                _allPortModels = this.GetAllModelsList<Port>();
            }
            else
            {
                Utility.LogInfo("USING CACHE!!!");
            }
            resultQuery = _allPortModels;

            if (WhereFunc != null)
            {
                resultQuery = resultQuery.Where(WhereFunc);
            }
            if (OrderBy != null)
            {
                resultQuery = resultQuery.OrderBy(OrderBy);
           }
            if (MaxCount != null)
            {
                resultQuery = resultQuery.Take(MaxCount.Value);
            }

            // Where, OrderBy and Take are deferred, so this first timing covers only the cache
            // load; the filtering runs at ToList and is timed as the query time.
            sw.Stop();
            Utility.LogInfo("GetModels RETRIEVAL TIME: " + sw.Elapsed.Milliseconds + "ms");
            sw.Reset();
            sw.Start();
            List<Port> resultList = resultQuery.ToList();
            sw.Stop();
            Utility.LogInfo("GetModels QUERY TIME: " + sw.Elapsed.Milliseconds + "ms");

            return resultList;
        }

        /// <summary>
        /// Same steps as the Port overload, using the static Tariff cache.
        /// </summary>
        public List<Tariff> GetModels(Func<Tariff, bool> WhereFunc, Func<Tariff, string> OrderBy, Int32? MaxCount)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            IEnumerable<Tariff> resultQuery;
            if (_allTariffModels == null)
            {
                Utility.LogInfo("Reading Data!!!");
                _allTariffModels = this.GetAllModelsList<Tariff>();
            }
            else
            {
                Utility.LogInfo("USING CACHE!!!");
            }
            resultQuery = _allTariffModels;

            if (WhereFunc != null)
            {
                resultQuery = resultQuery.Where(WhereFunc);
            }
            if (OrderBy != null)
            {
                resultQuery = resultQuery.OrderBy(OrderBy);
            }
            if (MaxCount != null)
            {
                resultQuery = resultQuery.Take(MaxCount.Value);
            }

            sw.Stop();
            Utility.LogInfo("GetModels RETRIEVAL TIME: " + sw.Elapsed.Milliseconds + "ms");
            sw.Reset();
            sw.Start();
            List<Tariff> resultList = resultQuery.ToList();
            sw.Stop();
            Utility.LogInfo("GetModels QUERY TIME: " + sw.Elapsed.Milliseconds + "ms");

            return resultList;
        }

        /// <summary>
        /// Reads from the table on every call without caching; because WhereFunc is a delegate, the
        /// filter runs in memory over the rows the table enumeration yields.
        /// </summary>
        public List<T> GetModels<T>(Func<T, bool> WhereFunc, Func<T, string> OrderBy, Int32? MaxCount) where T : class, Models.IModelGrouping, new()
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            String TypeString = typeof(T).ToString();
            List<T> resultList;

            IEnumerable<T> resultQuery;

            if (WhereFunc == null)
            {
                resultQuery = this.Table<T>();
            }
            else
            {
                resultQuery = this.Table<T>().Where(WhereFunc);
            }
            if (OrderBy != null)
            {
                resultQuery = resultQuery.OrderBy(OrderBy);
            }
            // Take is applied after OrderBy, so the cap keeps the first items in sorted order.
            if (MaxCount != null)
            {
                resultQuery = resultQuery.Take(MaxCount.Value);
            }

            resultList = resultQuery.ToList();


            sw.Stop();
            Utility.LogInfo("GetModels RETRIEVAL TIME: " + sw.Elapsed.Milliseconds + "ms");

            Utility.LogInfo("Retrieved " + resultList.Count + " " + TypeString);
                       
            return resultList;
        }

        /// <summary>
        /// Builds a fresh Id-keyed dictionary from the whole table on each call; ToDictionary
        /// throws if two rows share an Id.
        /// </summary>
        public IDictionary<int, T> GetModels<T>() where T : class, Models.IModelId, new()
        {
            String TypeString = typeof(T).ToString();
            Utility.LogInfo("GetModels: " + TypeString);
                       
            Dictionary<int, T> modelQueryResults = this.Table<T>().ToDictionary(i => i.Id);

            Utility.LogInfo("DB LOOKUP");
            

            Utility.LogInfo("Retrieved " + modelQueryResults.Count + " " + TypeString + " items");
            return modelQueryResults;
        }

        /// <summary>
        /// Copies every row into a list with no filtering; this feeds the static Port and Tariff
        /// caches.
        /// </summary>
        public List<T> GetAllModelsList<T>() where T : Models.IModelGrouping, new()
        {
            List<T> modelQueryResults = new List<T>();
            IEnumerable<T> results = this.Table<T>();
            foreach (var result in results)
            {
                modelQueryResults.Add(result);

            }
            Utility.LogInfo("Retrieved all " + typeof(T).ToString());

            return modelQueryResults;
        }

        /// <summary>
        /// Groups every row into a two-level map, group then code; a later row with the same group
        /// and code replaces the earlier one.
        /// </summary>
        public IDictionary<string, Dictionary<string, T>> GetAllModels<T>() where T : Models.IModelGrouping, new()
        {
            IDictionary<string, Dictionary<string, T>> modelQueryResults = new Dictionary<string, Dictionary<string, T>>();

            IEnumerable<T> results = this.Table<T>();
            foreach (var result in results)
            {
                if (!modelQueryResults.ContainsKey(result.GetGroup()))
                {
                    modelQueryResults[result.GetGroup()] = new Dictionary<string, T>();
                }


                modelQueryResults[result.GetGroup()][result.GetCode()] = result;

            }
            Utility.LogInfo("Retrieved all " + typeof(T).ToString());

            return modelQueryResults;
        }


        /// <summary>
        /// Items not yet stored are inserted; stored items are updated only when Update is true and
        /// a property differs; RemoveItems that exist are deleted. E.g. one new item, one changed
        /// item and one matched remove item gives 3.
        /// </summary>
        public int AddGroupModels<T>(List<T> Items, Boolean Update, List<T> RemoveItems, Activity ctx) where T : Models.IModelGrouping, new()
        {
            String TypeString = typeof(T).ToString();
            IDictionary<string, Dictionary<string, T>> models = GetAllModels<T>();
            List<T> newItems = new List<T>();
            List<T> updateItems = new List<T>();
            List<T> deleteItems = new List<T>();
            Utility.LogInfo("AddGroupModels: " + TypeString + " " + Items.Count);
            foreach (T item in Items)
            {
                // An item is new when its group is absent or its code is absent within that group.
                if (!models.ContainsKey(item.GetGroup()) || (models.ContainsKey(item.GetGroup()) && !models[item.GetGroup()].ContainsKey(item.GetCode())))
                {
                    newItems.Add(item);                    
                }
                else if (Update) //Update the existing entry
                {
                    if (HasUpdate<T>(item, models[item.GetGroup()][item.GetCode()]))
                    {
                        T existingItem = models[item.GetGroup()][item.GetCode()];
                        // The incoming item takes the stored row's Id so that Update writes over
                        // that row instead of matching nothing.
                        item.Id = existingItem.Id;
                        updateItems.Add(item);
                    }
                }
            }
            foreach (T item in RemoveItems)
            {
                if (models.ContainsKey(item.GetGroup()) && models[item.GetGroup()].ContainsKey(item.GetCode()))
                {
                    // The stored instance is deleted rather than the passed item, so the stored Id
                    // is the one used.
                    deleteItems.Add(models[item.GetGroup()][item.GetCode()]);
                }
            }

            PersistData<T>(newItems, updateItems, deleteItems, ctx);

            return newItems.Count + updateItems.Count + deleteItems.Count;
        }

        /// <summary>
        /// Same sorting as AddGroupModels but matched on Id; stored items with no changed property
        /// are skipped and not counted.
        /// </summary>
        public int AddModels<T>(List<T> Items, Boolean Update, List<T> RemoveItems, Activity ctx) where T : class, Models.IModelId, new()
        {
            String TypeString = typeof(T).ToString();
            Utility.LogInfo("AddModels: " + TypeString);
            int count = 0;
            IDictionary<int, T> models = GetModels<T>();
            List<T> newItems = new List<T>();
            List<T> updateItems = new List<T>();
            List<T> deleteItems = new List<T>();
            foreach (T item in Items)
            {
                count++;
                if (!models.ContainsKey(item.Id)) 
                {
                    //NEW ITEM
                    newItems.Add(item);
                    
                }
                else if (Update)
                {
                    if (HasUpdate<T>(item, models[item.Id])) 
                    {
                        //UPDATE
                        updateItems.Add(item);
                    }
                }

            }
            foreach (T item in RemoveItems)
            {
                if(models.ContainsKey(item.Id))
                {
                    deleteItems.Add(models[item.Id]);
                }
            }

            PersistData<T>(newItems, updateItems, deleteItems, ctx);
         
            return newItems.Count + updateItems.Count + deleteItems.Count;
        }

        /// <summary>
        /// Returns true at the first property that differs between item1 (incoming) and item2
        /// (stored).
        /// </summary>
        public Boolean HasUpdate<T>(T item1, T item2)
        {
            Type[] types = { typeof(T) };
            // GetDynamicPropertyAccess returns property accessors keyed by type name, then by
            // property name.
            var reflectedProperties = types.GetDynamicPropertyAccess()[typeof(T).ToString()]; 
            //check each property
            foreach (string prop in reflectedProperties.Keys)
            {
                object item1Value = reflectedProperties[prop].GetValue(item1, null);
                object item2Value = reflectedProperties[prop].GetValue(item2, null);

                // Id, byte arrays and properties that are null in item1 are never compared, so a
                // null incoming value never counts as a change, e.g. Name null against stored "X"
                // gives no update.
                if (prop != "Id" && !(item1Value is byte[]) && item1Value != null)
                {
                    // Equals on the boxed values compares strings and numbers by value.
                    if (!item1Value.Equals(item2Value))
                    {
                        Utility.LogInfo(item1Value + " != " + item2Value);
                        return true;
                    }

                }

            }
            return false;            
        }

        public int GetDataCount<T>() where T : new()
        {
            return this.Table<T>().Count();
        }

        /// <summary>
        /// Applies inserts first, in one InsertAll call, then updates one row at a time, then
        /// deletes.
        /// </summary>
        private void PersistData<T>(List<T> Inserts, List<T> Updates, List<T> Deletes, Activity ctx)
        {
            Utility.LogInfo("Persisting " + (Inserts.Count + Updates.Count) + " records...");
            this.InsertAll(Inserts);

            foreach (T update in Updates)
            {
                this.Update(update);
            }

            if (Deletes != null)
            {
                foreach (T delete in Deletes)
                {
                    this.Delete(delete);
                }
            }
        }
        public void TriggerUpdated()
        {
            // The event is null when nothing has subscribed, so it is raised only when there is a
            // subscriber.
            if (OnRepositoryUpdated != null)
            {
                OnRepositoryUpdated();
            }
        }

        /// <summary>
        /// Logs the progress step, then queues the private overload through the app's UI action
        /// queue so OnRepositoryUpdate is raised from there.
        /// </summary>
        public void TriggerUpdate(int Number, int Total, string Text, Activity ctx)
        {
            Utility.LogInfo(string.Format("TriggerUpdate {0} - {1} of {2}", Text, Number, Total));
            GALVAZAMobileApplication.App.AddUIAction(() =>
            {
                TriggerUpdate(Number, Total, Text); //Do this again, to make sure it is triggered on the UI thread
            }, ctx);
        }

        private void TriggerUpdate(int Number, int Total, string Text)
        {      

            if (OnRepositoryUpdate != null)
            {
                OnRepositoryUpdate(Number, Total, Text);
            }
        }       
    }
}
