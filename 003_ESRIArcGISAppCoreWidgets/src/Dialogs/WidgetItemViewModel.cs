/*
 * Describes one entry in the add-widget list. It wraps either a MEF widget export with its
 * metadata or a cross-platform add-in description, and the constructor used decides which of the
 * two fields is set. Most properties branch on whether the add-in info is present, reading from it
 * and otherwise falling back to the export's metadata. Two flags passed in by the dialog, whether
 * the operation view has data sources and whether it has a map, feed CanAdd and SortPriority. The
 * dialog uses those to enable OK and to order the list.
 */
using System;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// View model for the widgets displayed in the add widget dialog
    /// </summary>
    internal class WidgetItemViewModel : ViewModel
    {
        #region Private Fields

        /// <summary>
        /// Null for add-in entries. Set only by the first constructor.
        /// </summary>
        private readonly System.Lazy<Object, IWidgetMetadata> _widget;
        private readonly bool _operationViewHasDataSources;
        private readonly bool _operationViewHasMap;
        /// <summary>
        /// Null for MEF entries. Its presence is what IsCrossPlatform tests.
        /// </summary>
        readonly WidgetAddinInfo _addinInfo;

        #endregion

        #region Constructor

        public WidgetItemViewModel(System.Lazy<Object, IWidgetMetadata> widget, bool operationViewHasDataSources, bool operationViewHasMap)
        {
            _widget = widget;
            _operationViewHasDataSources = operationViewHasDataSources;
            _operationViewHasMap = operationViewHasMap;
        }

        public WidgetItemViewModel(WidgetAddinInfo addinInfo, bool operationViewHasDataSources, bool operationViewHasMap )
        {
            _addinInfo = addinInfo;
            _operationViewHasDataSources = operationViewHasDataSources;
            _operationViewHasMap = operationViewHasMap;
        }

        #endregion

        #region Public Interface

        internal IWidgetMetadata Metadata
        {
            get
            {
                // Valid only for MEF entries. The display properties check for add-in info first,
                // so they never reach this for add-in entries.
                return _widget.Metadata;
            }
        }

        public bool IsCustom
        {
            get
            {
                // Custom means either a cross-platform add-in or a widget whose type lives outside
                // this assembly.
                return IsCrossPlatform || !IsDefault;
            }
        }

        public bool IsCrossPlatform
        {
            get { return _addinInfo != null; }
        }

        public bool IsDefault
        {
            get
            {
                // Instantiates the widget to read its type. Built-in means defined in the same
                // assembly as this class, and add-in entries are never default.
                return _widget != null && _widget.Value.GetType().Assembly == GetType().Assembly;
            }
        }

        public bool UseDataFromView
        {
            get { return _addinInfo != null && _addinInfo.UseDataFromView; }
        }

        public bool CanAccessPortalServices
        {
            get { return _addinInfo != null && _addinInfo.AccessPortalServices; }
        }

        public bool CanAccessExternalServices
        {
            get { return _addinInfo != null && _addinInfo.UseExternalAGSServices; }
        }

        public bool IsLocalItem
        {
            get { return _addinInfo != null && _addinInfo.IsLocalItem; }
        }

        public string Credits
        {
            get { return _addinInfo != null ? _addinInfo.Credit : null; }
        }


        public string DisplayName
        {
            get
            {
                return _addinInfo != null ? _addinInfo.Title : Metadata.DisplayName;
            }
        }

        public string ImagePath
        {
            get
            {
                // For add-ins, the thumbnail URI is returned as the string it was created from.
                return _addinInfo != null ? _addinInfo.Thumbnail.OriginalString : Metadata.ImagePath;
            }
        }

        public string Description
        {
            get
            {
                return _addinInfo != null ? _addinInfo.Description : Metadata.Description;
            }
        }

        internal object GetWidget()
        {
            // Add-in entries return a new AddinWidget that carries only the add-in item id.
            return _addinInfo != null ? new AddinWidget {AddinId = _addinInfo.ItemId} : _widget.Value;
        }

        public bool CanAdd
        {
            get
            {
                // For add-ins, no configuration means always addable, and a data source
                // requirement decides on its own without looking at the map requirement. For
                // example, RequireDataSource in a view without data sources gives false even when
                // a map exists.
                if (_addinInfo != null)
                {
                    if (_addinInfo.ConfigurationInfo == null)
                        return true;
                    if (_addinInfo.ConfigurationInfo.RequireDataSource)
                        return _operationViewHasDataSources;

                    return !_addinInfo.ConfigurationInfo.RequireMapWidget || _operationViewHasMap;
                }

                // if the widget's required data source but the operation view doesn't have any data sources
                if (_widget.Metadata.DataSourceRequired)
                {
                    // Returns without checking MapRequired, so a widget that needs both is judged
                    // by data sources alone.
                    return _operationViewHasDataSources;
                }

                // if the widget requires a map widget and the operation view doesn't have at least one map widget
                return !_widget.Metadata.MapRequired || _operationViewHasMap;
            }
        }


        public WidgetItemPriority SortPriority
        {
            get
            {
                if (_addinInfo != null)
                {
                    // Local add-ins sort near the top, and all other add-ins go to the very end.
                    return _addinInfo.IsLocalItem ? WidgetItemPriority.High : WidgetItemPriority.Lowest;
                }

                // if the view has data sources, the priority is normal.
                if (_operationViewHasDataSources)
                {
                    // Once the view has data sources, every MEF widget is Normal regardless of its
                    // requirements.
                    return WidgetItemPriority.Normal;
                }
                // widgets that require data sources are given low priority until the view
                // has data sources
                if (_widget.Metadata.DataSourceRequired)
                {
                    // In a view without data sources, a widget that requires one drops to Low. A
                    // provider gets High, so it sorts ahead of it.
                    return WidgetItemPriority.Low;
                }

                // widgets that provide data sources are given high priority
                if (_widget.Metadata.DataSourceProvider)
                {
                    return WidgetItemPriority.High;
                }

                // everything else is normal priority
                return WidgetItemPriority.Normal;
            }
        }

        /// <summary>
        /// Lower numbers sort first under the dialog's ascending sort.
        /// </summary>
        public enum WidgetItemPriority
        {
            High = 0,
            Normal = 1,
            Low = 2,
            Lowest = 3
        }

        #endregion
    }
}
