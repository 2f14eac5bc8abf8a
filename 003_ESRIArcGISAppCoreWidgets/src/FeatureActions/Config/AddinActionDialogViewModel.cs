/*
 * Backs the dialog that hosts an add-in's configuration page. The constructor creates and
 * activates a script handler with this dialog as its controller. Initialize hands the page the
 * action's current configuration. When the page calls ReadyToPersistConfig(true), OK is enabled
 * and the page is asked for its configuration through an "UpdateConfig" message, whose reply
 * becomes Configuration. Ok and Cancel both deactivate the handler before closing. Outgoing
 * messages are exposed through the SendMessage property with change notification, so a bound view
 * can forward them.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Addins;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;

namespace ESRI.ArcGIS.AppCore.Widgets.FeatureActions.Config
{
    internal class AddinActionDialogViewModel : DialogViewModel, IAddinController
    {
        public AddinActionDialogViewModel(AddinAction cpAddinAction)
        {
            _cpAddinAction = cpAddinAction;
            // The handler is activated at construction, before the dialog is shown.
            AddinController = new AddinScriptHandler(this, cpAddinAction.AddinInfo.UseDataFromView, cpAddinAction.AddinInfo.AccessPortalServices);
            AddinController.Activate();
        }

        public bool AllowDebug
        {
            get { return _cpAddinAction.AddinInfo.IsLocalItem; }
        }

        public string DisplayName
        {
            get { return _cpAddinAction.AddinInfo.Title; }
        }

        public string Url
        {
            // Not null-checked; AddinActionViewModel.CanConfigure checks that ConfigurationInfo
            // exists and has a URL.
            get { return _cpAddinAction.AddinInfo.ConfigurationInfo.Url; }
        }

        public IAddinScriptHandler AddinController { get; private set; }

        public override bool CanOk
        {
            // OK stays disabled until the page reports that it can accept.
            get { return _canAccept; }
        }

        public Dictionary<string, object> Configuration { get; private set; }

        public string SendMessage { get; private set; }

        public override void Ok()
        {
            AddinController.Deactivate();
            base.Ok();
        }

        async private Task UpdateConfig()
        {
            // A null reply, a missing "configuration" key or a value that isn't a dictionary each
            // leave Configuration null.
            Dictionary<string, object> result = await this.AddinController.PostMessageAsync(null, "UpdateConfig");
            if (result != null && result.ContainsKey("configuration"))
            {
                Configuration = result["configuration"] as Dictionary<string, object>;
            }
            else
            {
                Configuration = null;
            }            
        }


        public override void Cancel()
        {
            AddinController.Deactivate();
            base.Cancel();
        }

        public Dictionary<string, object> Initialize()
        {
            // Keys ignore case, unlike the dictionary built in AddinActionViewModel.Initialize.
            Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);

            properties.Add("type", CapabilityType.FeatureAction.ToString());
            properties.Add("configuration", _cpAddinAction.Configuration);
            properties.Add("useDataFromView", _cpAddinAction.AddinInfo.UseDataFromView);
            properties.Add("usePortalServices", _cpAddinAction.AddinInfo.AccessPortalServices);
            if (_cpAddinAction.AddinInfo.AccessPortalServices)
            {
                properties.Add("portalUrl", AppCore.Infrastructure.Portal.OriginalUrl);
                properties.Add("helperServices", AppCore.Infrastructure.Portal.HelperServices);
            }
            return properties;
        }

        public void AfterInitialize()
        {
        }

        /// <summary>
        /// This is async void, so the page's call returns before the configuration arrives, and any
        /// exception from UpdateConfig is swallowed, leaving Configuration as it was.
        /// </summary>
        async public void ReadyToPersistConfig(bool canAccept)
        {
            this._canAccept = canAccept;
            // Raises the notification so a bound OK button re-reads CanOk.
            NotifyPropertyChanged(() => CanOk);
            if (_canAccept)
            {
                try
                {
                    await UpdateConfig();
                }
                catch
                {
                }
            }
        }

        public void PostMessage(string message)
        {
            SendMessage = message;
            NotifyPropertyChanged(() => SendMessage);
        }

        private bool _canAccept;
        private AddinAction _cpAddinAction;
    }
}
