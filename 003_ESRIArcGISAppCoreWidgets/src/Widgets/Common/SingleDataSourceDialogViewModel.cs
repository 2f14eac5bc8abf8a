/*
 * Base view model for a dialog that edits one data source chosen from a data source selector and
 * shows a widget preview of it. Initialize wires up the selector, selects the starting source,
 * runs the subclass hook, then marks the model initialized and builds the first preview. Changes
 * to the selector's DataSource flow into this model's DataSource property. That property moves
 * change handlers to the new source, calls the subclass hook with preview updates suspended, then
 * refreshes the preview and the validity-related properties. Preview refreshes fetch data
 * asynchronously, and only one fetch runs at a time.
 */
using System.ComponentModel;
using System.Threading;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Common
{
    internal abstract class SingleDataSourceDialogViewModel : DialogViewModel
    {
        private DataSource _dataSource;
        private WidgetViewModel _preview;
        /// <summary>
        /// Guard for UpdatePreview: it becomes 1 when a fetch claims it through CompareExchange and
        /// is decremented back to 0 in the finally block.
        /// </summary>
        int _updatingPreview;

        protected abstract void OnDataSourceUpdated(DataSource previousDataSource);
        protected abstract void OnInitializing();

        public WidgetViewModel Preview
        {
            get { return this._preview; }
            private set { this.SetProperty(ref this._preview, value); }
        }

        public DataSourceSelectorViewModel DataSourceSelector { get; private set; }

        void DataSourceSelector_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Selector changes that arrive before Initialize finishes are ignored, because
            // Initialize copies the selector's source itself.
            if (!this.IsInitialized)
                return;

            var dataSourceSelector = sender as DataSourceSelectorViewModel;
            if (!e.PropertyNameIs(() => dataSourceSelector.DataSource))
                return;

            this.DataSource = dataSourceSelector.DataSource;
        }

        protected bool SuspendUpdatePreview { get; set; }

        protected bool IsInitialized { get; set; }

        /// <summary>
        /// The order matters here. The source is assigned before IsInitialized is set, so the
        /// setter's UpdatePreview returns early and only the final call builds the preview.
        /// </summary>
        protected void Initialize(DataSourceSelectorViewModel dataSourceSelector, string dataSourceId, WidgetViewModel preview = null)
        {
            this.Preview = preview;

            this.DataSourceSelector = dataSourceSelector;
            this.DataSourceSelector.SelectDataSource(dataSourceId);
            this.DataSource = this.DataSourceSelector.DataSource;
            this.DataSourceSelector.PropertyChanged += DataSourceSelector_PropertyChanged;

            this.OnInitializing();

            this.IsInitialized = true;

            this.UpdatePreview();
        }

        public virtual bool IsDataSourceValid
        {
            get
            {
                var dataSourceViewModel = this.DataSourceSelector.SelectedItem as DataSourceViewModel;
                return dataSourceViewModel != null && !dataSourceViewModel.IsBroken;
            }
        }

        public DataSource DataSource
        {
            get { return this._dataSource; }
            set
            {
                var previousDataSource = this.DataSource;
                // When SetProperty returns false the value is unchanged, so no handlers are moved
                // and no hooks or notifications run.
                if (!this.SetProperty(ref this._dataSource, value))
                    return;

                if (previousDataSource != null)
                    previousDataSource.PropertyChanged -= this.DataSource_PropertyChanged;

                if (this.DataSource != null)
                    this.DataSource.PropertyChanged += this.DataSource_PropertyChanged;

                // This suppresses preview refreshes triggered inside the subclass hook, so that
                // exactly one refresh runs afterwards.
                this.SuspendUpdatePreview = true;
                this.OnDataSourceUpdated(previousDataSource);
                this.SuspendUpdatePreview = false;
                this.UpdatePreview();

                this.NotifyPropertyChanged(() => this.CanOk);
                this.NotifyPropertyChanged(() => this.IsDataSourceValid);
            }
        }

        private void DataSource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The event passes when IsBroken changed or the source is currently valid; other
            // property changes on an invalid source are ignored.
            if (!e.PropertyNameIs(() => this.DataSource.IsBroken) && !this.IsDataSourceValid)
                return;

            this.UpdatePreview();

            this.NotifyPropertyChanged(() => this.CanOk);
            this.NotifyPropertyChanged(() => this.IsDataSourceValid);
        }

        protected virtual void UpdatePreview(DataSource previewDataSource)
        {
            if (this.Preview == null)
                return;

            this.Preview.DataSourceUpdated(previewDataSource);
        }

        protected async void UpdatePreview()
        {
            if (!this.IsInitialized || this.SuspendUpdatePreview)
                return;

            // If a fetch is already running, this call is dropped rather than queued.
            if (Interlocked.CompareExchange(ref this._updatingPreview, 1, 0) != 0)
                return;

            try
            {
                var previewData = await PreviewDataSourcesManager.GetPreviewDataSource(this.DataSource);
                // When there is no preview data, the selected item re-checks its state and
                // validity is announced again.
                if (previewData == null)
                {
                    var dataSourceSelector = this.DataSourceSelector.SelectedItem as DataSourceViewModel;
                    if (dataSourceSelector != null)
                        dataSourceSelector.UpdateDataSourceState();
                    this.NotifyPropertyChanged(() => this.IsDataSourceValid);
                    return;
                }

                System.Collections.Generic.IList<ESRI.ArcGIS.Client.Graphic> backupData = null;
                // For an invalid source, the preview is given an empty graphics list. The original
                // list is then restored on the preview data, which is flagged as broken.
                if (!this.IsDataSourceValid)
                {
                    backupData = previewData.Data;
                    previewData.Data = new System.Collections.Generic.List<ESRI.ArcGIS.Client.Graphic>();
                }

                this.UpdatePreview(previewData);

                if (!this.IsDataSourceValid)
                    previewData.Data = backupData;

                previewData.IsBroken = !this.IsDataSourceValid;
            }
            finally
            {
                Interlocked.Decrement(ref this._updatingPreview);
            }
        }

        public override bool CanOk
        {
            get
            {
                return this.IsDataSourceValid;
            }
        }
    }
}
