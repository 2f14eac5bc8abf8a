/*
 * Wraps an add-in feature action so that it runs inside a web control hosting the add-in's page.
 * The constructor looks for a control with the same URL in the app-wide self-hosted add-in list.
 * If it finds one it reuses it and marks it ready; if not, it builds and registers a new one and
 * marks it ready on its first OnReady event. CanExecute checks that readiness together with the
 * data source, the selection and the add-in's runtime limits. Execute posts the selected features
 * to the page as JSON. Configure opens AddinActionDialogViewModel and copies its configuration
 * back onto the action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.AppCore.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Addins;
using ESRI.ArcGIS.AppCore.Widgets.FeatureActions.Config;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Tasks;

namespace ESRI.ArcGIS.AppCore.Widgets.FeatureActions
{
    internal class AddinActionViewModel : FeatureActionViewModel, IAddinController
    {
        #region Constructors
        public AddinActionViewModel(AddinAction action)
            : base(action)
        {
            // With no add-in info, no web control is created and _isWebControlReady stays false,
            // so CanExecute returns false, Url returns null and PostMessage drops messages.
            if (action.AddinInfo == null)
                return;
            CreateWebControl();
        }

        private AddinAction AddinAction
        {
            get
            {
                return Action as AddinAction;
            }
        }

        public string Url
        {
            get
            {
                if (AddinAction.AddinInfo == null)
                    return null;
                return AddinAction.AddinInfo.RuntimeInfo.Url;
            }
        }

        public override bool CanConfigure
        {
            get
            {
                if (AddinAction.AddinInfo == null)
                    return false;

                // Configuration is offered only when the add-in declares a configuration page with
                // a non-empty URL.
                return AddinAction.AddinInfo.ConfigurationInfo != null && !string.IsNullOrEmpty(AddinAction.AddinInfo.ConfigurationInfo.Url);
            }
        }

        public override bool Configure(ViewModel owner)
        {
            var context = new AddinActionDialogViewModel(AddinAction);

            // ShowDialog returns a nullable bool, and only true counts; false or null leaves the
            // action's configuration untouched.
            if (DialogManager.ShowDialog(context, owner) != true)
                return false;

            // The dialog's Configuration holds the page's last UpdateConfig reply and may be null,
            // which overwrites any earlier value.
            AddinAction.Configuration = context.Configuration;

            return true;
        }

        private void CreateWebControl()
        {
            // The URL match ignores case. Two actions pointing at the same add-in share one
            // control, and the reused control keeps the script handler built for the view model
            // that created it.
            _webcontrol = OperationViewModel.Instance.AddinsHost.SelfHostedAddins.FirstOrDefault(webCtl =>
            {
                return string.Compare(webCtl.Source.ToString(), AddinAction.AddinInfo.RuntimeInfo.Url, true) == 0;
            });

            if (_webcontrol == null)
            {
                // The handler receives this view model as its controller, so messages from the
                // page come back through PostMessage below.
                var ctx = new AddinScriptHandler(this, AddinAction.AddinInfo.UseDataFromView, AddinAction.AddinInfo.AccessPortalServices);
                ctx.Activate();
                _webcontrol = new WebControl()
                {
                    ScriptHandler = ctx,
                    AllowDebug = AddinAction.AddinInfo.IsLocalItem,
                    Source = Url
                };
                // evt is declared before it is assigned so that the lambda can unsubscribe itself
                // after the first OnReady.
                EventHandler evt = null;
                evt = (param0, param1) =>
                {
                    _webcontrol.OnReady -= evt;
                    _isWebControlReady = true;
                };

                _webcontrol.OnReady += evt;

                // Registering the control in the shared list lets later view models with the same
                // URL find and reuse it.
                OperationViewModel.Instance.AddinsHost.SelfHostedAddins.Add(_webcontrol);
            }
            else
            {
                // A reused control counts as ready at once, without waiting for OnReady.
                _isWebControlReady = true;
            }
        }

        #endregion

        #region IScriptAddin

        /// <summary>
        /// The properties argument is ignored, and a fresh dictionary with case-sensitive keys is
        /// built each call.
        /// </summary>
        public Dictionary<string, object> Initialize(Dictionary<string, object> properties = null)
        {
            Dictionary<string, object> props = new Dictionary<string, object>();
            props.Add("type", CapabilityType.FeatureAction.ToString());
            props.Add("id", AddinAction.Id);
            props.Add("displayName", AddinAction.AddinInfo.Title);
            props.Add("description", AddinAction.AddinInfo.Description);
            props.Add("useDataFromView", AddinAction.AddinInfo.UseDataFromView);
            props.Add("usePortalServices", AddinAction.AddinInfo.AccessPortalServices);
            // Portal URL and helper services are added only when the add-in asks for portal
            // services.
            if (AddinAction.AddinInfo.AccessPortalServices)
            {
                props.Add("portalUrl", AppCore.Infrastructure.Portal.OriginalUrl);
                props.Add("helperServices", AppCore.Infrastructure.Portal.HelperServices);
            }
            return props;
        }

        public void AfterInitialize()
        { }

        #endregion

        #region FeatureActionViewModel

        public override bool CanExecute(DataSource dataSource, IList<Graphic> features)
        {
            // Rejects a broken data source, an empty selection, missing add-in info, an add-in
            // that doesn't use view data, or a control that isn't ready yet.
            if (dataSource.IsBroken || features.Count <= 0 || AddinAction.AddinInfo == null || !AddinAction.AddinInfo.UseDataFromView || !_isWebControlReady)
            {
                return false;
            }

            // A null list accepts any geometry; otherwise the layer's geometry type name must
            // match one entry ignoring case, so "polygon" matches "Polygon".
            if (AddinAction.AddinInfo.RuntimeInfo.SupportedGeometryTypes != null)
            {
                var layerGeometryType = AddinAction.AddinInfo.RuntimeInfo.SupportedGeometryTypes.FirstOrDefault(item =>
                {
                    return item.ToLower() == dataSource.FeatureLayer.LayerInfo.GeometryType.ToString().ToLower();
                });
                if (layerGeometryType == null)
                {
                    return false;
                }
            }

            // With 3 features selected and SupportMultiFeatures false the action is unavailable; a
            // single feature passes this check either way.
            if (features.Count > 1 && AddinAction.AddinInfo.RuntimeInfo.SupportMultiFeatures == false)
            {
                return false;
            }

            return true;
        }

        public override void Execute(DataSource dataSource, IList<Graphic> features)
        {
            // Repeats part of CanExecute, so a call made without checking first does nothing
            // rather than posting.
            if (features.Count < 1 || !AddinAction.AddinInfo.UseDataFromView || !_isWebControlReady)
            {
                return;
            }
            var properties = new Dictionary<string, object>();
            properties.Add("id", AddinAction.Id);
            properties.Add("configuration", AddinAction.Configuration);
            properties.Add("dataSourceId", dataSource.Id);
            // The features are serialized to JSON text so that they reach the page as a string.
            properties.Add("featureSet", new FeatureSet(features).ToJson(false));           
            ((IAddinScriptHandler)_webcontrol.ScriptHandler).PostMessage(properties, "Execute");
        }
        #endregion

        #region IAddinController Members
        /// <summary>
        /// Messages from the handler are pushed into the control by setting SendMessage.
        /// </summary>
        public void PostMessage(string message)
        {
            if (_webcontrol == null)
            {
                return;
            }
            _webcontrol.SendMessage = message;
        }

        #endregion

        private WebControl _webcontrol;
        private bool _isWebControlReady;
    }
}
