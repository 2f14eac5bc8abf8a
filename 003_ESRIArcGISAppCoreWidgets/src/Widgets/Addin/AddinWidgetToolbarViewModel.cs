/*
 * Drives a drawing toolbar that an add-in opens on a map widget, and reports each sketch back to
 * that add-in. Choosing a shape type installs an input handler on the map widget's proxy, with
 * DrawComplete as its callback. A finished sketch, or a cancel, is posted to the add-in controller
 * as a "DrawComplete" message. The message carries the map widget id plus either the geometry as
 * JSON or a cancelled flag. When auto-deactivation was requested, each such message is followed by
 * clearing the map widget's input handler. Two XAML converters show only the offered shape buttons
 * and keep the checked button in step with the selected shape.
 */
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Addins;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.Client.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Addin
{
    class AddinWidgetToolbarViewModel : ViewModel, IScreen
    {
        private IAddinScriptHandler _addinController;
        /// <summary>
        /// Shape chosen through SelectSketchShape; holds the enum's default value until Activate or
        /// the view assigns one.
        /// </summary>
        private SketchShapeType _sketchShapeType;
        /// <summary>
        /// When true, every DrawComplete call, a cancel included, ends by removing the map widget's
        /// input handler, so one sketch ends the tool.
        /// </summary>
        private bool _autoDeactivate;
        private string _message;
        /// <summary>
        /// Preferred starting shape from the constructor; read only by Activate, where None means
        /// fall back to the first listed type.
        /// </summary>
        private SketchShapeType _currentShapeType;

        public AddinWidgetToolbarViewModel(MapWidgetViewModel mapWidget, List<SketchShapeType> shapeTypes, SketchShapeType currentShapeType, IAddinScriptHandler addinController, bool autoDeactivate)
        {
            this.MapWidget = mapWidget;
            this.SketchShapeTypes = shapeTypes;
            this._currentShapeType = currentShapeType;
            this._addinController = addinController;
            this._autoDeactivate = autoDeactivate;
        }

        public System.Windows.Controls.Orientation Orientation { get { return Orientation.Horizontal; } }

        public MapWidgetViewModel MapWidget { get; private set; }

        public List<SketchShapeType> SketchShapeTypes { get; private set; }

        /// <summary>
        /// Setting a shape other than None installs an input handler for it on the map widget
        /// proxy, so the next sketch on the map calls DrawComplete. The install runs after every
        /// such assignment, even one that repeats the current shape. Setting None installs nothing
        /// and leaves any earlier handler in place.
        /// </summary>
        public SketchShapeType SelectSketchShape
        {
            get { return _sketchShapeType; }
            set
            {
                SetProperty(ref _sketchShapeType, value, "SelectSketchShape");
                if (_sketchShapeType != SketchShapeType.None)
                {
                    OperationViewProxy.Instance.GetMapWidgetProxy(MapWidget.Id).
                        InstallInputHandler(_sketchShapeType, DrawComplete);
                }
            }
        }

        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value, "Message"); }
        }

        /// <summary>
        /// Ends the tool without a sketch: a cancelled message goes to the add-in first, then the
        /// toolbar is removed from the map widget. The input handler is cleared here only if
        /// auto-deactivation is on.
        /// </summary>
        public void Cancel()
        {
            OnDrawCompleted(true);
            this.MapWidget.Toolbar = null;
        }

        private void OnDrawCompleted(bool isCancelled)
        {
            DrawComplete(null, isCancelled);
        }

        /// <summary>
        /// Builds the message for the add-in. For a drawn geometry it holds "mapWidgetId" and
        /// "geometry" (the JSON text). For a cancel it holds "mapWidgetId" and "cancelled" = true,
        /// never both geometry and cancelled.
        /// </summary>
        private void DrawComplete(Geometry geometry, bool cancelled = false)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("mapWidgetId", this.MapWidget.Id);
            // A null geometry is reported as a cancel even when cancelled is false, so the add-in
            // never receives an empty geometry entry.
            if (cancelled || geometry == null)
            {
                parameters.Add("cancelled", true);
            }
            else
            {
                parameters.Add("geometry", geometry.ToJson());
            }
            this._addinController.PostMessage(parameters, "DrawComplete");

            // Runs after the message is posted, so the add-in gets the result before the map stops
            // taking sketch input.
            if (_autoDeactivate)
            {
                this.Deactivate();
            }
        }

        /// <summary>
        /// Starts drawing at once only when exactly one shape type is offered; with none or several
        /// it does nothing and a shape must be picked in the view.
        /// </summary>
        public void Activate()
        {
            if (this.SketchShapeTypes.Count != 1)
            {
                return;
            }
            // Keeps a message that was already set and fills in the default prompt only when it is
            // null or empty.
            this.Message = string.IsNullOrEmpty(this.Message) ? StringResources.ClickToDrawShape : this.Message;
            // The constructor's shape wins over the list: with list [Polygon] and current None,
            // Polygon is selected; with current Point, Point is selected even though Polygon is
            // the listed type. Going through SelectSketchShape also installs the input handler.
            this.SelectSketchShape = _currentShapeType != SketchShapeType.None ? this._currentShapeType : this.SketchShapeTypes[0];
        }

        /// <summary>
        /// Only detaches sketch input; unlike Cancel, the toolbar itself stays on the map widget
        /// and no message is posted.
        /// </summary>
        public void Deactivate()
        {
            this.MapWidget.InputHandler = null;
        }
    }

    /// <summary>
    /// Shows a shape button only when the bound list of offered shape types contains the shape
    /// given as converter parameter; None and any other value come out Collapsed.
    /// </summary>
    class SelectSketchToolToVisibilityConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Returning the instance lets XAML use the converter inline as a markup extension without
        /// declaring it as a resource.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Value must be a List<SketchShapeType> and parameter a SketchShapeType; anything else
            // makes these casts throw InvalidCastException.
            var shapeTypes = (List<SketchShapeType>)value;
            var shapeType = (SketchShapeType)parameter;
            if (shapeType == SketchShapeType.Circle && shapeTypes.Contains(SketchShapeType.Circle))
            {
                return Visibility.Visible;
            }
            if (shapeType == SketchShapeType.Extent && shapeTypes.Contains(SketchShapeType.Extent))
            {
                return Visibility.Visible;
            }
            if (shapeType == SketchShapeType.Freehand_Polygon && shapeTypes.Contains(SketchShapeType.Freehand_Polygon))
            {
                return Visibility.Visible;
            }
            if (shapeType == SketchShapeType.Freehand_Polyline && shapeTypes.Contains(SketchShapeType.Freehand_Polyline))
            {
                return Visibility.Visible;
            }
            if (shapeType == SketchShapeType.Line && shapeTypes.Contains(SketchShapeType.Line))
            {
                return Visibility.Visible;
            }
            if (shapeType == SketchShapeType.Point && shapeTypes.Contains(SketchShapeType.Point))
            {
                return Visibility.Visible;
            }
            if (shapeType == SketchShapeType.Polygon && shapeTypes.Contains(SketchShapeType.Polygon))
            {
                return Visibility.Visible;
            }
            if (shapeType == SketchShapeType.Polyline && shapeTypes.Contains(SketchShapeType.Polyline))
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Marks a shape button as checked when the selected shape equals the button's parameter, for
    /// the eight drawable types only; None matches nothing.
    /// </summary>
    class SelectSketchToolToBoolConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var selectedShapeType = (SketchShapeType)value;
            var shapeType = (SketchShapeType)parameter;
            if (shapeType == SketchShapeType.Circle && selectedShapeType == SketchShapeType.Circle)
            {
                return true;
            }
            if (shapeType == SketchShapeType.Extent && selectedShapeType == SketchShapeType.Extent)
            {
                return true;
            }
            if (shapeType == SketchShapeType.Freehand_Polygon && selectedShapeType == SketchShapeType.Freehand_Polygon)
            {
                return true;
            }
            if (shapeType == SketchShapeType.Freehand_Polyline && selectedShapeType == SketchShapeType.Freehand_Polyline)
            {
                return true;
            }
            if (shapeType == SketchShapeType.Line && selectedShapeType == SketchShapeType.Line)
            {
                return true;
            }
            if (shapeType == SketchShapeType.Point && selectedShapeType == SketchShapeType.Point)
            {
                return true;
            }
            if (shapeType == SketchShapeType.Polygon && selectedShapeType == SketchShapeType.Polygon)
            {
                return true;
            }
            if (shapeType == SketchShapeType.Polyline && selectedShapeType == SketchShapeType.Polyline)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps a toggled button back to the shape named by its parameter, or to None for a
        /// parameter outside the eight listed types.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var isChecked = (bool)value;
            var shapeType = (SketchShapeType)parameter;
            if (shapeType == SketchShapeType.Circle)
            {
                return SketchShapeType.Circle;
            }
            if (shapeType == SketchShapeType.Extent)
            {
                return SketchShapeType.Extent;
            }
            if (shapeType == SketchShapeType.Freehand_Polygon)
            {
                return SketchShapeType.Freehand_Polygon;
            }
            if (shapeType == SketchShapeType.Freehand_Polyline)
            {
                return SketchShapeType.Freehand_Polyline;
            }
            if (shapeType == SketchShapeType.Line)
            {
                return SketchShapeType.Line;
            }
            if (shapeType == SketchShapeType.Point)
            {
                return SketchShapeType.Point;
            }
            if (shapeType == SketchShapeType.Polygon)
            {
                return SketchShapeType.Polygon;
            }
            if (shapeType == SketchShapeType.Polyline)
            {
                return SketchShapeType.Polyline;
            }
            return SketchShapeType.None;
        }
    }

}
