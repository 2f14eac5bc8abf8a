/*
 * Map tip for a feature layer. When it loads, it shows the layer's popup title with tokens filled
 * in from the feature attributes held in its DataContext. It collapses itself when the layer is
 * outside its visible scale range or when the resulting text is empty.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map.Config
{
    internal partial class FeatureLayerMapTip : UserControl
    {
        private readonly FeatureLayerDataSource _dataSource;
        private readonly ESRI.ArcGIS.Client.Map _map;

        public FeatureLayerMapTip(FeatureLayerDataSource dataSource, ESRI.ArcGIS.Client.Map map)
        {
            _dataSource = dataSource;
            _map = map;
            InitializeComponent();
        }

        private void LayoutRoot_Loaded(object sender, RoutedEventArgs e)
        {
            // With no attributes there is nothing to show, so visibility is left as it is.
            if(DataContext == null)
                return;

            // Hide the tip if we're not in the scale range of the layer
            if (!_map.IsLayerInVisibleScaleRange(this._dataSource.FeatureLayer))
            {
                Visibility = Visibility.Collapsed;
                return;
            }

            // The DataContext is read as a string-keyed attribute dictionary.
            var keys = DataContext as IDictionary<String, Object>;

            if (_dataSource.PopupInfo == null)
                MapTipTextBlock.Text = "";
            else
            {
                // Constructing a graphic so as to allow use of existing token replacement methods
                var temporaryGraphic = new Graphic();
                // Each attribute is copied into the temporary graphic so the title's tokens can be
                // resolved against it.
                foreach (var key in keys.Keys)
                    temporaryGraphic.Attributes.Add(key, keys[key]);
                // SubstituteValues fills the title's tokens from the graphic's attributes, using
                // the data source for the layer's details.
                MapTipTextBlock.Text = temporaryGraphic.SubstituteValues(_dataSource, _dataSource.PopupInfo.Title);
            }
            // Hide when no maptip defined / text cleared
            Visibility = String.IsNullOrEmpty(MapTipTextBlock.Text) ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
