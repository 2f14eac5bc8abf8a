/*
 * Holds the persisted settings of a feature details widget: the data source it reads, its popup
 * definition, its feature actions and how coordinates are shown. Each setter passes its own
 * property name to SetProperty, and the DataMember names give the serialized keys. The constructor
 * sets the widget type, a localized default caption and decimal-degree notation, while
 * ShowCoordinates starts false. Clone creates a fresh instance and fills it through CopyTo.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.Client.WebMap;
namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    /// <summary>
    /// The FeatureDetails Widget.
    /// </summary>
    [DataContract(Name = "featureDetailsWidget")]
    [ExportWidget(DisplayName = "FeatureDetails", ImagePath = "details.png", DataSourceRequired = true, Description = "FeatureDetailsWidgetDescription")]
    internal class FeatureDetailsWidget : Widget
    {
        private string _dataSourceId;
        private PopupInfo _popupInfo;
        private List<FeatureAction> _featureActions;
        private bool _showCoordinates;
        private CoordinateNotation _coordinateNotation;

        /// <summary>
        /// Creates an instance of FeatureDetailsWidget.
        /// </summary>
        public FeatureDetailsWidget()
        {
            // CopyTo does not assign Type, so a clone keeps the value set here.
            Type = WidgetType.FeatureDetailsWidget;
            Caption = ESRI.ArcGIS.AppCore.Widgets.Resources.Localization.StringResources.NewFeatureDetails;
            CoordinateNotation = CoordinateNotation.DecimalDegrees;
        }

        /// <summary>
        /// Gets the data source Id.
        /// </summary>
        [DataMember(Name = "dataSourceId")]
        public string DataSourceId
        {
            get { return _dataSourceId; }
            set { SetProperty(ref _dataSourceId, value, "DataSourceId"); }
        }

        /// <summary>
        /// Gets the popupInfo.
        /// </summary>
        [DataMember(Name = "popupInfo")]
        public PopupInfo PopupInfo
        {
            get { return _popupInfo; }
            set { SetProperty(ref _popupInfo, value, "PopupInfo"); }
        }

        /// <summary>
        /// Gets or sets the custom FeatureActions.
        /// </summary>
        [DataMember(Name = "featureActions")]
        public List<FeatureAction> FeatureActions
        {
            get { return _featureActions; }
            set { SetProperty(ref _featureActions, value, "FeatureActions"); }
        }

        /// <summary>
        /// Gets or sets the Coordinate Notation that should be used when displaying coordinates.
        /// </summary>
        [DataMember(Name = "coordinateNotation")]
        public CoordinateNotation CoordinateNotation
        {
            get { return _coordinateNotation; }
            set { SetProperty(ref _coordinateNotation, value, "CoordinateNotation"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show the current position.
        /// </summary>
        [DataMember(Name = "showCoordinates")]
        public bool ShowCoordinates
        {
            get { return _showCoordinates; }
            set { SetProperty(ref _showCoordinates, value, "ShowCoordinates"); }
        }

        internal FeatureDetailsWidget Clone()
        {
            // The constructor runs first, so any member that CopyTo does not assign keeps its
            // constructor default in the clone.
            FeatureDetailsWidget clone = new FeatureDetailsWidget();
            CopyTo(clone);
            return clone;
        }

        /// <summary>
        /// Copies Caption and the five properties declared in this class, one assignment each, so
        /// each one raises its own change through SetProperty on the target; inherited members
        /// other than Caption keep the target's own values.
        /// </summary>
        internal void CopyTo(FeatureDetailsWidget target)
        {
            target.Caption = Caption;
            target.DataSourceId = this.DataSourceId;
            target.PopupInfo = this.PopupInfo;
            // The list is assigned by reference, so both widgets share one list, and adding or
            // removing actions on either is seen by both.
            target.FeatureActions = this.FeatureActions;
            target.CoordinateNotation = this.CoordinateNotation;
            target.ShowCoordinates = this.ShowCoordinates;
        }
    }
}
