/*
 * Manages Operations Dashboard add-ins on disk and exposes them to MEF. Each installed add-in
 * lives in a folder named by its id under InstallFolder. When the container is first needed, those
 * folders are copied into a per-process temp cache, and the container is given the application
 * base directory, the cache and an optional addinpath command-line folder. Install downloads
 * portal application items as zips, extracts them and, when loading, copies them to the cache and
 * registers that copy with the container. DownloadUpdates replaces outdated or deleted add-ins,
 * and Remove drops the matching catalog and deletes the install folder. The container and cache
 * path are lazily created static state shared by all these methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.Client.Portal;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    internal static class AddInHelper
    {
        private static CompositionContainer _container;
        private static string _cacheFolder;

        /// <summary>
        /// Returns the lowercased name of the folder holding the extension's assembly, but only
        /// when that folder sits directly inside CacheFolder, compared case-insensitively;
        /// otherwise it returns null. For example, an assembly at &lt;cache&gt;\Abc12\x.dll gives
        /// "abc12".
        /// </summary>
        internal static string FindAddInId(object extension)
        {
            string location = extension.GetType().Assembly.Location;
            DirectoryInfo parentDirectory = Directory.GetParent(location);

            DirectoryInfo cachedAddInsDirectory = new DirectoryInfo(CacheFolder);
            if (parentDirectory.Parent.FullName.ToUpperInvariant() != cachedAddInsDirectory.FullName.ToUpperInvariant())
                return null;

            return parentDirectory.Name.ToLower();
        }

        /// <summary>
        /// The returned flag is set to true when a portal item or its add-in info cannot be found,
        /// or a downloaded zip fails to install; a failed download leaves it unchanged.
        /// </summary>
        internal static async Task<bool> Install(string[] addInIds, bool load = true)
        {
            bool result = false;
            foreach (string id in addInIds)
            {
                // Ids that already have an install folder are skipped, so repeated calls do not
                // download again.
                if (Directory.Exists(InstallFolder + "\\" + id))
                    continue;

                // Ids ending in .json are never downloaded; in debug mode the flag reflects
                // whether debug add-in info was not found, otherwise it is set to true.
                if (id.ToLower().EndsWith(".json"))
                {
                    if (CrossPlatformAddInHelper.IsDebugMode)
                    {
                        result = !(await CrossPlatformAddInHelper.FindDebugAddinInfo(id));
                    }
                    else
                        result = true;
                    continue;
                }

                //Download and install from AGO
                var portalAddinItem = await AppCore.Infrastructure.Portal.GetItem(id.ToLower());
                // A missing portal item ends the loop at once with true, so later ids in the array
                // are not processed.
                if (portalAddinItem == null)
                    return true;

                if (portalAddinItem.Type == ItemType.Application)
                {
                    // GetTempFileName returns a path ending in .tmp; cutting the last four
                    // characters and adding .zip turns, say, tmpAB12.tmp into tmpAB12.zip.
                    string tempFilePath = Path.GetTempFileName();
                    tempFilePath = tempFilePath.Remove(tempFilePath.Length - 4, 4);
                    tempFilePath = tempFilePath + ".zip";
                    bool downloaded = await AppCore.Infrastructure.Portal.DownloadItem(id.ToLower(), tempFilePath);
                    if (downloaded)
                    {
                        if (!Install(tempFilePath, id, load))
                            result = true;
                    }
                    continue;
                }

                // Items of other types are resolved through FindAddinInfo instead of being
                // extracted here.
                var addinInfo = await CrossPlatformAddInHelper.FindAddinInfo(portalAddinItem, false);
                if (addinInfo == null)
                    result = true;
            }

            return result;
        }

        /// <summary>
        /// Extracts the zip into InstallFolder\addInId and, when load is set, copies that folder
        /// into the cache and registers the copy with the container. It returns false if the zip is
        /// missing or registration throws; in that case Remove deletes the fresh install folder.
        /// </summary>
        private static bool Install(string zipFilePath, string addInId, bool load)
        {
            if (!File.Exists(zipFilePath))
                return false;

            var installDirectory = Directory.CreateDirectory(InstallFolder + "\\" + addInId);
            ZipFile.ExtractToDirectory(zipFilePath, installDirectory.FullName);

            if (!load)
                return true;

            string cacheOutputFolder = CacheFolder + "\\" + addInId;
            // An existing cache copy is kept as is, because CopyFilesRecursively never overwrites
            // files.
            if (!Directory.Exists(cacheOutputFolder))
            {
                var cacheOutput = Directory.CreateDirectory(cacheOutputFolder);
                CopyFilesRecursively(installDirectory, cacheOutput);
            }

            try
            {
                CompositionContainer.AddDirectory(cacheOutputFolder, false);
            }
            catch (Exception)
            {
                Remove(addInId);
                return false;
            }
            return true;
        }

        /// <summary>
        /// This is rebuilt on every read, as &lt;Personal
        /// folder&gt;\ArcGIS\AddIns\OperationsDashboard; each subfolder name is an add-in id.
        /// </summary>
        public static string InstallFolder
        {
            get
            {
                string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                return folderPath + "\\ArcGIS\\AddIns\\OperationsDashboard";
            }
        }

        /// <summary>
        /// The folder is created once per process with a random name under the temp path. Loaded
        /// assemblies therefore come from these copies, not from the install folders that Remove
        /// and DownloadUpdates delete.
        /// </summary>
        public static string CacheFolder
        {
            get
            {
                if (_cacheFolder == null)
                {
                    _cacheFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    Directory.CreateDirectory(_cacheFolder);
                }
                return _cacheFolder;
            }
        }

        public static CompositionContainer CompositionContainer
        {
            get
            {
                if (_container == null)
                {
                    InitCache();
                }
                return _container;
            }
        }

        public static async Task InitializeCache()
        {
            await Task.Run(() =>
            {
                InitCache();
            });
        }

        /// <summary>
        /// Ensures the install folder exists, copies each installed add-in into a same-named cache
        /// subfolder, and only then builds the container, so the cache is full before it is
        /// scanned.
        /// </summary>
        private static void InitCache()
        {
            if (!Directory.Exists(InstallFolder))
            {
                Directory.CreateDirectory(InstallFolder);
            }

            DirectoryInfo cache = new DirectoryInfo(CacheFolder);
            foreach (string directory in Directory.EnumerateDirectories(InstallFolder))
            {
                DirectoryInfo pluginDirectory = new DirectoryInfo(directory);
                CopyFilesRecursively(pluginDirectory, cache.CreateSubdirectory(pluginDirectory.Name));
            }

            // An empty AggregateCatalog is used here because Remove later casts the container's
            // Catalog to that type.
            _container = new CompositionContainer(new AggregateCatalog(), new ExportProvider[] { });
            _container.AddDirectory(AppDomain.CurrentDomain.BaseDirectory, false);
            _container.AddDirectory(CacheFolder, true);
            var customAddinPath = Util.GetCommandLineOption("addinpath");
            if (customAddinPath != null && Directory.Exists(customAddinPath))
                _container.AddDirectory(customAddinPath, true);
        }

        /// <summary>
        /// Checks each installed folder against the portal by its lowercased name. It deletes the
        /// folder when the item is gone, and reinstalls it without loading when the item changed
        /// after the folder was created. New files reach the container only when InitCache next
        /// fills the cache.
        /// </summary>
        public static async Task DownloadUpdates()
        {
            if (!Directory.Exists(InstallFolder))
                return;

            var directories = Directory.EnumerateDirectories(InstallFolder);
            foreach (string directory in directories)
            {
                var dir = new DirectoryInfo(directory);
                var addinItem = await AppCore.Infrastructure.Portal.GetItem(dir.Name.ToLower());

                if (addinItem == null)
                {
                    Directory.Delete(dir.FullName, true);
                    continue;
                }

                // An item modified at or before the folder's UTC creation time counts as current.
                if (addinItem.ModificationDate <= dir.CreationTimeUtc)
                    continue;

                Directory.Delete(dir.FullName, true);
                await Install(new[] { addinItem.Id }, false);
            }
        }

        /// <summary>
        /// Recreates subfolders before copying files; CopyTo without overwrite throws if a target
        /// file already exists.
        /// </summary>
        private static void CopyFilesRecursively(DirectoryInfo source, DirectoryInfo target)
        {
            foreach (DirectoryInfo dir in source.GetDirectories())
                CopyFilesRecursively(dir, target.CreateSubdirectory(dir.Name));
            foreach (FileInfo file in source.GetFiles())
                file.CopyTo(Path.Combine(target.FullName, file.Name));
        }


        /// <summary>
        /// Removes each installed add-in by passing its folder name to Remove as the id.
        /// </summary>
        public static void RemoveAll()
        {
            if (!Directory.Exists(InstallFolder))
                return;

            var directories = Directory.EnumerateDirectories(InstallFolder);
            foreach (string directory in directories)
            {
                var dir = new DirectoryInfo(directory);
                var addInId = dir.Name;
                Remove(addInId);
            }
        }

        /// <summary>
        /// Finds the first directory catalog whose last folder name equals addInId, ignoring case,
        /// and removes it from the aggregate. It then deletes the install folder, returning true
        /// only if that deletion succeeds; the cache copy is not deleted.
        /// </summary>
        public static bool Remove(string addInId)
        {
            // Before the add-ins are loaded there is no container: only the folder is deleted.
            var catalog = _container != null ? _container.Catalog as AggregateCatalog : new AggregateCatalog();
            DirectoryCatalog refCatalog = null;
            foreach (var cat in catalog.Catalogs)
            {
                var dirCatalog = cat as DirectoryCatalog;
                if (dirCatalog != null)
                {
                    var directory = new DirectoryInfo(dirCatalog.FullPath);
                    if (String.Compare(directory.Name, addInId, true) == 0)
                    {
                        refCatalog = dirCatalog;
                        break;
                    }
                }
            }

            if (refCatalog != null)
                catalog.Catalogs.Remove(refCatalog);

            try
            {
                Directory.Delete(InstallFolder + "\\" + addInId, true);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Checks only that the install folder exists, not whether the add-in is loaded.
        /// </summary>
        internal static bool IsInstalled(string addInId)
        {
            return Directory.Exists(InstallFolder + "\\" + addInId);
        }
    }
}
