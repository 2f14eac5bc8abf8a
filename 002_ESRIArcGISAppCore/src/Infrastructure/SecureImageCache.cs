using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace ESRI.ArcGIS.AppCore.Infrastructure
{
    /// <summary>
    /// Specifies a secure image cache
    /// </summary>
    public sealed class SecureImageCache
    {
        /// <summary>
        /// Single shared instance; the key-to-path map is static and not synchronised, so calls are
        /// expected from one thread.
        /// </summary>
        private static readonly SecureImageCache _dataCacheController = new SecureImageCache();
        private static Dictionary<string, string> _cachedFiles = new Dictionary<string, string>();

        private SecureImageCache() { }

        /// <summary>
        /// Getter of DataCacheController instance
        /// </summary>
        public static SecureImageCache Instance
        {
            get
            {
                return _dataCacheController;
            }
        }

        /// <summary>
        /// asynchronous operator to add cache data
        /// </summary>
        /// <param name="key">the key of cache data which it's can not null</param>
        /// <param name="data">the cached data of bytes</param>
        public void Add(String key, byte[] data)
        {
            // Each entry gets a new GUID file name in the Internet cache folder, so keys never map
            // to the same file.
            var guid = Guid.NewGuid();
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache), guid.ToString());
            // The key is recorded before the file is written; an existing entry for the key is
            // replaced and its file deleted, and the write completes before Add returns.
            string oldPath;
            if (_cachedFiles.TryGetValue(key, out oldPath) && File.Exists(oldPath))
                File.Delete(oldPath);
            _cachedFiles[key] = path;
            using (FileStream targetstream = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.Write))
            {
                targetstream.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// asynchronous opeartor to find cache data by key
        /// </summary>
        /// <param name="key">the key of cache data</param>
        /// <returns>the cached data</returns>
        public async Task<byte[]> Get(String key)
        {
            // Throws KeyNotFoundException for an unknown key; call ContainsKey first. A single
            // ReadAsync is assumed to fill the whole buffer.
            using (FileStream targetstream = File.Open(_cachedFiles[key], FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var buffer = new byte[targetstream.Length];
                await targetstream.ReadAsync(buffer, 0, buffer.Length);
                return buffer;
            }
        }

        /// <summary>
        /// remove cache by key
        /// </summary>
        /// <param name="key">the key of cache data which it's can not null</param>
        public void Remove(String key)
        {
            // Throws for an unknown key; the file is deleted before the map entry is removed.
            File.Delete(_cachedFiles[key]);
            _cachedFiles.Remove(key);
        }

        /// <summary>
        /// clear all cache data
        /// </summary>
        public void Clear()
        {
            foreach (String path in _cachedFiles.Values)
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            _cachedFiles.Clear();
        }

        /// <summary>
        /// judge whether cache source has specific cache by key
        /// </summary>
        /// <param name="key">the key of cache data</param>
        /// <returns>true if cache source had the specific cache by given key,otherwise will return false</returns>
        public bool ContainsKey(string key)
        {
            // Drops entries whose file has been deleted externally, so a true result means the
            // file exists at this moment.
            if (_cachedFiles.ContainsKey(key) && (!File.Exists(_cachedFiles[key])))
            {
                _cachedFiles.Remove(key);
            }
            return _cachedFiles.ContainsKey(key);
        }
    }
}
