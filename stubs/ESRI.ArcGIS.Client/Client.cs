// Stand-in for the mapping runtime's map, layers and graphics (values kept, nothing drawn); a feature layer reads its
// description and attachments from its service.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.Client.FeatureService;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Symbols;

namespace ESRI.ArcGIS.Client
{
    public abstract class Notifier : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (Equals(field, value)) return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public delegate void GraphicMouseEventHandler(object sender, System.Windows.Input.MouseButtonEventArgs e);

    public class Graphic : Notifier
    {
        Geometry.Geometry _geometry; Symbol _symbol; bool _selected; int _zIndex;
        public Geometry.Geometry Geometry { get => _geometry; set => Set(ref _geometry, value); }
        public Symbol Symbol { get => _symbol; set => Set(ref _symbol, value); }
        public bool Selected { get => _selected; set => Set(ref _selected, value); }
        public IDictionary<string, object> Attributes { get; } = new Dictionary<string, object>();
        public void Select() => Selected = true;
        public int GetZIndex() => _zIndex;
        public void SetZIndex(int value) => _zIndex = value;
        public void AnimatePosition(MapPoint position) { if (position != null) Geometry = position.Clone(); }
        public void CopyAttributes(Graphic source) { foreach (var a in source.Attributes) Attributes[a.Key] = a.Value; }
        public event GraphicMouseEventHandler MouseLeftButtonDown;
    }

    public class GraphicCollection : ObservableCollection<Graphic>
    {
        public GraphicCollection() { }
        public GraphicCollection(IEnumerable<Graphic> graphics) : base(graphics) { }
        public void AddRange(IEnumerable<Graphic> graphics) { foreach (var g in graphics.ToList()) Add(g); }
    }

    public abstract class Layer : Notifier
    {
        string _id, _displayName; bool _visible = true; double _opacity = 1;
        public string ID { get => _id; set => Set(ref _id, value); }
        public string DisplayName { get => _displayName; set => Set(ref _displayName, value); }
        public bool Visible { get => _visible; set => Set(ref _visible, value); }
        public double Opacity { get => _opacity; set => Set(ref _opacity, value); }
        public double MinimumResolution { get; set; }
        public double MaximumResolution { get; set; } = double.PositiveInfinity;
        internal bool IsBasemap { get; set; }
        public bool IsInitialized { get; private set; }
        public Exception InitializationFailure { get; protected set; }
        public virtual SpatialReference SpatialReference { get; set; }
        public event EventHandler<EventArgs> Initialized;
        public void Initialize()
        {
            if (IsInitialized) return;
            IsInitialized = true;
            if (InitializationFailure == null) Initialized?.Invoke(this, EventArgs.Empty);
        }

        // A layer on a map initializes from its service's description (layers without a service at once).
        internal virtual Task ReadServiceAsync() => Task.FromResult(0);
        internal async void InitializeOnMap()
        {
            try { await ReadServiceAsync(); }
            catch (Exception e) { InitializationFailure = e; }
            Initialize();
        }

        internal static LayerInfo[] ReadLayers(IDictionary<string, object> service) =>
            service.List("layers").Select(l => new LayerInfo { ID = (int)l.Num("id"), Name = l.Str("name"), MinScale = l.Num("minScale"), MaxScale = l.Num("maxScale"),
                DefaultVisibility = l.Bool("defaultVisibility") ?? true }).ToArray();
    }

    public class LayerCollection : ObservableCollection<Layer>
    {
        public Layer this[string id] => this.FirstOrDefault(l => l.ID == id);
        public event EventHandler LayersInitialized;
        protected override void InsertItem(int index, Layer item)
        {
            base.InsertItem(index, item);
            item.Initialized += (s, e) => { if (this.All(l => l.IsInitialized)) LayersInitialized?.Invoke(this, EventArgs.Empty); };
        }
    }

    public abstract class GroupLayerBase : Layer
    {
        public LayerCollection ChildLayers { get; set; } = new LayerCollection();
        public static IEnumerable<Layer> EnumerateLeaves(IEnumerable<Layer> layers) =>
            layers.SelectMany(l => l is GroupLayerBase g ? EnumerateLeaves(g.ChildLayers) : new[] { l });
    }

    public static class LayerExtensions
    {
        public static IEnumerable<Layer> EnumerateLeaves(this IEnumerable<Layer> layers) => GroupLayerBase.EnumerateLeaves(layers);
    }

