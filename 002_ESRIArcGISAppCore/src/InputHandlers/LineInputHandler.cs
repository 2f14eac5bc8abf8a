/*
 * Draws a polyline on the map from clicks and hands the finished geometry to a callback. Attach
 * subscribes to the map's mouse and key events and creates a feedback layer. The first click
 * starts a graphic whose last vertex follows the mouse, and the next click, or a second press at
 * the same spot, completes it. Completion removes the graphic, simplifies the geometry through the
 * base class and passes the result to the callback, while Escape cancels with null. Subclasses
 * hook in through the protected virtual methods.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Mapping;
using PointCollection = ESRI.ArcGIS.Client.Geometry.PointCollection;

namespace ESRI.ArcGIS.AppCore.InputHandlers
{
  /// <summary>
  /// Handles click events to generate a predefined polyline.
  /// </summary>
  class LineInputHandler : InputHandler
  {
    #region Members

    /// <summary>
    /// Receives the simplified polyline on completion, or null when Escape cancels.
    /// </summary>
    readonly Action<Polyline> _completeAction;
    protected GraphicsLayer _graphicsLayer;
    protected Graphic _graphic;
    /// <summary>
    /// Screen position of the last mouse-down, used to detect a second press at the same spot.
    /// </summary>
    private Point _click;
    /// <summary>
    /// Set by any mouse move or by a same-spot completion, so the following mouse-up adds no
    /// vertex.
    /// </summary>
    private bool _mouseMoved;
    private SpatialReference _spatialReference;
    /// <summary>
    /// True while simplification is awaited; Escape is ignored during that time.
    /// </summary>
    private bool _isCompleting;

    #endregion

    #region Constructor
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="completeAction">The complete action.</param>
    public LineInputHandler(Action<Polyline> completeAction)
    {
      _completeAction = completeAction;
      Symbol = new SimpleLineSymbol
      {
        Color = new SolidColorBrush(Colors.Blue),
        Width = 2.0
      };
    }
    #endregion

    #region Methods

    protected virtual void OnMouseMove(MapPoint mapPoint) { }

    protected virtual void OnAttached() { }

    protected virtual void OnDetached() { }

    protected virtual void OnComplete(Polyline polyline) { }
    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the polyline symbol.
    /// </summary>
    public Symbol Symbol { get; set; }

    #endregion
    #region InputHandler

    public override void Attach(IMapScreen mapScreen)
    {
      mapScreen.Map.MouseMove += map_MouseMove;
      mapScreen.Map.MouseLeftButtonDown += map_MouseLeftButtonDown;
      mapScreen.Map.MouseLeftButtonUp += map_MouseLeftButtonUp;
      mapScreen.Map.KeyDown += map_KeyDown;
      _graphicsLayer = MappingUtils.CreateFeedbackLayer(mapScreen.Map, null);
      // The map's spatial reference is cloned here and later stamped on the finished geometry.
      _spatialReference = mapScreen.Map.SpatialReference.Clone();
      OnAttached();
    }

    public override void Detach(IMapScreen mapScreen)
    {
      OnDetached();
      mapScreen.Map.MouseMove -= map_MouseMove;
      mapScreen.Map.MouseLeftButtonDown -= map_MouseLeftButtonDown;
      mapScreen.Map.MouseLeftButtonUp -= map_MouseLeftButtonUp;
      mapScreen.Map.KeyDown -= map_KeyDown;
      mapScreen.Map.Layers.Remove(_graphicsLayer);
    }

    #region Event Handlers

    private void map_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape && !_isCompleting)
      {
        e.Handled = true;

        // cancel
        _graphicsLayer.Graphics.Remove(_graphic);
        _completeAction.Invoke(null);
        _graphic = null;
      }
    }

    private void map_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      _mouseMoved = false;
      Map map = sender as Map;
      Point position = e.GetPosition(map);
      // A press at the exact screen spot of the previous press ends the line while drawing. The
      // trailing vertex that tracks the mouse is dropped first, so only clicked points remain.
      if (position == _click && _graphic != null)
      {
        // Marking the mouse as moved stops the matching mouse-up from adding a vertex or
        // completing a second time.
        _mouseMoved = true;
        e.Handled = true;
        PointCollection points = ((Polyline)_graphic.Geometry).Paths[0];
        points.RemoveAt(points.Count - 1);

        CompletePolyline();
      }
      _click = position;
    }

    private void map_MouseMove(object sender, MouseEventArgs e)
    {
      _mouseMoved = true;
      Map map = sender as Map;
      MapPoint mapPoint = map.ScreenToMap(e.GetPosition(map));
      UpdateLastVertex(mapPoint);
      OnMouseMove(mapPoint);
    }

    private void map_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      // A drag between press and release adds no vertex.
      if (_mouseMoved) return;
      Map map = sender as Map;
      MapPoint mapPoint = map.ScreenToMap(e.GetPosition(map));
      AddVertex(mapPoint);
    }
    #endregion

    #endregion
    #region Vertex
    private async void CompletePolyline()
    {
      Graphic graphic = _graphic;
      // OnComplete receives the unsimplified polyline before it is removed from the layer.
      OnComplete((Polyline)graphic.Geometry);
      _graphicsLayer.Graphics.Remove(graphic);
      graphic.Geometry.SpatialReference = _spatialReference;
      // The graphic is cleared before the await, so a click during simplification no longer sees
      // the old graphic.
      _graphic = null;
      _isCompleting = true;
      var geometry = await Simplify(graphic);
      _isCompleting = false;
      _completeAction.Invoke((Polyline)geometry);
    }

    private void UpdateLastVertex(MapPoint mapPoint)
    {
      if (_graphic == null) return;
      Polyline polyline = _graphic.Geometry as Polyline;
      polyline.Paths[0][polyline.Paths[0].Count - 1] = mapPoint;
    }

    private void AddVertex(MapPoint mapPoint)
    {
      if (_graphic == null)
      {
        // create a new graphic
        Polyline polyline = new Polyline
        {
          SpatialReference = mapPoint.SpatialReference
        };
        polyline.Paths.Add(new PointCollection());
        // Both vertices start at the clicked point, and the second is the one UpdateLastVertex
        // moves with the mouse.
        polyline.Paths[0].Add(mapPoint);
        polyline.Paths[0].Add(mapPoint);
        _graphic = new Graphic { Symbol = Symbol, Geometry = polyline };
        _graphicsLayer.Graphics.Add(_graphic);
      }
      else
      {
        // complete line
        CompletePolyline();
      }
    }

    #endregion
  }
}
