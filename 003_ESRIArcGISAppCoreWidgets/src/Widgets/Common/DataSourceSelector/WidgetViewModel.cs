/*
 * Shows one widget as an expanded node in the data source selector tree, with the widget's caption
 * as its name and a list icon. Each data source added becomes a child DataSourceViewModel that
 * gets the shared selector, this node as its parent and the widget caption.
 */
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.DataSourceSelector
{
    internal class WidgetViewModel : TreeViewItemViewModel
    {
        private DataSourceSelectorViewModel _dataSourceSelector;

        public WidgetViewModel(DataSourceSelectorViewModel dataSourceSelector, Widget widget, DataSource dataSource)
            : base(null, false)
        {
            _dataSourceSelector = dataSourceSelector;
            Widget = widget;
            // Widget must be set first, because AddDataSource passes Name, which is null while
            // Widget is unset.
            AddDataSource(dataSource);
            IsExpanded = true;
        }

        public string Name
        {
            get
            {
                if (Widget == null)
                    return null;

                return Widget.Caption;
            }
        }

        public Widget Widget
        {
            get;
            private set;
        }

        public ImageSource Image
        {
            get { return new BitmapImage(new System.Uri("/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/list.png", System.UriKind.Relative)); }
        }

        internal void AddDataSource(DataSource dataSource)
        {
            this.Children.Add(new DataSourceViewModel(_dataSourceSelector, this, dataSource, Name));
        }
    }
}
