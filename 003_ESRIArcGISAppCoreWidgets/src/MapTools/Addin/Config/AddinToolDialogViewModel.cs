/*
 * Backs the configuration dialog of a map tool add-in. The constructor creates an
 * AddinScriptHandler with this object as its controller and activates it. Initialize supplies the
 * current configuration and portal flags for the add-in. The add-in reports readiness through
 * ReadyToPersistConfig, which toggles CanOk and, when accepted, fetches the new configuration via
 * an UpdateConfig message. Ok and Cancel both deactivate the handler before closing.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Addin.Config
{
    using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
    using ESRI.ArcGIS.AppCore.Widgets.Addins;
    using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    
    internal class AddinToolDialogViewModel : DialogViewModel, IAddinController
    {
        #region Fields
        /// <summary>
        /// Holds the last value passed to ReadyToPersistConfig and is the sole source of CanOk.
        /// </summary>
        private bool _canAccept;
        private AddinTool _addinTool;
        #endregion

        #region Constructor
        public AddinToolDialogViewModel(AddinTool addinTool)
        {
            _addinTool = addinTool;
            AddinController = new AddinScriptHandler(this, _addinTool.AddinInfo.UseDataFromView, _addinTool.AddinInfo.AccessPortalServices);

            AddinController.Activate();
        }
        #endregion

        #region Properties
        public string DisplayName
        {
            get
            {
                return _addinTool.AddinInfo.Title;
            }
        }
        public string Url
        {
            get
            {
                return _addinTool.AddinInfo.ConfigurationInfo.Url;
            }
        }
        public bool AllowDebug
        {
            get
            {
                return _addinTool.AddinInfo.IsLocalItem;
            }
        }

        public IAddinScriptHandler AddinController { get; private set; }
        #endregion

        #region Overrides
        public override bool CanOk
        {
            get { return _canAccept; }
        }
        #endregion

        #region Public methods
        public Dictionary<string, object> Configuration { get; private set; }
        public string SendMessage { get; private set; }
        #endregion

        #region Overrides
        public override void Ok()
        {
            AddinController.Deactivate();
            base.Ok();
        }

        /// <summary>
        /// Sends an UpdateConfig message and reads the dictionary under the configuration key. A
        /// null reply, or one without that key, sets Configuration to null.
        /// </summary>
        private async Task UpdateConfig()
        {
            var c = await AddinController.PostMessageAsync(null, "UpdateConfig");
            if (c != null && c.ContainsKey("configuration"))
                Configuration = c["configuration"] as Dictionary<string, object>;
            else
                Configuration = null;
        }

        public override void Cancel()
        {
            AddinController.Deactivate();
            base.Cancel();
        }
        #endregion

        #region IAddinController Members
        public Dictionary<string, object> Initialize()
        {
            // Keys here are matched ignoring case, unlike the dictionary built by the map tool's
            // own Initialize.
            Dictionary<string, object> config = new Dictionary<string,object>(StringComparer.InvariantCultureIgnoreCase);

            config.Add("configuration", _addinTool.Configuration);
            config.Add("useDataFromView", _addinTool.AddinInfo.UseDataFromView);
            config.Add("usePortalServices", _addinTool.AddinInfo.AccessPortalServices);
            if (_addinTool.AddinInfo.AccessPortalServices)
            {
                config.Add("portalUrl", ESRI.ArcGIS.AppCore.Infrastructure.Portal.OriginalUrl);
                config.Add("helperServices", (Dictionary<string, object>)ESRI.ArcGIS.AppCore.Infrastructure.Portal.HelperServices);
            }
            return config;
        }

        public void AfterInitialize()
        {
        }

        /// <summary>
        /// CanOk is refreshed before anything else. When acceptance is denied, Configuration keeps
        /// its previous value. Any exception from UpdateConfig is caught and dropped, so a failed
        /// fetch also leaves Configuration as it was.
        /// </summary>
        async public void ReadyToPersistConfig(bool canAccept)
        {
            _canAccept = canAccept;
            NotifyPropertyChanged(() => CanOk);

            if (!_canAccept)
                return;

            try
            {
                await UpdateConfig();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Stores the outgoing message and raises a change notification so that listeners bound to
        /// SendMessage receive it.
        /// </summary>
        public void PostMessage(string message)
        {
            SendMessage = message;
            NotifyPropertyChanged(() => SendMessage);
        }
        #endregion
    }
}
