/*
 * Lets a user sketch shapes and text on the map, keep them as pending graphics on a feedback
 * layer, move or edit them, and send them as chat graphics through the messaging view model.
 * Setting GraphicTool installs a matching input handler, and each finished sketch calls
 * PointCreated, TextCreated or PolyShapeCreated, which add a pending graphic and, unless Ctrl is
 * held, switch to moving or editing it. OnGeometryEdit stores an edited shape and reinstalls the
 * tool's handler. Activate must run before drawing because it creates the layer, and
 * SetEditGeometry must supply the editor before a line or polygon is finished.
 */
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;
using ESRI.ArcGIS.AppCore.InputHandlers;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Mapping;
using ESRI.ArcGIS.AppCore.Widgets.Resources;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client.Tasks;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using System.Windows.Input;
using Geometry = ESRI.ArcGIS.Client.Geometry.Geometry;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.Toolbars
{
    /// <summary>
    /// Holds the drawing state that new symbols are built from (tool, colour, opacity, line width),
    /// the pending graphics, and whichever graphic is currently selected for moving or editing.
    /// </summary>
    internal class ChatGraphicToolbarViewModel : ViewModel, IScreen
    {
        private readonly MessagingViewModel _messaging;
        private ChatGraphicTool _graphicTool;
        /// <summary>
        /// Restored by Activate; starts as Point and is updated each time a pending graphic or text
        /// graphic is added.
        /// </summary>
        private ChatGraphicTool _lastUsedGraphicTool;
        /// <summary>
        /// Wrapped by _pendingGraphicsRO, which is what PendingGraphics exposes, so changes to this
        /// list show through the wrapper.
        /// </summary>
        private ObservableCollection<PendingGraphicViewModel> _pendingGraphics;
        private ReadOnlyObservableCollection<PendingGraphicViewModel> _pendingGraphicsRO;
        /// <summary>
        /// Assigned only by SetEditGeometry and stays null until then.
        /// </summary>
        private EditGeometry _editGeometry;
        private Color _graphicColor;
        /// <summary>
        /// Used for line and fill symbols and stored on each pending graphic.
        /// </summary>
        private double _opacity = 0.75;
        /// <summary>
        /// Reset by InstallInputHandler for each line tool: 2.0 for Line, Freehand and
        /// FreehandPolygon, 4.0 for LineArrow. The polygon, ellipse, rectangle and arrow tools
        /// leave whatever the previous tool set. It becomes the line symbol width and the Size of
        /// non-marker pending graphics.
        /// </summary>
        private double _defaultLineWidth = 2.0;
        private PendingGraphicViewModel _selectedGraphic;
        private PendingGraphicViewModel _selectedTextGraphic;
        private bool _showGraphicColorButton;
        private bool _showOutlineSize;
        private GraphicsLayer _graphicsLayer;
        /// <summary>
        /// Highlight marker drawn over a just-placed point while it is being moved;
        /// SelectedGraphic_PropertyChanged keeps it on the point.
        /// </summary>
        private Graphic _selPointGraphic;

        public ChatGraphicToolbarViewModel(MapWidgetViewModel mapWidget, MessagingViewModel messaging)
        {
            MapWidget = mapWidget;
            _messaging = messaging;
            _pendingGraphics = new ObservableCollection<PendingGraphicViewModel>();
            _pendingGraphicsRO = new ReadOnlyObservableCollection<PendingGraphicViewModel>(_pendingGraphics);
            // Default is opaque red (ARGB 255, 255, 10, 10); going through the property raises
            // change notification and reinstalls the handler when a tool is active.
            this.GraphicColor = Color.FromArgb(255, 255, 10, 10);
            this._lastUsedGraphicTool = ChatGraphicTool.Point;

        }

        public ChatGraphicTool GraphicTool
        {
            get
            {
                return _graphicTool;
            }
            set
            {
                // Choosing a drawing tool while a line or polygon is selected ends that edit
                // first; this relies on _editGeometry having been set.
                if (value != ChatGraphicTool.None && this.SelectedGraphic != null)
                    _editGeometry.StopEdit();
                SetProperty(ref _graphicTool, value, () => GraphicTool);
                // With no tool, the map handler is cleared so clicks stop creating graphics.
                if (_graphicTool == ChatGraphicTool.None)
                {
                    _messaging.MapWidget.InputHandler = null;
                    return;
                }
                InstallInputHandler();
            }
        }

        public MapWidgetViewModel MapWidget { get; private set; }

        public void Activate()
        {
            // A fresh feedback layer is created on every Activate and removed again by Deactivate.
            _graphicsLayer = MappingUtils.CreateFeedbackLayer(_messaging.MapWidget.Map, null);
            GraphicTool = _lastUsedGraphicTool;
            ShowGraphicColorButton = true;
            InstallInputHandler();
        }

        public void Deactivate()
        {
            // Order matters: the handler is detached first, then pending graphics are taken off
            // the layer while it is still on the map, then the layer itself is removed.
            _messaging.MapWidget.InputHandler = null;
            DeleteAllPendingGraphics();
            if (_graphicsLayer != null)
                _messaging.MapWidget.Map.Layers.Remove(_graphicsLayer);

        }

        internal GraphicsLayer GraphicsLayer { get { return _graphicsLayer; } }

        /// <summary>
        /// Reinstalling the handler makes the sketch symbol use the new colour; graphics already
        /// added keep the symbols they were built with.
        /// </summary>
        public Color GraphicColor
        {
            get
            {
                return _graphicColor;
            }
            set
            {
                SetProperty(ref _graphicColor, value, () => GraphicColor);
                InstallInputHandler();
            }
        }

        public bool ShowGraphicColorButton
        {
            get
            {
                return _showGraphicColorButton;
            }
            set
            {
                SetProperty(ref _showGraphicColorButton, value, () => ShowGraphicColorButton);
            }
        }

        public bool ShowOutlineSize
        {
            get
            {
                return _showOutlineSize;
            }
            set
            {
                SetProperty(ref _showOutlineSize, value, () => ShowOutlineSize);
            }
        }

        /// <summary>
        /// Only a selected graphic whose Shape is a Polygon shows opacity; with no selection or no
        /// shape it is false. It has no setter, so SelectedGraphic raises its change notification.
        /// </summary>
        public bool ShowSelectedOpacity
        {
            get
            {
                if (this.SelectedGraphic == null || this.SelectedGraphic.Shape == null)
                    return false;
                if (!(this.SelectedGraphic.Shape is ESRI.ArcGIS.Client.Geometry.Polygon))
                    return false;
                return true;
            }
        }

        public double Opacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                SetProperty(ref _opacity, value, () => Opacity);
            }
        }

        public PendingGraphicViewModel SelectedGraphic
        {
            get
            {
                return _selectedGraphic;
            }
            set
            {
                // Selecting a graphic hides the colour button; outline size is shown only when the
                // selected graphic's symbol is a LineSymbol.
                SetProperty(ref _selectedGraphic, value, () => SelectedGraphic);
                ShowGraphicColorButton = _selectedGraphic == null ? true : false;
                ShowOutlineSize = _selectedGraphic == null || !(_selectedGraphic.Graphic.Symbol is LineSymbol) ? false : true;
                NotifyPropertyChanged(() => ShowSelectedOpacity);
            }
        }

        public PendingGraphicViewModel SelectedTextGraphic
        {
            get
            {
                return _selectedTextGraphic;
            }
            set
            {
                SetProperty(ref _selectedTextGraphic, value, () => SelectedTextGraphic);
                ShowGraphicColorButton = _selectedTextGraphic == null ? true : false;
            }
        }

        /// <summary>
        /// Builds a new handler for the current tool on every call, replacing the map widget's
        /// existing one. Each handler's callback passes the finished geometry to PointCreated,
        /// TextCreated or PolyShapeCreated, and its Symbol is built from the current colour,
        /// opacity and width.
        /// </summary>
        private void InstallInputHandler()
        {
            if (GraphicTool == ChatGraphicTool.None)
                return;
            switch (GraphicTool)
            {
                case ChatGraphicTool.Point:
                    _messaging.MapWidget.InputHandler = new PointInputHandler(point =>
                        {
                            // Z and M are zeroed before the point is stored or sent.
                            point.Z = 0;
                            point.M = 0;
                            this.PointCreated(point);
                        }) { Symbol = CreateMarkerSymbol() };
                    break;
                case ChatGraphicTool.Line:
                    _defaultLineWidth = 2.0;
                    _messaging.MapWidget.InputHandler = new PolylineInputHandler(line =>
                    {
                        this.PolyShapeCreated(line);
                    }) { Symbol = CreateLineSymbol() };
                    break;
                case ChatGraphicTool.Freehand:
                    _defaultLineWidth = 2.0;
                    _messaging.MapWidget.InputHandler = new FreehandLineInputHandler(line =>
                    {
                        this.PolyShapeCreated(line);
                    }) { Symbol = CreateLineSymbol() };
                    break;
                case ChatGraphicTool.Polygon:
                    _messaging.MapWidget.InputHandler = new PolygonInputHandler(polygon =>
                    {
                        this.PolyShapeCreated(polygon);
                    }) { Symbol = CreateFillSymbol() };
                    break;
                case ChatGraphicTool.Ellipse:
                    _messaging.MapWidget.InputHandler = new SketchEllipse(polygon =>
                    {
                        this.PolyShapeCreated(polygon);
                    }) { Symbol = CreateFillSymbol() };
                    break;
                case ChatGraphicTool.Rectangle:
                    _messaging.MapWidget.InputHandler = new SketchRectangle((polygon) =>
                    {
                        this.PolyShapeCreated(polygon);
                    }) { Symbol = CreateFillSymbol() };
                    break;
                case ChatGraphicTool.RightArrow:
                    _messaging.MapWidget.InputHandler = new SketchRightArrow((polygon) =>
                    {
                        this.PolyShapeCreated(polygon);
                    }) { Symbol = CreateFillSymbol() };
                    break;
                case ChatGraphicTool.Text:
                    _messaging.MapWidget.InputHandler = new PointInputHandler(point =>
                    {
                        point.Z = 0;
                        point.M = 0;
                        this.TextCreated(point);
                    }) { Symbol = null };
                    break;
                case ChatGraphicTool.LineArrow:
                    _defaultLineWidth = 4.0;
                    _messaging.MapWidget.InputHandler = new PolylineArrowInputHandler(line => this.PolyShapeCreated(line)) { Symbol = CreateLineSymbol() };
                    break;
                case ChatGraphicTool.FreehandPolygon:
                    _defaultLineWidth = 2.0;
                    // Closes the freehand stroke into a ring by appending its first vertex, so a
                    // stroke A, B, C becomes the ring A, B, C, A. It is wrapped as a polygon,
                    // simplified through the geometry service, and the first result is passed on.
                    // Because the callback awaits the service, PolyShapeCreated runs only after
                    // the reply.
                    _messaging.MapWidget.InputHandler = new FreehandLineInputHandler(async line =>
                    {
                        if (line != null)
                        {
                            line.Paths[0].Add(line.Paths[0][0]);
                            var polygon = new Polygon();
                            polygon.SpatialReference = line.SpatialReference;
                            polygon.Rings.Add(line.Paths[0]);
                            var graphic = new Graphic() { Geometry = polygon };
                            var result = await _messaging.MapWidget.InputHandler.GeometryService.SimplifyTaskAsync(new Graphic[] { graphic });
                            this.PolyShapeCreated(result.Results[0].Geometry);
                        }

                    }) { Symbol = CreateLineSymbol() };
                    break;
            }
        }

        private void PointCreated(MapPoint point)
        {
            // With Ctrl held, points accumulate and the Point tool stays active; otherwise the new
            // point is highlighted, selected and handed to a move handler.
            bool ctrlPressed = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            if (ctrlPressed)
                AddPendingGraphic(point);
            else
            {
                _selPointGraphic = new Graphic()
                    {
                        Symbol = AppResources.Dictionary["SelectedMarkerSymbol"] as Symbol,
                        Geometry = point
                    };
                _graphicsLayer.Graphics.Add(_selPointGraphic);
                // Must run while GraphicTool is still Point, since it records the tool on the
                // pending graphic and in _lastUsedGraphicTool.
                AddPendingGraphic(point);
                // The None setter clears the input handler, so it has to come before the move
                // handler is assigned below.
                this.GraphicTool = ChatGraphicTool.None;
                this.SelectedGraphic = _pendingGraphics[_pendingGraphics.Count - 1];
                this.SelectedGraphic.Graphic.PropertyChanged += SelectedGraphic_PropertyChanged;
                _messaging.MapWidget.InputHandler = new MoveGraphicInputHandler(() =>
                {
                    // When the move ends, a separate copy of the final geometry becomes the Shape
                    // that SendGraphics sends; the listener and highlight are then removed and the
                    // selection cleared.
                    this.SelectedGraphic.Shape = Geometry.Clone(this.SelectedGraphic.Graphic.Geometry);
                    this.SelectedGraphic.Graphic.PropertyChanged -= SelectedGraphic_PropertyChanged;
                    _graphicsLayer.Graphics.Remove(_selPointGraphic);
                    this.SelectedGraphic = null;
                }) { Graphic = this.SelectedGraphic.Graphic };
            }
        }

        void SelectedGraphic_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Follows only Geometry changes on the selected graphic, so the highlight marker moves
            // with the point being dragged.
            if (e.PropertyNameIs(() => this.SelectedGraphic.Graphic.Geometry))
                _selPointGraphic.Geometry = this.SelectedGraphic.Graphic.Geometry;

        }

        /// <summary>
        /// AddPendingTextGraphic also switches the tool to None. When the move handler finishes,
        /// the display template replaces the editing one, and the symbol's text, foreground colour
        /// and font size are copied back into the pending graphic together with a copy of its
        /// geometry.
        /// </summary>
        private void TextCreated(Geometry shape)
        {
            if (shape == null)
                return;
            AddPendingTextGraphic(shape);
            this.SelectedTextGraphic = _pendingGraphics[_pendingGraphics.Count - 1];
            _messaging.MapWidget.InputHandler = new MoveGraphicInputHandler(() =>
                {
                    this.SelectedTextGraphic.Graphic.Symbol.ControlTemplate = AppResources.Dictionary["TextSymbolTemplate"] as ControlTemplate;
                    var symbol = this.SelectedTextGraphic.Graphic.Symbol as TextSymbol;
                    this.SelectedTextGraphic.Text = symbol.Text;
                    this.SelectedTextGraphic.Color = (symbol.Foreground as SolidColorBrush).Color;
                    this.SelectedTextGraphic.FontSize = symbol.FontSize;
                    this.SelectedTextGraphic.Shape = Geometry.Clone(this.SelectedTextGraphic.Graphic.Geometry);
                    this.SelectedTextGraphic = null;

                }) { Graphic = this.SelectedTextGraphic.Graphic };
        }

        /// <summary>
        /// With Ctrl held the tool stays active for further shapes. Otherwise the tool ends, the
        /// new graphic is selected, and it goes to the shared geometry editor. Rotate and scale are
        /// enabled only for polygons, so a line can only be moved, since SetEditGeometry turns
        /// vertex editing off.
        /// </summary>
        private void PolyShapeCreated(Geometry shape)
        {
            if (shape == null)
                return;
            AddPendingGraphic(shape);
            bool ctrlPressed = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            if (ctrlPressed)
                return;
            this.GraphicTool = ChatGraphicTool.None;
            this.SelectedGraphic = _pendingGraphics[_pendingGraphics.Count - 1];
            _messaging.MapWidget.InputHandler = null;
            _editGeometry.RotateEnabled = shape is Polygon;
            _editGeometry.ScaleEnabled = shape is Polygon;
            _editGeometry.IsEnabled = true;
            var zIndex = this.SelectedGraphic.Graphic.GetZIndex();
            _editGeometry.StartEdit(this.SelectedGraphic.Graphic);
            zIndex = this.SelectedGraphic.Graphic.GetZIndex();
        }

        private void OnGeometryEdit(object sender, EditGeometry.GeometryEditEventArgs e)
        {
            // Only a point move or a shape geometry change finishes an edit, and only while a
            // graphic is selected; other editor actions are ignored.
            if ((e.Action != EditGeometry.Action.PointMove && e.Action != EditGeometry.Action.ShapeGeometryChanged)
                || this.SelectedGraphic == null)
                return;
            // Saves a copy of the edited geometry, deselects, disables the editor and refreshes
            // the layer. InstallInputHandler then installs a handler for whatever GraphicTool is
            // now, or none when it is None.
            this.SelectedGraphic.Shape = Geometry.Clone(e.Geometry);
            this.SelectedGraphic = null;
            _editGeometry.IsEnabled = false;
            _graphicsLayer.Refresh();
            this.InstallInputHandler();
        }

        public void SendGraphics()
        {
            // Nothing is sent and no state changes when the list is empty.
            if (_pendingGraphics.Count == 0)
                return;
            // Ends an edit still in progress on the selected graphic before the list is read, and
            // detaches any move or edit handler.
            if (this.SelectedGraphic != null)
                _editGeometry.StopEdit();
            if (this.SelectedTextGraphic != null || this.SelectedGraphic != null)
                _messaging.MapWidget.InputHandler = null;
            List<ChatGraphic> chatGraphics = new List<ChatGraphic>();
            // Each ChatGraphic is built from the pending graphic's stored fields, not from its map
            // Graphic, so Shape is the geometry saved at creation or after the last finished move
            // or edit.
            foreach (var pendingGraphic in _pendingGraphics)
            {
                var graphic = new ChatGraphic()
                {
                    Color = pendingGraphic.Color,
                    Shape = pendingGraphic.Shape,
                    Opacity = pendingGraphic.Opacity,
                    GraphicTool = pendingGraphic.GraphicTool,
                    Text = pendingGraphic.Text,
                    FontSize = pendingGraphic.FontSize,
                    Size = pendingGraphic.Size
                };
                chatGraphics.Add(graphic);
            }
            _messaging.SendGraphics(chatGraphics);
            // After sending, pending graphics leave the map, the handler and the widget's toolbar
            // are cleared, and both selections are reset.
            DeleteAllPendingGraphics();
            _messaging.MapWidget.InputHandler = null;
            _messaging.MapWidget.Toolbar = null;
            SelectedTextGraphic = null;
            SelectedGraphic = null;
        }

        public void DeleteAllPendingGraphics()
        {
            // Each map graphic is removed from the feedback layer before the list is emptied. A
            // non-empty list needs the layer created by Activate.
            foreach (PendingGraphicViewModel pendingGraphic in _pendingGraphics)
                _graphicsLayer.Graphics.Remove(pendingGraphic.Graphic);
            _pendingGraphics.Clear();
        }

        public void Cancel()
        {
            // Drops all pending graphics without sending and clears the handler and toolbar;
            // selections are left as they are.
            DeleteAllPendingGraphics();
            _messaging.MapWidget.InputHandler = null;
            _messaging.MapWidget.Toolbar = null;
        }

        public ReadOnlyObservableCollection<PendingGraphicViewModel> PendingGraphics
        {
            get { return _pendingGraphicsRO; }
        }

        public void AddPendingGraphic(Geometry shape)
        {
            // A null shape adds nothing.
            if (shape == null)
                return;
            var graphic = new Graphic()
            {
                Symbol = CreateSymbol(shape),
                Geometry = shape
            };
            // Size is the marker size for a SimpleMarkerSymbol and the current line width
            // otherwise. For example, drawing a Polygon right after using LineArrow stores Size
            // 4.0, because the polygon tool does not reset the width.
            double size = _defaultLineWidth;
            if (graphic.Symbol is SimpleMarkerSymbol)
                size = ((SimpleMarkerSymbol)graphic.Symbol).Size;
            _graphicsLayer.Graphics.Add(graphic);
            _pendingGraphics.Add(new PendingGraphicViewModel()
            {
                Shape = shape,
                Opacity = Opacity,
                Color = GraphicColor,
                Graphic = graphic,
                GraphicTool = GraphicTool,
                Size = size
            });
            _lastUsedGraphicTool = GraphicTool;
        }

        public void AddPendingTextGraphic(Geometry pt)
        {
            if (pt == null)
                return;
            // Starts with the localized default text, the editing template and a 16-point font.
            var ts = new TextSymbol()
                {
                    Text = StringResources.Text,
                    ControlTemplate = AppResources.Dictionary["TextSymbolEditingTemplate"] as
                                      System.Windows.Controls.ControlTemplate
                };
            var textSymbol = ts;
            textSymbol.FontSize = 16.0;
            var graphic = new Graphic()
                {
                    Geometry = pt,
                    Symbol = textSymbol
                };
            _graphicsLayer.Graphics.Add(graphic);
            // The colour comes from a copy of the symbol's default foreground, not from
            // GraphicColor.
            var brush = textSymbol.Foreground.Clone() as SolidColorBrush;
            _pendingGraphics.Add(new PendingGraphicViewModel()
                {
                    Shape = pt,
                    Opacity = Opacity,
                    Color = brush.Color,
                    Graphic = graphic,
                    GraphicTool = GraphicTool,
                    Text = ts.Text,
                    FontSize = textSymbol.FontSize
                });
            // The Text tool is recorded before it is switched off, so Activate restores Text next
            // time.
            _lastUsedGraphicTool = GraphicTool;
            GraphicTool = ChatGraphicTool.None;
        }

        /// <summary>
        /// Configures the editor the view passes in: vertex editing off, moving on, bound to the
        /// map, and disabled until PolyShapeCreated selects a shape. Each call subscribes
        /// OnGeometryEdit to the given editor.
        /// </summary>
        public void SetEditGeometry(object o)
        {
            _editGeometry = o as EditGeometry;
            _editGeometry.EditVerticesEnabled = false;
            _editGeometry.MoveEnabled = true;
            _editGeometry.RotateEnabled = true;
            _editGeometry.ScaleEnabled = true;
            _editGeometry.Map = _messaging.MapWidget.Map;
            _editGeometry.IsEnabled = false;
            _editGeometry.GeometryEdit += new EventHandler<EditGeometry.GeometryEditEventArgs>(OnGeometryEdit);
        }

        internal Symbol CreateSymbol(Geometry shape)
        {
            // Picks fill, line or marker symbol by geometry type; any other geometry gets null.
            if (shape is Polygon)
                return CreateFillSymbol();
            else if (shape is Polyline)
                return CreateLineSymbol();
            else if (shape is MapPoint)
                return CreateMarkerSymbol();
            return null;
        }

        internal Symbol CreateMarkerSymbol()
        {
            // The marker is built at size 16 in the current colour; opacity is not passed for
            // markers.
            return _messaging.CreateMarkerSymbol(GraphicColor, 16);
        }

        internal Symbol CreateLineSymbol()
        {
            // Uses the width most recently set by InstallInputHandler.
            return _messaging.CreateLineSymbol(GraphicColor, Opacity, this._defaultLineWidth);
        }

        internal Symbol CreateFillSymbol()
        {
            return _messaging.CreateFillSymbol(GraphicColor, Opacity);
        }
    }
}
