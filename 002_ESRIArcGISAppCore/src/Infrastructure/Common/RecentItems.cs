/*
 * Keeps, for each key, a list of recently used portal items: the id strings live in the static
 * SerializableDictionary under that key, and an observable list holds view models built from them.
 * InstanceFor returns one shared instance per key, and creating one starts a load right away.
 * LoadItems refreshes every stored id at once, drops ids that fail, and places the rest in stored
 * order. MakeRecent moves an item to the front and caps the list at MaxCount. A semaphore lets
 * only one load or clear run at a time per instance, and loading does nothing until
 * SerializableDictionary has been assigned.
 */
namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Threading;
    using System.Threading.Tasks;
    using ESRI.ArcGIS.Client.Geometry;
    using ESRI.ArcGIS.Client.Portal;
    using ESRI.ArcGIS.AppCore.ContentBrowser;
    using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

    /// <summary>
    /// Data contract for one locator suggestion; each property maps to the lowercase JSON key in
    /// its DataMember name.
    /// </summary>
    [DataContract]
    public class Suggestion
    {
        [DataMember(Name = "text")]
        public string Text { get; set; }
        [DataMember(Name = "magicKey")]
        public string MagicKey { get; set; }
        [DataMember(Name = "isCollection")]
        public bool IsCollection { get; set; }
    }
    [DataContract]
    public sealed class LocatorSuggestResult
    {
        /// <summary>
        /// The setter is internal, so outside code can read the suggestions but not replace them.
        /// </summary>
        [DataMember(Name = "suggestions")]
        public Suggestion[] Suggestions { get; internal set; }
    }

    public sealed class LocatorTaskSuggestResult
    {
        public LocatorSuggestResult Result { get; private set; }
        internal LocatorTaskSuggestResult(LocatorSuggestResult result)
        {
            Result = result;
        }
    }

    public sealed class LocatorSuggestParameters
    {
        public string Text { get; set; }
        public string SourceCountry { get; set; }
        public MapPoint Location { get; set; }
        public Envelope SearchExtent { get; set; }
        public double Distance { get; set; }
    }

    class RecentItems : Observable
    {
        /// <summary>
        /// Cap on stored ids per key; once the count reaches it, MakeRecent drops the last entry
        /// before inserting at the front.
        /// </summary>
        const int MaxCount = 12;

        /// <summary>
        /// Initial count 1, so LoadItems and Clear on the same instance wait for each other.
        /// </summary>
        private readonly SemaphoreSlim _loadingLock = new SemaphoreSlim(1);

        public const string RecentMaps = "RecentMaps";
        public const string RecentOperationViews = "RecentOperationViews";
        public const string RecentFeatureServices = "RecentFeatureServices";
        public const string RecentGeocodingServices = "RecentGeocodingServices";
        public const string RecentAddIns = "RecentAddIns";
        public const string RecentGeometryServices = "RecentGeometryServices";
        public const string RecentNetworkAnalysisServices = "RecentNetworkAnalysisServices";
        public const string RecentGeoprocessingServices = "RecentGeoprocessingServices";

        /// <summary>
        /// One instance per key for the whole process; InstanceFor locks this dictionary while it
        /// looks up or adds an entry.
        /// </summary>
        private static readonly Dictionary<string, RecentItems> RecentItemsInstances = new Dictionary<string, RecentItems>();

        private readonly ObservableCollection<PortalItemViewModel> _items;

        private readonly ReadOnlyObservableCollection<PortalItemViewModel> _readOnlyItems;

        /// <summary>
        /// Ordered view models for the load in progress; DownloadItem uses their positions to place
        /// each finished item, and it is null whenever no load holds the lock.
        /// </summary>
        private List<PortalItemViewModel> _itemsBeingLoaded;

        public static RecentItems InstanceFor(string key)
        {
            lock (RecentItemsInstances)
            {
                RecentItems instance;

                if (!RecentItemsInstances.TryGetValue(key, out instance))
                {
                    instance = new RecentItems(key);
                    RecentItemsInstances[key] = instance;
                }

                return instance;
            }
        }

        public static async Task Reset()
        {
            // Rebuilds every existing instance from the current ids, with all instances loading
            // concurrently.
            await Task.WhenAll(RecentItemsInstances.Values.Select(next => next.LoadItems(true)));
        }

        /// <summary>
        /// These should not be persisted as <see cref="PortalItemViewModel"/>
        /// do not serialize properly
        /// </summary>
        public static SerializableDictionary<string, StringCollection> SerializableDictionary { get; set; }

        private RecentItems(string key)
        {
            Key = key;
            _items = new ObservableCollection<PortalItemViewModel>();
            _readOnlyItems = new ReadOnlyObservableCollection<PortalItemViewModel>(_items);
            // The constructor cannot await, so the load runs on its own and Items fills as
            // downloads finish.
            LoadItemsAsync();
        }

        private async void LoadItemsAsync()
        {
            await LoadItems();
        }

        public ReadOnlyObservableCollection<PortalItemViewModel> Items { get { return _readOnlyItems; } }

        public string Key { get; private set; }

        private bool IsLoaded { get; set; }

        public async Task Refresh()
        {
            await Task.WhenAll(Items.Select(item => item.Refresh()));
        }
        public async Task LoadItems(bool reset = false)
        {
            await _loadingLock.WaitAsync();

            try
            {
                // IsLoaded is set before the null check, so if SerializableDictionary is still
                // null the first load does nothing and later calls only reload when reset is true.
                if (reset || !IsLoaded)
                {
                    IsLoaded = true;
                    
                    if (SerializableDictionary != null && ItemIds != null )
                    {
                        _items.Clear();

                        _itemsBeingLoaded = new List<PortalItemViewModel>();
                        foreach (var id in ItemIds)
                        {
                            _itemsBeingLoaded.Add(new PortalItemViewModel(new ArcGISPortalItem(Portal.Instance)
                            {
                                Id = id
                            }));
                        }

                        var list = new List<PortalItemViewModel>(_itemsBeingLoaded);
                        // Downloads run concurrently and may finish in any order; the lock is held
                        // until all of them complete.
                        await Task.WhenAll(list.Select(next => DownloadItem(next)));
                    }
                }
            }
            finally
            {
                // Clears the shared list before the lock is released, so a load or clear that
                // starts next keeps its own list.
                if (_itemsBeingLoaded != null)
                {
                    _itemsBeingLoaded.Clear();
                }

                _itemsBeingLoaded = null;
                _loadingLock.Release();
            }
        }

        public async Task Clear()
        {
            await _loadingLock.WaitAsync();

            try
            {
                // The ItemIds getter adds an empty collection if the key is missing, so after
                // Clear the key maps to an empty collection.
                ItemIds.Clear();
                _items.Clear();
            }
            finally
            {
                if (_itemsBeingLoaded != null)
                {
                    _itemsBeingLoaded.Clear();
                }

                _itemsBeingLoaded = null;
                _loadingLock.Release();
            }
        }

        public static async Task ClearAll()
        {
            foreach (var recentItem in RecentItemsInstances.Values)
                await recentItem.Clear();

            // Runs after every instance is cleared; the instances stay in RecentItemsInstances and
            // keep their keys.
            SerializableDictionary.Clear();
        }

        /// <summary>
        /// Creates and stores an empty collection on first access for this key; reading it while
        /// SerializableDictionary is null throws a NullReferenceException.
        /// </summary>
        private StringCollection ItemIds
        {
            get
            {
                if (!SerializableDictionary.ContainsKey(Key))
                {
                    SerializableDictionary.Add(Key, new StringCollection());
                }

                return SerializableDictionary[Key];
            }
        }

        private async Task DownloadItem(PortalItemViewModel item)
        {
            var success = false;

            // Any exception from Refresh is treated the same as a false result.
            try
            {
                success = await item.Refresh();
            }
            catch
            {
            }

            if (false == success)
            {
                // Removing the id from the stored collection means the next load does not request
                // it again.
                ItemIds.Remove(item.Id);
            }
            else
            {
                // Put the item in the list where the previous downloads could not be
                // so that "recent" order is preserved

                var indexOfItem = _itemsBeingLoaded.IndexOf(item);

                // Example with ids A, B, C loaded in that order: C finishes first into an empty
                // list, giving [C]; A (position 0) stops at C (position 2), giving [A, C]; B
                // (position 1) passes A and stops at C, giving [A, B, C].
                var index = 0;
                foreach (var existingItem in _items)
                {
                    if (_itemsBeingLoaded.IndexOf(existingItem) >= indexOfItem)
                    {
                        break;
                    }
                    index++;
                }
                _items.Insert(index, item);
            }
        }

        public async Task MakeRecent(PortalItemViewModel item)
        {
            await LoadItems();

            if (ItemIds == null)
                return;
            
            // IndexOf returns -1 when the id is not stored yet.
            var index = ItemIds.IndexOf(item.Id);

            if (index == 0)
                return;

            // Removes the same position from both lists, which relies on _items following the
            // order of ItemIds.
            if (index > 0)
            {
                ItemIds.RemoveAt(index);
                _items.RemoveAt(index);
            }

            // At 12 entries the one at position 11 is dropped, so the insert below keeps the count
            // at 12.
            if (ItemIds.Count == MaxCount)
            {
                ItemIds.RemoveAt(MaxCount - 1);
                _items.RemoveAt(MaxCount - 1);
            }

            // The newest entry goes first in both lists so that they stay aligned.
            ItemIds.Insert(0, item.Id);
            _items.Insert(0, item);
        }
    }
}
