/*
 * Defines the chat widget's settings: a list of actions offered for features and one action run on
 * click, each serialized under its DataMember name through the inherited SetProperty.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    [DataContract(Name = "chatWidget")]
    [ExportWidget(
        DisplayName = "Chat",
        Description = "ChatWidgetDescription",
        ImagePath = "Chat32.png",
        IsSingleton = true)]
    internal class ChatWidget : Widget
    {
        private List<FeatureAction> _featureActions;
        private FeatureAction _clickFeatureAction;

        /// <summary>
        /// A new chat widget starts with a HighlightAction whose extent update is Pan as its click
        /// action, and zoom, pan and popup actions in its list. Each instance builds its own list
        /// and action objects, so editing one widget's actions does not change another's.
        /// </summary>
        public ChatWidget()
        {
            Type = WidgetType.ChatWidget;
            ClickFeatureAction = new HighlightAction { UpdateExtent = UpdateExtentType.Pan };
            FeatureActions = new List<FeatureAction>
            {
                new ZoomToAction(),
                new PanToAction(),
                new ShowPopupAction()
            };
            Caption = StringResources.Chat;
        }

        [DataMember(Name = "featureActions")]
        public List<FeatureAction> FeatureActions
        {
            get { return _featureActions; }
            set { SetProperty(ref _featureActions, value, "FeatureActions"); }
        }

        [DataMember(Name = "clickFeatureAction")]
        public FeatureAction ClickFeatureAction
        {
            get { return _clickFeatureAction; }
            set { SetProperty(ref _clickFeatureAction, value, "ClickFeatureAction"); }
        }
    }
}
