/*
 * Keeps a static cache of add-in descriptions (widgets, map tools, feature actions). Entries are
 * keyed by portal item id, or by config path for debug entries. InitializeCache clears the cache
 * and loads every organization extension item through FindAddinInfo. When debug options are given,
 * it also unpacks the debugger package and resolves or starts a debug server with
 * StartDebugServer. LoadDebugExtensions then walks the debug folder and passes each JSON path to
 * FindDebugAddinInfo, which fetches it from that server. Debug entries live in the same dictionary
 * and are told apart by IsLocalItem, so RefreshDebugItemsInCache can drop and reload only them.
 */
using ESRI.ArcGIS.AppCore.Widgets.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;

using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Portal;
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    public static class CrossPlatformAddInHelper
    {
        /// <summary>
        /// Keys are portal item ids, or for debug entries the server-relative config path such as
        /// "/w/manifest.json"; every lookup and listing method reads this one dictionary.
        /// </summary>
        private static Dictionary<string, AddinInfo> _availableAddins = new Dictionary<string, AddinInfo>();
        /// <summary>
        /// An item from another organization is accepted only when its lower-cased URL host ends
        /// with one of these suffixes.
        /// </summary>
        private static string[] _whitelistedDomains = new string[] { ".esri.com", ".arcgis.com" };
        private static LocalWebServer _localWebServer;

        #region Public Properties
        /// <summary>
        /// Both values must be set; LoadDebugExtensions nulls DebugExtensionsPath when the folder
        /// is missing, and ClearCache nulls DebugServerUrl, either of which turns this false.
        /// </summary>
        public static bool IsDebugMode => DebugServerUrl!=null && DebugExtensionsPath !=null;

        /// <summary>
        /// Stored without a trailing slash so FindDebugAddinInfo can append paths that begin with
        /// "/".
        /// </summary>
        public static string DebugServerUrl { get; private set; }
        internal static string DebugExtensionsPath { get; private set; }
        /// <summary>
        /// Set only when the devtools folder exists after the unpack step, and cleared by
        /// ClearCache.
        /// </summary>
        internal static string HtmlDebuggerPath { get; private set; }
        #endregion

        #region Private/Internal Methods
        /// <summary>
        /// Matching entries are first copied into a list so the dictionary is not changed while it
        /// is being enumerated. Debug configs are reloaded in refresh mode, which suppresses the
        /// invalid-path dialog. Users who are neither admins nor publishers are left with no debug
        /// entries.
        /// </summary>
        internal static void RefreshDebugItemsInCache()
        {
            var debugItems = _availableAddins.Where(pair => pair.Value.IsLocalItem).ToList();
            foreach (var pair in debugItems)
            {
                _availableAddins.Remove(pair.Key);
            }
            if (Portal.Instance!=null && (Portal.Instance.CurrentUser.Role == UserRole.OrganizationAdmin || Portal.Instance.CurrentUser.Role == UserRole.OrganizationPublisher))
            {
                LoadDebugExtensions(true);
            }
        }

        /// <summary>
        /// The search is restricted to the signed-in user's organization and the extension item
        /// type, with one result per page. A null return makes FindAddinInfo fall back to the
        /// domain check.
        /// </summary>
        private static async Task<PortalItemViewModel> GetPortalItemByOrg(string itemId)
        {
            String search = string.Format("id:{0} AND orgid:{1} AND type:\"operations dashboard extension\"", itemId, Portal.Instance.ArcGISPortalInfo.Id);

            var result = await Portal.SearchItemsTaskAsync(Portal.Instance, search, QuerySortField.views, QuerySortOrder.Descending, 1, 1);
            if (result != null && result.Results != null)
            {
                var foundItem = result.Results.FirstOrDefault();
                return foundItem != null ? new PortalItemViewModel(result.Results.FirstOrDefault()) : null;
            }

            return null;
        }

        internal static async Task InitializeCache(string debugOptions = null)
        {
            // Clearing first also resets the debug URLs and stops any earlier local server, so a
            // repeated call starts from scratch.
            ClearCache();
            // Load registered extensions
            if (Portal.Instance != null && Portal.Instance.CurrentUser.Role.HasValue &&
                (Portal.Instance.CurrentUser.Role.Value == UserRole.OrganizationAdmin ||
                 Portal.Instance.CurrentUser.Role.Value == UserRole.OrganizationPublisher))
            {
                try
                {
                    String search = string.Format("orgid:{0} AND type:\"operations dashboard extension\"",
                        Portal.Instance.ArcGISPortalInfo.Id);

                    // Requests up to 1000 items starting at 1, most viewed first; items beyond
                    // that are not loaded. Each one goes through FindAddinInfo with isFromOrg
                    // true, so it is cached as editable without the domain check.
                    var result = await Portal.SearchItemsTaskAsync(Portal.Instance, search,
                        QuerySortField.views, QuerySortOrder.Descending, 1000, 1);

                    if (result == null || result.Results == null)
                    {
                        // Returning here also skips all debug setup.
                        return;
                    }

                    foreach (var item in result.Results)
                    {
                        await FindAddinInfo(item, true);
                    }

                    if (debugOptions != null)
                    {
                        try
                        {
                            var codeBaseLocation = Assembly.GetExecutingAssembly().Location;
                            codeBaseLocation = Path.GetDirectoryName(codeBaseLocation);

                            string devDebugPath = $@"{codeBaseLocation}\devtools";
                            string introPackage = $@"{codeBaseLocation}\debugger1.0.zip";

                            // Extracts again when the devtools folder is missing or the zip is at
                            // least as new as the folder. The old folder is deleted first because
                            // ZipFile.ExtractToDirectory throws when a target file already exists.
                            if (!Directory.Exists(devDebugPath) || File.GetLastWriteTime(introPackage) >= Directory.GetLastWriteTime(devDebugPath))
                            {
                                // Delete the folders with files
                                if (Directory.Exists(devDebugPath))
                                {
                                    Directory.Delete(devDebugPath, true);
                                }
                                // extract to unpackage folder

                                ZipFile.ExtractToDirectory(introPackage, codeBaseLocation);
                            }

                            if (Directory.Exists(devDebugPath))
                            {
                                HtmlDebuggerPath = $"http://127.0.0.1:{AppSettings.Current.DebuggerPort}";
                            }
                        }
                        catch { }


                        // Errors from the unpack step above are swallowed, so they never block the
                        // debug server or the debug configs.
                        bool debugServerStarted = await StartDebugServer(debugOptions);
                        if (debugServerStarted)
                        {
                            // load devmode extensions
                            LoadDebugExtensions();
                        }
                    }
                }
                catch { }
            }
        }

        private async static Task<bool> StartDebugServer(string debugOptions)
        {
            if (string.IsNullOrEmpty(debugOptions))
            {
                return false;
            }

            string[] args = debugOptions.Trim().Split(',');
            if (args == null)
            {
                return false;
            }
            if (args.Length == 1)
            {
                // new Uri throws on text it cannot parse; InitializeCache's outer catch absorbs
                // that.
                Uri uri = new Uri(args[0]);

                if (!uri.IsFile && !Directory.Exists(uri.OriginalString))
                {
                    return false;
                }
                // The original string is kept, not the URI form, so Directory.Exists and the file
                // enumeration work on the text as typed.
                DebugExtensionsPath = uri.OriginalString;
                _localWebServer = new LocalWebServer(args[0]);
                try
                {
                    await _localWebServer.Start();
                }
                catch
                {
                    DialogManager.ShowMessageBox("Unable to start local web server", "DevMode", MessageBoxButton.OK);
                    return false;
                }

                DebugServerUrl = _localWebServer.Url;
            }
            else
            {
                // Whichever argument starts with "http" (any case) is taken as the server, and the
                // other as the folder; arguments after the second are ignored.
                if (args[0].ToLower().StartsWith("http"))
                {
                    DebugServerUrl = args[0];
                    DebugExtensionsPath = args[1];
                }
                else
                {
                    DebugServerUrl = args[1];
                    DebugExtensionsPath = args[0];
                }
            }
            DebugServerUrl = DebugServerUrl.TrimEnd('/');
            return true;
        }

        /// <summary>
        /// This method is async void, so callers continue before the files are fetched and the
        /// debug entries appear in the cache later.
        /// </summary>
        private async static void LoadDebugExtensions(bool refresh = false)
        {
            if (!Directory.Exists(DebugExtensionsPath))
            {
                DebugExtensionsPath = null;
                if (!refresh)
                {
                    DialogManager.ShowMessageBox(StringResources.InvalidStartupParam, StringResources.InvalidStartupParamTitle, MessageBoxButton.OK);
                }
                return;
            }
            var allConfigFiles =
            Directory.EnumerateFiles(DebugExtensionsPath, "*.json", SearchOption.AllDirectories);
            foreach (var config in allConfigFiles)
            {
                // Turns each absolute file into a server path. With folder "C:\ext" and file
                // "C:\ext\w\manifest.json", the result is "/w/manifest.json". That string is both
                // the cache key and the suffix appended to DebugServerUrl.
                string localPath = @"/" + config.Replace(DebugExtensionsPath, string.Empty).Replace('\\', '/').TrimStart('/');
                await FindDebugAddinInfo(localPath);
            }
        }

        internal static IEnumerable<WidgetAddinInfo> FindWidgetAddinInfos()
        {
            // Read-only entries, which came from other organizations, are left out of this listing
            // and the two below.
            return _availableAddins.Values.OfType<WidgetAddinInfo>().Where(item => !item.IsReadOnly);
        }

        internal static IEnumerable<MapToolAddinInfo> FindMapToolAddinInfos()
        {
            return _availableAddins.Values.OfType<MapToolAddinInfo>().Where(item => !item.IsReadOnly);
        }

        internal static IEnumerable<FeatureActionAddinInfo> FindFeatureActionAddinInfos()
        {
            return _availableAddins.Values.OfType<FeatureActionAddinInfo>().Where(item => !item.IsReadOnly);
        }

        internal static T GetAddinInfo<T>(string addinId) where T : AddinInfo
        {
            if (string.IsNullOrEmpty(addinId) || !_availableAddins.ContainsKey(addinId))
            {
                // Missing ids give default, and so does any exception from the conversion below,
                // instead of throwing.
                return default(T);
            }
            try
            {
                return (T)Convert.ChangeType(_availableAddins[addinId], typeof(T));
            }
            catch { }
            return default(T);
        }

        internal static AddinInfo FindAddinInfoFromCache(string itemId)
        {
            // Looks in the cache only; unlike FindAddinInfo(string), this never queries the
            // portal.
            if (_availableAddins.ContainsKey(itemId))
            {
                return _availableAddins[itemId];
            }
            return null;
        }

        internal static async Task<AddinInfo> FindAddinInfo(string itemId)
        {
            if (_availableAddins.ContainsKey(itemId))
            {
                return _availableAddins[itemId];
            }
            // The id is lower-cased for the fetch, and the overload then caches the item under the
            // item's own Id.
            var item = await Portal.GetItem(itemId.ToLower());
            return await FindAddinInfo(item);
        }

        /// <summary>
        /// Items found in the org search are trusted as editable. For any other item, a copy in the
        /// user's organization is preferred, and failing that it must pass the domain suffix check.
        /// After its data is downloaded, the item's type keywords decide which add-in class to
        /// parse.
        /// </summary>
        internal static async Task<AddinInfo> FindAddinInfo(ArcGISPortalItem item, bool isFromOrg = false)
        {
            try
            {
                if (_availableAddins.ContainsKey(item.Id))
                {
                    return _availableAddins[item.Id];
                }
                PortalItemViewModel result = new PortalItemViewModel(item);

                // Items from outside the organization start as read-only, which hides them from
                // the Find...AddinInfos listings.
                bool isReadOnly = !isFromOrg;
                if (!isFromOrg)
                {
                    // The host is taken from the original item's URL, before any replacement by
                    // the org copy.
                    var uri = new Uri(result.Url);
                    // Get item from org
                    var itemFromOrg = await GetPortalItemByOrg(result.Id);
                    if (itemFromOrg != null)
                    {
                        // Item in same org overwrites the item from different org
                        isReadOnly = false;
                        result = itemFromOrg;
                    }
                    else
                    {
                        // Whitelist check
                        if (_whitelistedDomains.FirstOrDefault(dm => uri.Host.ToLowerInvariant().EndsWith(dm)) == null)
                        {
                            return null;
                        }
                    }
                }
                if (result == null)
                {
                    return null;
                }
                await result.GetData();
                AddinInfo addinInfo = null;
                // Keywords are tested in the order widget, map tool, feature action, ignoring
                // case, and the first match wins; when none matches, addinInfo stays null and
                // nothing is cached.
                if (result.TypeKeywords.Contains("widget", StringComparer.InvariantCultureIgnoreCase))
                {
                    addinInfo = WebUtil.ReadObject<WidgetAddinInfo>(result.Data);
                }
                else if (result.TypeKeywords.Contains("map tool", StringComparer.InvariantCultureIgnoreCase))
                {
                    addinInfo = WebUtil.ReadObject<MapToolAddinInfo>(result.Data);
                }
                else if (result.TypeKeywords.Contains("feature action", StringComparer.InvariantCultureIgnoreCase))
                {
                    addinInfo = WebUtil.ReadObject<FeatureActionAddinInfo>(result.Data);
                }

                if (addinInfo == null)
                {
                    return null;
                }
                addinInfo.ProcessItem(result);
                addinInfo.IsReadOnly = isReadOnly;
                // The key is the requested item's Id even when result was replaced by the org
                // copy. Add throws if the key already exists, and the catch below then returns
                // null.
                _availableAddins.Add(item.Id, addinInfo);
                return addinInfo;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// itemId is a server-relative path. Any earlier entry under that key is removed first, so
        /// a reload picks up edited files.
        /// </summary>
        internal static async Task<bool> FindDebugAddinInfo(string itemId)
        {
            string file = DebugServerUrl + itemId.Trim();
            if (_availableAddins.ContainsKey(itemId))
            {
                _availableAddins.Remove(itemId);
            }

            try
            {
                ArcGISWebClient client;
                client = new ArcGISWebClient
                {
                    ClientCertificate = Portal.CurrentClientCertificate
                };
                
                // The client certificate is passed in case the debug server requires one.
                string t = await client.DownloadStringTaskAsync(new Uri(file));
                string res = t;

                // The JSON is parsed once as a loose dictionary to read "type", then again as the
                // matching typed class.
                var dict = WebUtil.ReadObject<Dictionary<string, object>>(res);
                if (dict == null || !dict.ContainsKey("type"))
                {
                    return false;
                }

                AddinInfo addinInfo = null;
                // The type is compared in lower case against the same three labels
                // GetCapabilityType produces.
                if (dict["type"].ToString().ToLower() == "widget")
                {
                    addinInfo = WebUtil.ReadObject<WidgetAddinInfo>(res);
                }
                else if (dict["type"].ToString().ToLower() == "map tool")
                {
                    addinInfo = WebUtil.ReadObject<MapToolAddinInfo>(res);
                }
                else if (dict["type"].ToString().ToLower() == "feature action")
                {
                    addinInfo = WebUtil.ReadObject<FeatureActionAddinInfo>(res);
                }
                if (addinInfo == null)
                {
                    return false;
                }
                // This overload receives the path, the full URL and the raw dictionary, because
                // debug configs have no portal item.
                addinInfo.ProcessItem(itemId, file, dict);

                if (!_availableAddins.ContainsKey(itemId))
                {
                    _availableAddins.Add(itemId, addinInfo);
                }
                // Reports true only when an entry for this path is now in the cache.
                return _availableAddins.ContainsKey(itemId);
            }
            catch 
            {
                return false;
            }
        }

        /// <summary>
        /// DebugExtensionsPath is not reset here. Stop leaves the server object in place, and Start
        /// can bind it again.
        /// </summary>
        internal static void ClearCache()
        {
            HtmlDebuggerPath = null;
            DebugServerUrl = null;
            _availableAddins.Clear();
            if (_localWebServer != null)
            {
                _localWebServer.Stop();
            }
        }

        /// <summary>
        /// Turns a capability enum into the display label also used as the type keyword; unknown
        /// values give null.
        /// </summary>
        private static string GetCapabilityType(CapabilityType capType)
        {
            switch (capType)
            {
                case CapabilityType.Widget:
                    return "Widget";
                case CapabilityType.MapTool:
                    return "Map Tool";
                case CapabilityType.FeatureAction:
                    return "Feature Action";
                default:
                    return null;
            }
        }
        #endregion
        
    #region class WebServer
    /// <summary>
    /// A minimal HTTP file server for one folder. It binds a localhost URL whose path is the
    /// folder's name and returns each requested file, or 404.
    /// </summary>
    private class LocalWebServer
        {
            HttpListener _listener;
            string _localPath;
            private string _rootFolder;
            int startPort = 5001;

            public LocalWebServer(string localPath)
            {
                // For example, "C:\ext\" becomes "C:\ext", and _rootFolder becomes "/ext", the URL
                // path segment that requests must carry.
                _localPath = localPath.TrimEnd('\\');
                _rootFolder = '/' + Path.GetFileName(_localPath);
                // The listener is stopped when the application exits.
                Application.Current.Exit += (param0, param1) => { Stop(); };
            }

            public string Url => _listener == null ? null : _listener.Prefixes.FirstOrDefault();

            public async Task Start()
            {
                if (_listener == null || !_listener.IsListening)
                {
                    // The port binding runs on a pool thread. Any binding exception surfaces here,
                    // where StartDebugServer catches it and shows a message.
                    await Task.Run((Action)_RunListener);
                }
            }

            public void Stop()
            {
                if (_listener == null)
                {
                    return;
                }
                // Setting _listener to null also ends the request loop, whose condition checks for
                // null.
                _listener.Stop();
                _listener.Close();
                _listener = null;
            }

            ~LocalWebServer()
            {
                Stop();
            }

            /// <summary>
            /// Both paths are made absolute, and the file must start with the root plus a
            /// separator. With root "C:\ext", "C:\ext2\a.js" is rejected because the separator does
            /// not match. Any path error also gives false.
            /// </summary>
            private bool IsUnderLocalPath(string path)
            {
                try
                {
                    string root = Path.GetFullPath(_localPath).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                    string full = Path.GetFullPath(path);
                    return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
                }
                catch
                {
                    return false;
                }
            }

            private void _RunListener()
            {
                _listener = new HttpListener();
                int portRetryCount = 0;
                // Tries ports 5001, 5004, 5007, 5010, 5013 and 5016, then rethrows on the sixth
                // failure. Native error code 5 is rethrown at once, without a retry. startPort
                // keeps its last value between calls.
                while (!_listener.IsListening)
                {
                    try
                    {
                        // Prefixes are cleared on each attempt so only the current port is
                        // registered.
                        _listener.Prefixes.Clear();
                        _listener.Prefixes.Add(string.Format("http://localhost:{0}{1}/", startPort.ToString(), _rootFolder));
                        _listener.Start();
                    }
                    catch (Exception ex)
                    {
                        if (ex is HttpListenerException && ((HttpListenerException)ex).NativeErrorCode == 5)
                        {
                            throw;
                        }
                        if (portRetryCount > 4)
                        {
                            throw;
                        }

                        //port taken
                        startPort = startPort + 3;
                        portRetryCount++;
                    }
                }

                // The request loop is not awaited and runs until the listener is stopped.
                // Per-request exceptions are swallowed, so one bad request does not end serving.
                Task.Run(async () =>
                {
                    while (_listener != null && _listener.IsListening)
                    {
                        try
                        {
                            var context = await _listener.GetContextAsync();
                            var response = context.Response;
                            string filePath = null;
                            try
                            {
                                // A local path with no '/' is treated as a Windows path. For
                                // example, request "/ext/w/a.js" with root "/ext" maps to "w\a.js"
                                // under the folder.
                                if (!_localPath.Contains('/'))
                                {
                                    filePath = Path.Combine(_localPath, context.Request.Url.LocalPath.Replace(_rootFolder, string.Empty).TrimStart('/').Replace('/', '\\'));
                                }
                                else
                                {
                                    filePath = _localPath + '/' + context.Request.Url.LocalPath.Replace(_rootFolder, string.Empty).TrimStart('/');
                                }
                                // A path that resolves outside the served folder is cleared, which
                                // leads to a 404 below.
                                if (!IsUnderLocalPath(filePath))
                                {
                                    filePath = null;
                                }
                            }
                            catch
                            {
                                filePath = null;
                            }
                            byte[] buffer;
                            // A null filePath also takes this branch and gets the "File not found"
                            // body.
                            if (!File.Exists(filePath))
                            {
                                context.Response.StatusCode = 404;
                                buffer = Encoding.UTF8.GetBytes("File not found");
                            }
                            else
                            {
                                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                                {
                                    using (var br = new BinaryReader(fs, Encoding.UTF8))
                                    {
                                        // The whole file is read into memory in one call, with its
                                        // length cast to int.
                                        buffer = br.ReadBytes((int)fs.Length);
                                    }
                                }
                            }
                            response.ContentLength64 = buffer.Length;
                            // Lets pages from any origin read the response.
                            response.AppendHeader("Access-Control-Allow-Origin", "*");
                            if (Path.GetExtension(filePath).ToLower() == ".json")
                            {
                                // JSON files are sent as text/plain, and every other file gets a
                                // MIME type from its extension.
                                response.ContentType = "text/plain";
                            }
                            else
                            {
                                response.ContentType = MimeMapping.GetMimeMapping(filePath);
                            }
                            response.OutputStream.Write(buffer, 0, buffer.Length);
                            context.Response.Close();
                        }
                        catch
                        {
                        }
                    }
                });
            }
        }
        #endregion

    }
}
