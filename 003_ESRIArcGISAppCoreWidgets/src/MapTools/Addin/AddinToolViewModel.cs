/*
 * Runs a map tool backed by a web add-in. The view's button calls ActivateToolBar, which builds an
 * AddinToolbarViewModel around this controller and installs it as the map widget's toolbar.
 * DeactivateTool stores the add-in's state on the tool and removes that toolbar. The drawing,
 * sizing, Initialize and PostMessage calls all go through _toolbar, so ActivateToolBar must run
 * first. Configure opens a separate dialog model and copies its configuration back only on an
 * explicit OK.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Addin
{
    using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
    using ESRI.ArcGIS.AppCore.Infrastructure;
    using ESRI.ArcGIS.AppCore.Widgets.Addins;
    using ESRI.ArcGIS.AppCore.Widgets.MapTools.Addin.Config;
    using ESRI.ArcGIS.AppCore.Widgets.Models;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using ESRI.ArcGIS.AppCore.Widgets.Widgets.Addin;
    using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
    using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;

    internal class AddinToolViewModel : MapToolViewModel, IAddinController
    {
        #region Fields
        /// <summary>
        /// Set only by ActivateToolBar and cleared by DeactivateTool; null means no add-in toolbar
        /// is currently shown.
        /// </summary>
        private AddinToolbarViewModel _toolbar;
        #endregion

        #region Constructor
        public AddinToolViewModel(MapWidgetViewModel mapWidget, AddinTool addinTool)
            : base(mapWidget, addinTool)
        {
        }
        #endregion

        #region Properties
        public AddinTool AddinTool
        {
            get { return this.Tool as AddinTool; }
        }
        public string DisplayName
        {
            get
            {
                return this.AddinTool.Caption;
            }
        }
        public string ImagePath
        {
            get
            {
                return this.AddinTool.AddinInfo.RuntimeInfo.IconUrl;
            }
        }
        public string Url
        {
            get
            {
                return this.AddinTool.AddinInfo.RuntimeInfo.Url;
            }
        }
        public string ToolTip
        {
            get
            {
                return AddinTool.AddinInfo.Title;
            }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Activating does not open the toolbar. If one is still open, it is torn down and the
        /// tool's current State is written back unchanged. Nothing happens when AddinInfo is null.
        /// </summary>
        public override void Activate()
        {
            if (AddinTool.AddinInfo == null)
                return;

            if (_toolbar != null)
                DeactivateTool(AddinTool.State);
        }

        public override void Deactivate()
        {
            DeactivateTool(AddinTool.State);
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Stores the given state as the tool's State, then clears both the map widget's toolbar
        /// and the local reference. Returns early without touching either when AddinInfo is null.
        /// </summary>
        public void DeactivateTool(Dictionary<string, object> state)
        {
            if (AddinTool.AddinInfo == null)
                return;
            AddinTool.State = state;

            MapWidget.Toolbar = null;
            _toolbar = null;
        }
        /// <summary>
        /// Builds a new toolbar model on each call. It is activated before being assigned to
        /// MapWidget.Toolbar, and kept so that later calls can reach it.
        /// </summary>
        public void ActivateToolBar()
        {
            _toolbar = new AddinToolbarViewModel(this);
            _toolbar.Activate();
            MapWidget.Toolbar = _toolbar;
        }
        #endregion

        #region MapTool Members
        public override bool CanConfigure
        {
            get
            {
                // A tool is configurable only when the add-in declares configuration info whose
                // Url is neither null nor empty.
                return this.AddinTool.AddinInfo.ConfigurationInfo != null
                    && !string.IsNullOrEmpty(this.AddinTool.AddinInfo.ConfigurationInfo.Url);
            }
        }
        public override bool Configure(ViewModel owner)
        {
            AddinToolDialogViewModel dialog = new AddinToolDialogViewModel(this.Tool as AddinTool);
            bool? retVal = DialogManager.ShowDialog(dialog, owner);
            // A null result or false leaves Configuration untouched and returns false; only true
            // replaces it with the dialog's value.
            if (retVal != null && (bool)retVal)
            {
                AddinTool.Configuration = dialog.Configuration;
                return true;
            }
            return false;
        }
        #endregion

        #region Public methods
        public void ActivateDrawing(SketchShapeType geometryType)
        {
            _toolbar.ActivateDrawing(geometryType);
        }

        public void DeactivateDrawing()
        {
            _toolbar.DeactivateDrawing();
        }

        async public Task<Dictionary<string, object>> SetSize(double width, double height)
        {
            return await _toolbar.SetSize(width, height);
        }
        #endregion
        #region IAddinController Members
        /// <summary>
        /// Sets the toolbar's initial size first, then builds the startup settings for the add-in:
        /// its type, title, description, saved configuration, map widget id and data flags. The
        /// portal URL and helper services are added only when portal access is allowed, followed by
        /// the map's current actual size.
        /// </summary>
        public Dictionary<string, object> Initialize(double width, double height)
        {
            _toolbar.SetInitialSize(width, height);

            Dictionary<string, object> config = new Dictionary<string, object>();
            config.Add("type", CapabilityType.MapTool.ToString());
            config.Add("displayName", AddinTool.AddinInfo.Title);
            config.Add("description", AddinTool.AddinInfo.Description);
            config.Add("configuration", AddinTool.Configuration);
            config.Add("mapWidgetId", MapWidget.Id);
            config.Add("useDataFromView", AddinTool.AddinInfo.UseDataFromView);
            config.Add("usePortalServices", AddinTool.AddinInfo.AccessPortalServices);           
            if (AddinTool.AddinInfo.AccessPortalServices)
            {
                config.Add("portalUrl", Portal.OriginalUrl);
                config.Add("helperServices", (Dictionary<string, object>)Portal.HelperServices);
            }

            Dictionary<string, double> size = new Dictionary<string, double>();
            size.Add("width", MapWidget.Map.ActualWidth);
            size.Add("height", MapWidget.Map.ActualHeight);
            config.Add("availableSize", size);
            
            // The state key is added only when an earlier deactivation stored a non-null state;
            // otherwise it is absent.
            if (AddinTool.State != null)
                config.Add("state", AddinTool.State);

            return config;
        }

        public void AfterInitialize()
        {
        }

        /// <summary>
        /// Delivers the message by setting SendMessage on the toolbar's web control.
        /// </summary>
        public void PostMessage(string message)
        {
            _toolbar.WebControl.SendMessage = message;
        }
        #endregion
    }
}
