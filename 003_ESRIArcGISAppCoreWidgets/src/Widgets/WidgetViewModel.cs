/*
 * Wraps a Widget model for the views and forwards its Id, Caption and image path. Caption changes
 * on the model are raised again on this view model, so anything bound here sees them. Subclasses
 * override the virtual members to say what the widget does: provide or consume data sources, work
 * with a map, be configured or be enlarged. The base defaults describe a widget that does none of
 * these except enlarge, and its hook methods do nothing. Initialized lets listeners wait until a
 * subclass marks itself ready.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Models;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets
{
    /// <summary>
    /// Base of the view models that host a widget model. A widget consumes the data sources whose
    /// ids DataSourceIds lists, and a provider offers its own in DataSources.
    /// </summary>
    internal abstract class WidgetViewModel : ViewModel
    {
        /// <summary>
        /// Kept so the Caption handler can be detached from this model when another one replaces
        /// it.
        /// </summary>
        private Widget _widget;
        private bool _isInitialized;

        public event EventHandler Initialized = delegate { };

        public Widget Widget
        {
            get { return _widget; }
            protected set
            {
                // Detach before replacing, so a model that was swapped out can no longer raise
                // Caption on this view model.
                if (_widget != null)
                    _widget.PropertyChanged -= Widget_CaptionChanged;
                SetProperty(ref _widget, value, "Widget");
                if (_widget != null)
                    _widget.PropertyChanged += Widget_CaptionChanged;
            }
        }

        /// <summary>
        /// Asks the model directly; like Id, Caption and ImagePath, this needs Widget to be set
        /// first.
        /// </summary>
        public bool RequiresDataSource
        {
            get { return Widget.GetDataSourceRequired(); }
        }

        private void Widget_CaptionChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Caption is passed on; other changes on the model raise nothing here.
            if (e.PropertyName == "Caption")
                OnPropertyChanged("Caption");
        }

        public string Id { get { return Widget.Id; } }

        public string Caption
        {
            get { return Widget.Caption; }
            set { Widget.Caption = value; }
        }

        public string ImagePath { get { return Widget.GetImagePath(); } }

        public bool IsPreview { get; set; }

        public bool IsQuerying { get; protected set; }

        /// <summary>
        /// Raises Initialized when it turns true.
        /// </summary>
        public bool IsInitialized
        {
            get { return _isInitialized; }
            protected set
            {
                // Setting the value to false never raises Initialized.
                if (SetProperty(ref _isInitialized, value, "IsInitialized") && value)
                    Initialized(this, EventArgs.Empty);
            }
        }

        public ObservableCollection<DataSource> DataSources { get; protected set; }

        public virtual bool IsDataSourceProvider { get { return false; } }

        public virtual bool IsDataSourceConsumer { get { return false; } }

        /// <summary>
        /// The empty default makes AreDataSourcesDefined false and ConsumesDataSource false for
        /// every id.
        /// </summary>
        public virtual string[] DataSourceIds { get { return new string[0]; } }

        /// <summary>
        /// Whether the widget has been given the data sources it consumes.
        /// </summary>
        public bool AreDataSourcesDefined
        {
            get
            {
                var ids = DataSourceIds;
                // A null array counts as undefined, the same as an empty one; { "a" } counts as
                // defined.
                return ids != null && ids.Length > 0;
            }
        }

        public bool ConsumesDataSource(string dataSourceId)
        {
            var ids = DataSourceIds;
            // The match is exact: with ids { "Layer1" }, "Layer1" gives true but "layer1" gives
            // false.
            return ids != null && ids.Contains(dataSourceId);
        }

        public virtual void DataSourceUpdated(DataSource dataSource)
        {
        }

        public virtual void DataSourceRemoved(DataSource dataSource)
        {
        }

        /// <summary>
        /// HostWidget passes this value on to add-ins as MapWidgetId; null means no map.
        /// </summary>
        public virtual string MapConsumer { get { return null; } }

        public virtual bool CanConfigure { get { return false; } }

        /// <summary>
        /// The base offers no configuration and reports false; subclasses receive the owner view
        /// model and the sources they may choose from.
        /// </summary>
        public virtual bool Configure(ViewModel owner, IList<DataSource> dataSources)
        {
            return false;
        }

        /// <summary>
        /// Unlike the other capabilities, enlarging is allowed by default.
        /// </summary>
        public virtual bool CanEnlarge { get { return true; } }

        public virtual object[] Extensions { get { return null; } }

        public virtual string[] ReferencedItems { get { return null; } }

        public virtual void Activate()
        {
        }

        public virtual void Deactivate()
        {
        }
    }
}
