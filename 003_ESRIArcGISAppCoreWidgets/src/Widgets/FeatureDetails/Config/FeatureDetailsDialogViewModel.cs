using System.Collections.Generic;
using System.Collections.ObjectModel;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector;
using ESRI.ArcGIS.Client.WebMap;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.FeatureDetails.Config
{
    /// <summary>
    /// Configuration dialog of the feature details widget. Edits go to a preview clone of the
    /// widget, copied back to the widget on OK.
    /// </summary>
    internal class FeatureDetailsDialogViewModel : SingleDataSourceDialogViewModel
    {
        private readonly FeatureDetailsWidget _widget;
        private PopupInfo _popupInfo;
        private TitleAndDescriptionViewModel _titleAndDescription;

        public FeatureDetailsDialogViewModel(IList<DataSource> dataSources, FeatureDetailsWidget widget)
        {
            _widget = widget;
            FieldList = new FieldListViewModel();
            var preview = new FeatureDetailsWidgetViewModel(widget.Clone()) { IsPreview = true };
            CoordinateDisplaySetting = new CoordinateDisplaySettingViewModel(this, (FeatureDetailsWidget)preview.Widget);
            Initialize(new DataSourceSelectorViewModel(dataSources, null), widget.DataSourceId, preview);
        }

        private FeatureDetailsWidget PreviewWidget
        {
            get { return (FeatureDetailsWidget)Preview.Widget; }
        }

        public FieldListViewModel FieldList { get; private set; }

        public CoordinateDisplaySettingViewModel CoordinateDisplaySetting { get; private set; }

        public TitleAndDescriptionViewModel TitleAndDescription
        {
            get { return _titleAndDescription; }
            private set { SetProperty(ref _titleAndDescription, value, "TitleAndDescription"); }
        }

        public PopupInfo PopupInfo
        {
            get { return _popupInfo; }
            private set { SetProperty(ref _popupInfo, value, "PopupInfo"); }
        }

        protected override void OnInitializing()
        {
        }

        protected override void OnDataSourceUpdated(DataSource previousDataSource)
        {
            PreviewWidget.DataSourceId = DataSource != null ? DataSource.Id : null;
            FieldList.Fields.Clear();
            TitleAndDescription = null;
            if (!IsDataSourceValid)
                return;

            // The saved popup is used on first load; a newly chosen source starts from its own.
            PopupInfo = PreviewWidget.PopupInfo != null && previousDataSource == null ? PreviewWidget.PopupInfo : DataSource.GetOrMakePopupInfo();
            foreach (var fieldInfo in PopupInfo.FieldInfos)
            {
                var field = DataSource.FindField(fieldInfo.FieldName);
                if (field != null)
                    FieldList.Fields.Add(new FieldInfoViewModel(field, fieldInfo));
            }
            if (FieldList.Fields.Count > 0)
                TitleAndDescription = new TitleAndDescriptionViewModel(this);
            UpdatePopupInfo();
        }

        public void UpdatePopupInfo()
        {
            PreviewWidget.PopupInfo = PopupInfo;
            UpdatePreview();
        }

        public override bool CanOk
        {
            get { return base.CanOk && FieldList.Fields.Count > 0; }
        }

        public override void Ok()
        {
            PreviewWidget.CopyTo(_widget);
            base.Ok();
        }
    }

    internal class FieldListViewModel : ViewModel
    {
        public FieldListViewModel()
        {
            Fields = new ObservableCollection<FieldInfoViewModel>();
        }

        public ObservableCollection<FieldInfoViewModel> Fields { get; private set; }
    }
}