    public class GroupLayer : GroupLayerBase { }
    public class AcceleratedDisplayLayers : GroupLayerBase { }

    public interface IRenderer { }

    public class GraphicsLayer : Layer
    {
        public GraphicCollection Graphics { get; set; } = new GraphicCollection();
        public IRenderer Renderer { get; set; }
        object _mapTip;
        public FrameworkElement MapTip { get => (FrameworkElement)_mapTip; set => _mapTip = value; }
        public IEnumerable<Graphic> SelectedGraphics => Graphics.Where(g => g.Selected);
        public void ClearGraphics() => Graphics.Clear();
        public void ClearSelection() { foreach (var g in Graphics) g.Selected = false; }
        /// <summary>
        /// Empty in this stub, whereas the runtime's Refresh redraws the layer.
        /// </summary>
        public void Refresh() { }
        /// <summary>
        /// Both overloads always return nothing in this stub, unlike the runtime, which returns the
        /// graphics found at that place on screen.
        /// </summary>
        public IEnumerable<Graphic> FindGraphicsInHostCoordinates(Rect rect, int maxHits) => Enumerable.Empty<Graphic>();
        public IEnumerable<Graphic> FindGraphicsInHostCoordinates(Point point, int maxHits) => Enumerable.Empty<Graphic>();
        public event EventHandler<GraphicMouseButtonEventArgs> MouseRightButtonDown;
    }

    public class GraphicMouseButtonEventArgs : EventArgs
    {
        public Graphic Graphic { get; set; }
        /// <summary>
        /// Always (0,0) here, unlike the runtime, which gives the mouse position relative to the
        /// element.
        /// </summary>
        public Point GetPosition(UIElement relativeTo) => new Point();
    }

    public class FeatureLayer : GraphicsLayer
    {
        public enum QueryMode { Snapshot, OnDemand }
        object _selectionColor;
        public string Url { get; set; }
        public string ServiceUri => Url;
        public string Where { get; set; }
        public QueryMode Mode { get; set; }
        public double MaxAllowableOffset { get; set; }
        public double Version { get; set; }
        public bool AutoSave { get; set; } = true;
        public bool DisableClientCaching { get; set; }
        public bool ValidateEdits { get; set; } = true;
        public System.Windows.Media.Brush SelectionColor { get => (System.Windows.Media.Brush)_selectionColor; set => _selectionColor = value; }
        public FeatureLayerInfo LayerInfo { get; set; }
        /// <summary>
        /// Empty here, whereas the runtime's Update queries the service again for the layer's
        /// features.
        /// </summary>
        public void Update() { }
        internal override Task ReadServiceAsync() => InitializeLayer(false);

        // Reads the layer's description from its service.
        public async Task<bool> InitializeLayer(bool includeTables)
        {
            if (LayerInfo == null && InitializationFailure == null)
            {
                try { LayerInfo = FeatureLayerInfo.Read(await Rest.Json(Url, null, false, null, CancellationToken.None).ConfigureAwait(false)); }
                catch (Exception e) { InitializationFailure = e; }
            }
            Initialize();
            return InitializationFailure == null;
        }
        public Field FindField(string name) => LayerInfo?.Fields.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        public Graphic FindGraphic(object graphicOrId)
        {
            if (graphicOrId is Graphic same && Graphics.Contains(same)) return same;
            var oidField = LayerInfo?.ObjectIdField;
            if (oidField == null) return null;
            object id = graphicOrId is Graphic g ? (g.Attributes.TryGetValue(oidField, out var v) ? v : null) : graphicOrId;
            return id == null ? null : Graphics.FirstOrDefault(x => x.Attributes.TryGetValue(oidField, out var o) && Convert.ToString(o) == Convert.ToString(id));
        }
        public Task<IList<Graphic>> FindGraphicsAsync(Geometry.Geometry geometry, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var extent = geometry?.Extent;
            IList<Graphic> hits = Graphics.Where(x => extent != null && extent.Intersects(x.Geometry?.Extent)).ToList();
            return Task.FromResult(hits);
        }
        public async void QueryAttachmentInfos(Graphic graphic, Action<IEnumerable<AttachmentInfo>> callback, Action<Exception> errorCallback)
        {
            IEnumerable<AttachmentInfo> infos;
            try
            {
                var featureUrl = Url.TrimEnd('/') + "/" + Convert.ToString(graphic.Attributes[LayerInfo.ObjectIdField], System.Globalization.CultureInfo.InvariantCulture) + "/attachments";
                var answer = await Rest.Json(featureUrl, null, false, null, CancellationToken.None);
                // Only the number of attachments is kept: each entry is a default AttachmentInfo
                // carrying none of the service's values, unlike the runtime.
                infos = answer.List("attachmentInfos").Select(a => new AttachmentInfo()).ToList();
            }
            catch (Exception e) { errorCallback?.Invoke(e); return; }
            callback(infos);
        }
    }

