/*
 * Prepares the legend widget's configuration dialog. It lists every map widget in the current
 * operation view and preselects the map the legend already uses, or else the first map. It also
 * copies the legend's caption in for editing.
 */
using System.Collections.Generic;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using System.Diagnostics;
using System.Configuration;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Legend.Config
{
    internal class LegendDialogViewModel : DialogViewModel
    {
        private string _caption;
        public LegendDialogViewModel(LegendWidgetViewModel legendWidget)
        {
            MapWidgets = new List<MapWidgetViewModel>();
            // Keeps only the MapWidgetViewModel instances, in the order
            // OperationViewModel.Instance.Widgets yields them.
            foreach (WidgetViewModel widget in OperationViewModel.Instance.Widgets)
            {
                if (widget is MapWidgetViewModel) MapWidgets.Add(widget as MapWidgetViewModel);
            }

            // An existing binding wins; otherwise the first map is chosen. With no map widgets at
            // all, MapWidget stays null.
            if (legendWidget.MapWidget != null)
            {
                MapWidget = legendWidget.MapWidget;
            }
            else if (MapWidgets.Count > 0)
            {
                MapWidget = MapWidgets[0];
            }

            Caption = legendWidget.Caption;
        }

        /// <summary>
        /// These are plain auto-properties that raise no change notification, unlike Caption.
        /// </summary>
        public List<MapWidgetViewModel> MapWidgets { get; set; }
        public MapWidgetViewModel MapWidget { get; set; }

        public string Caption
        {
            get { return _caption; }
            set { SetProperty(ref _caption, value); }
        }

        public void ShowHelp()
        {
            // Appends a relative page path to the helpUrl app setting and passes the result to
            // Process.Start. If the setting is missing, the null concatenates to empty, leaving
            // just the relative path.
            Process.Start(new ProcessStartInfo(ConfigurationManager.AppSettings["helpUrl"] + "windows-desktop/author/legend-widget.htm"));
        }
    }
}
