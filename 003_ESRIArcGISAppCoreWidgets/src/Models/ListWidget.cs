/*
 * Model for a list widget that shows the features of one data source, stored as a data contract.
 * It holds which source to list, how many items to show and in what order, what makes up each
 * item's title and description, and the feature actions offered on items and on double-click.
 * Every value changes through SetProperty. Clone and CopyTo move all of these values between
 * instances, so an edited copy can be written back onto the widget that is in use.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    [DataContract(Name = "listWidget")]
    [ExportWidget(DisplayName = "List", Description = "ListWidgetDescription", ImagePath = "list.png", DataSourceRequired = true)]
    internal class ListWidget : Widget
    {
        private string _dataSourceId;
        private string _mapSelectionDataSourceId;
        private bool _autoShowMapSelection;
        private int _maxCount;
        private string _sortField;
        private SortOrder _sortOrder;
        private string _itemTitle;
        private ListItemDescriptionType _itemDescriptionType;
        private string _itemDescriptionField;
        private string _itemDescription;
        private List<FeatureAction> _featureActions;
        private FeatureAction _doubleClickFeatureAction;

        public ListWidget()
        {
            // Type is set once here and is never among the values that CopyTo moves.
            Type = WidgetType.ListWidget;
        }

        [DataMember(Name = "dataSourceId")]
        public string DataSourceId
        {
            get { return _dataSourceId; }
            set { SetProperty(ref _dataSourceId, value, "DataSourceId"); }
        }

        [DataMember(Name = "mapSelectionDataSourceId")]
        public string MapSelectionDataSourceId
        {
            get { return _mapSelectionDataSourceId; }
            set { SetProperty(ref _mapSelectionDataSourceId, value, "MapSelectionDataSourceId"); }
        }

        [DataMember(Name = "autoShowMapSelection")]
        public bool AutoShowMapSelection
        {
            get { return _autoShowMapSelection; }
            set { SetProperty(ref _autoShowMapSelection, value, "AutoShowMapSelection"); }
        }

        [DataMember(Name = "maxCount")]
        public int MaxCount
        {
            get { return _maxCount; }
            // Stored as given; no range is checked here.
            set { SetProperty(ref _maxCount, value, "MaxCount"); }
        }

        [DataMember(Name = "sortField")]
        public string SortField
        {
            get { return _sortField; }
            set { SetProperty(ref _sortField, value, "SortField"); }
        }

        [DataMember(Name = "sortOrder")]
        public SortOrder SortOrder
        {
            get { return _sortOrder; }
            set { SetProperty(ref _sortOrder, value, "SortOrder"); }
        }

        [DataMember(Name = "itemTitle")]
        public string ItemTitle
        {
            get { return _itemTitle; }
            set { SetProperty(ref _itemTitle, value, "ItemTitle"); }
        }

        [DataMember(Name = "itemDescriptionType")]
        public ListItemDescriptionType ItemDescriptionType
        {
            get { return _itemDescriptionType; }
            set { SetProperty(ref _itemDescriptionType, value, "ItemDescriptionType"); }
        }

        [DataMember(Name = "itemDescriptionField")]
        public string ItemDescriptionField
        {
            get { return _itemDescriptionField; }
            set { SetProperty(ref _itemDescriptionField, value, "ItemDescriptionField"); }
        }

        [DataMember(Name = "itemDescription")]
        public string ItemDescription
        {
            get { return _itemDescription; }
            set { SetProperty(ref _itemDescription, value, "ItemDescription"); }
        }

        [DataMember(Name = "featureActions")]
        public List<FeatureAction> FeatureActions
        {
            get { return _featureActions; }
            set { SetProperty(ref _featureActions, value, "FeatureActions"); }
        }

        [DataMember(Name = "doubleClickFeatureAction")]
        public FeatureAction DoubleClickFeatureAction
        {
            get { return _doubleClickFeatureAction; }
            set { SetProperty(ref _doubleClickFeatureAction, value, "DoubleClickFeatureAction"); }
        }

        internal ListWidget Clone()
        {
            // Starts from a new widget, so the clone keeps its own Type and has no Id, because
            // CopyTo leaves Id alone.
            var r = new ListWidget();
            CopyTo(r);
            return r;
        }

        internal void CopyTo(ListWidget target)
        {
            // Assigns each value through the target's setters, so the target raises its own change
            // notices. Id and Type are not copied, which lets a copy written onto an existing
            // widget keep that widget's identity. The FeatureActions list and
            // DoubleClickFeatureAction are passed by reference, so afterwards both widgets share
            // the same objects until one of them is given new ones.
            target.Caption = Caption;
            target.DataSourceId = DataSourceId;
            target.MapSelectionDataSourceId = MapSelectionDataSourceId;
            target.AutoShowMapSelection = AutoShowMapSelection;
            target.MaxCount = MaxCount;
            target.SortField = SortField;
            target.SortOrder = SortOrder;
            target.ItemTitle = ItemTitle;
            target.ItemDescriptionType = ItemDescriptionType;
            target.ItemDescriptionField = ItemDescriptionField;
            target.ItemDescription = ItemDescription;
            target.FeatureActions = FeatureActions;
            target.DoubleClickFeatureAction = DoubleClickFeatureAction;
        }
    }
}