    public class LayerInfo
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public double MinScale { get; set; }
        public double MaxScale { get; set; }
        internal bool DefaultVisibility { get; set; }
    }

    public abstract class DynamicLayer : Layer
    {
        /// <summary>
        /// No redraw in this stub, as with the Refresh of graphics and tiled layers, unlike the
        /// runtime.
        /// </summary>
        public void Refresh() { }
    }

    public class Lod
    {
        public double Resolution { get; set; }
    }

    public class TileInfo
    {
        public Lod[] Lods { get; set; } = new Lod[0];
    }

    public abstract class TiledLayer : Layer
    {
        public TileInfo TileInfo { get; set; } = new TileInfo();
        public void Refresh() { }
    }

    public class ArcGISDynamicMapServiceLayer : DynamicLayer
    {
        public string Url { get; set; }
        public LayerInfo[] Layers { get; set; }
        public int[] VisibleLayers { get; set; }
        internal override async Task ReadServiceAsync()
        {
            var service = await Rest.Json(Url, null, false, null, CancellationToken.None);
            Layers = ReadLayers(service);
            SpatialReference = Tasks.TaskBase.ReadSr(service.Obj("spatialReference"));
        }
    }

    public class ArcGISImageServiceLayer : DynamicLayer
    {
        public string Url { get; set; }
        internal override async Task ReadServiceAsync() =>
            SpatialReference = Tasks.TaskBase.ReadSr((await Rest.Json(Url, null, false, null, CancellationToken.None)).Obj("spatialReference"));
    }

    public class ArcGISTiledMapServiceLayer : TiledLayer
    {
        public string Url { get; set; }
        public LayerInfo[] Layers { get; set; }
        public bool GetLayerVisibility(int layerId) => Layers.Any(l => l.ID == layerId && l.DefaultVisibility);
        internal override async Task ReadServiceAsync()
        {
            var service = await Rest.Json(Url, null, false, null, CancellationToken.None);
            Layers = ReadLayers(service);
            SpatialReference = Tasks.TaskBase.ReadSr(service.Obj("spatialReference"));
            TileInfo = new TileInfo { Lods = service.Obj("tileInfo").List("lods").Select(l => new Lod { Resolution = l.Num("resolution") }).ToArray() };
        }
    }

    public class EditGeometry
    {
        public enum Action { PointMove, ShapeGeometryChanged, EditStarted, EditCompleted }
        public class GeometryEditEventArgs : EventArgs
        {
            public Action Action { get; set; }
            public Geometry.Geometry Geometry { get; set; }
        }
        public Map Map { get; set; }
        public bool IsEnabled { get; set; }
        public bool EditVerticesEnabled { get; set; } = true;
        public bool MoveEnabled { get; set; } = true;
        public bool RotateEnabled { get; set; }
        public bool ScaleEnabled { get; set; }
        public Graphic Graphic { get; private set; }
        public event EventHandler<GeometryEditEventArgs> GeometryEdit;
        public bool StartEdit(Graphic graphic)
        {
            if (!IsEnabled || graphic == null) return false;
            Graphic = graphic;
            GeometryEdit?.Invoke(this, new GeometryEditEventArgs { Action = Action.EditStarted, Geometry = graphic.Geometry });
            return true;
        }
        public void StopEdit()
        {
            var g = Graphic;
            if (g == null) return;
            Graphic = null;
            GeometryEdit?.Invoke(this, new GeometryEditEventArgs { Action = Action.EditCompleted, Geometry = g.Geometry });
        }
    }

    public class Field
    {
        public enum FieldType { Unknown, SmallInteger, Integer, Single, Double, String, Date, OID, GUID, GlobalID }
        public string Name { get; set; }
        public string FieldName => Name;
        public string Alias { get; set; }
        public FieldType Type { get; set; }
        public int Length { get; set; }
        public bool Editable { get; set; }
        public Domain Domain { get; set; }
    }

    public class ExtentEventArgs : EventArgs
    {
        public ExtentEventArgs(Envelope newExtent) { NewExtent = newExtent; }
        public Envelope NewExtent { get; }
    }

    public class ProgressEventArgs : EventArgs
    {
        public int Progress { get; set; }
    }

    public enum GestureType { None, Tap, DoubleTap, Hold, PressAndHold, Drag, DragComplete }

    public class Map : Control
    {
        public class MapGestureEventArgs : EventArgs
        {
            public GestureType Gesture { get; set; }
            public MapPoint MapPoint { get; set; }
            public bool Handled { get; set; }
            /// <summary>
            /// Both members give nothing here: the position is always (0,0) and no graphics are
            /// found, unlike the runtime.
            /// </summary>
            public Point GetPosition(UIElement relativeTo) => new Point();
            public IEnumerable<Graphic> DirectlyOver(double radius, IEnumerable<GraphicsLayer> layers) => Enumerable.Empty<Graphic>();
        }

        Envelope _extent;
        public Map()
        {
            Layers.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null) foreach (Layer l in e.NewItems) l.InitializeOnMap();
            };
        }
        public LayerCollection Layers { get; } = new LayerCollection();
        public Envelope Extent
        {
            get => _extent;
            // The new extent is applied at once with one ExtentChanging and one ExtentChanged. The
            // runtime map can animate the change and raise ExtentChanging along the way.
            set { ExtentChanging?.Invoke(this, new ExtentEventArgs(value)); _extent = value; ExtentChanged?.Invoke(this, new ExtentEventArgs(value)); }
        }
        public SpatialReference SpatialReference => _extent?.SpatialReference ?? Layers.Select(l => l.SpatialReference).FirstOrDefault(s => s != null);
        public double Resolution => _extent == null || ActualWidth <= 0 ? double.NaN : _extent.Width / ActualWidth;
        public double Scale => Resolution * 96 / 0.0254 * (SpatialReference.IsGeographic(SpatialReference) ? Math.PI * 6378137 / 180 : 1);
        public double MinimumResolution { get; set; }
        public double MaximumResolution { get; set; } = double.MaxValue;
        public double ZoomFactor { get; set; } = 2;
        public bool SnapToLevels { get; set; }
        public bool WrapAround { get; set; }
        public event EventHandler<ExtentEventArgs> ExtentChanged;
        public event EventHandler<ExtentEventArgs> ExtentChanging;
        public event EventHandler<ProgressEventArgs> Progress;
        public event EventHandler<MapGestureEventArgs> MapGesture;

        public void ZoomTo(Geometry.Geometry geometry) { if (geometry?.Extent != null) Extent = geometry.Extent; }
        public void Zoom(double factor) { if (_extent != null && factor > 0) Extent = _extent.Expand(1 / factor); }
        public void ZoomToResolution(double resolution)
        {
            if (_extent == null || ActualWidth <= 0 || double.IsNaN(Resolution)) return;
            Extent = _extent.Expand(resolution / Resolution);
        }
        public void PanTo(Geometry.Geometry geometry)
        {
            if (geometry?.Extent == null || _extent == null) return;
            MapPoint c = geometry.Extent.GetCenter(), o = _extent.GetCenter();
            double dx = c.X - o.X, dy = c.Y - o.Y;
            Extent = new Envelope(_extent.XMin + dx, _extent.YMin + dy, _extent.XMax + dx, _extent.YMax + dy) { SpatialReference = _extent.SpatialReference };
        }
        public MapPoint ScreenToMap(Point screenPoint)
        {
            var r = Resolution;
            if (double.IsNaN(r)) return null;
            return new MapPoint(_extent.XMin + screenPoint.X * r, _extent.YMax - screenPoint.Y * r, _extent.SpatialReference);
        }
        public Point MapToScreen(MapPoint mapPoint)
        {
            var r = Resolution;
            if (double.IsNaN(r) || mapPoint == null) return new Point(double.NaN, double.NaN);
            return new Point((mapPoint.X - _extent.XMin) / r, (_extent.YMax - mapPoint.Y) / r);
        }
    }
}
