/*
 * Hosts an add-in's web page in a WebControl on a horizontal toolbar and connects it to a map
 * widget. Activate creates the script handler and the control once, and Deactivate tears both
 * down. SetSize, drawing and size messages all use WebControl and ScriptHandler, so they rely on
 * Activate having run. Map drawing results and map size changes are sent to the page as named
 * messages through ScriptHandler. SetSize resizes the control and completes with its actual size
 * once layout has applied it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Addins;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Addin;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Addin
{
    internal class AddinToolbarViewModel : ViewModel, IScreen
    {
        private AddinToolViewModel _addinToolVM;
        private bool _isBusy;
        private WebControl _webControl;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddinToolbarViewModel" /> class.
        /// </summary>
        /// <param name="addinToolVM">The addin tool vm.</param>
        public AddinToolbarViewModel(AddinToolViewModel addinToolVM)
        {
            _addinToolVM = addinToolVM;
            MapWidget = addinToolVM.MapWidget;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is busy.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is busy; otherwise, <c>false</c>.
        /// </value>
        public bool IsBusy {
            get { return _isBusy; } private set { SetProperty(ref _isBusy, value); } }
        public Orientation Orientation { get { return Orientation.Horizontal; } }
        public MapWidgetViewModel MapWidget { get; private set; }
        public WebControl WebControl { get { return _webControl; } private set { SetProperty(ref _webControl, value); } }
        public IAddinScriptHandler ScriptHandler { get; private set; }

        /// <summary>
        /// Passes a null geometry, so DrawComplete always sends the cancelled payload, whatever
        /// isCancelled is.
        /// </summary>
        private void OnDrawCompleted(bool isCancelled)
        {
            DrawComplete(null, isCancelled);
        }

        /// <summary>
        /// Sends {"cancelled": true} when drawing was cancelled or produced no geometry, otherwise
        /// {"geometry": &lt;geometry JSON&gt;}, as a "DrawComplete" message to the page.
        /// </summary>
        private void DrawComplete(Geometry geometry, bool cancelled = false)
        {
            var data = new Dictionary<string, object>();
            if (cancelled || geometry == null)
            {
                data.Add("cancelled", true);
            }
            else
            {
                data.Add("geometry", geometry.ToJson());
            }

            ScriptHandler.PostMessage(data, "DrawComplete");
        }

        /// <summary>
        /// Awaits the first resize before subscribing to the map's SizeChanged, so
        /// "AvailableSizeChanged" messages start only after the initial size is settled.
        /// </summary>
        public async void SetInitialSize(double width, double height)
        {
            await SetSize(width, height);
            MapWidget.Map.SizeChanged += AvailableSizeChanged;
        }
        
        public async Task<Dictionary<string, object>> SetSize(double width, double height)
        {
            var tcs = new TaskCompletionSource<Dictionary<string, object>>();
            var size = new Dictionary<string, object>();
            // A non-positive dimension means keep the current one. If no dimension would change,
            // no SizeChanged event would fire and awaiting it would hang, so the current size is
            // returned at once. For example, width 0 and height 20 with ActualHeight 20 completes
            // immediately.
            if ((width <= 0 || width == WebControl.ActualWidth) && 
                (height <= 0 || height == WebControl.ActualHeight))
            {
                size.Add("width", WebControl.ActualWidth);
                size.Add("height", WebControl.ActualHeight);
                tcs.TrySetResult(size);
            }
            else
            {
                SizeChangedEventHandler handler = null;
                // Removes itself on the first call, so each request completes once and handlers do
                // not pile up. It is attached before Width and Height are set so the resulting
                // event is not missed.
                handler = (sender, e) =>
                {
                    WebControl.SizeChanged -= handler;
                    size.Add("width", WebControl.ActualWidth);
                    size.Add("height", WebControl.ActualHeight);
                    tcs.TrySetResult(size);
                };

                WebControl.SizeChanged += handler;
                WebControl.Width = width > 0 ? width : WebControl.Width;
                WebControl.Height = height > 0 ? height : WebControl.Height;
            }
            

            return await tcs.Task;
        }

        /// <summary>
        /// Looks up the map proxy by the widget's Id. The installed input handler calls
        /// DrawComplete with the sketched geometry.
        /// </summary>
        public void ActivateDrawing(ESRI.ArcGIS.AppCore.Widgets.Widgets.Addin.SketchShapeType geometryType)
        {
            var mapProxy = OperationViewProxy.Instance.GetMapWidgetProxy(MapWidget.Id);
            mapProxy.InstallInputHandler(geometryType, DrawComplete);
        }

        public void DeactivateDrawing()
        {
            MapWidget.InputHandler = null;
        }

        /// <summary>
        /// Wraps the new map size as an "availableSize" pair holding width and height.
        /// </summary>
        private void AvailableSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var changed = new Dictionary<string, double>();
            changed.Add("width", e.NewSize.Width);
            changed.Add("height", e.NewSize.Height);

            ScriptHandler.PostMessage(new KeyValuePair<string, object>("availableSize", changed), "AvailableSizeChanged");
        }

        #region IScreen Members
        public void Activate()
        {
            // Makes Activate a no-op while a control already exists.
            if (WebControl != null)
            {
                return;
            }

            IsBusy = true;

            // The handler is created and activated before the control, so the control receives it
            // at construction.
            ScriptHandler = new AddinScriptHandler(_addinToolVM, _addinToolVM.AddinTool.AddinInfo.UseDataFromView, _addinToolVM.AddinTool.AddinInfo.AccessPortalServices);
            ScriptHandler.Activate();
            WebControl = new WebControl
            {
                ScriptHandler = ScriptHandler,
                Source = _addinToolVM.Url,
                DisposePolicy = DisposePolicy.OnDeactivate,
                AllowDebug = _addinToolVM.AddinTool.AddinInfo.IsLocalItem,
                Width = 100,
                Height = 20
            };

            // IsBusy stays true until the hosted page reports ready.
            WebControl.OnReady += (param0, param1) => { IsBusy = false;  };
        }

        public void Deactivate()
        {
            // Makes Deactivate a no-op when not active.
            if (WebControl == null)
            {
                return;
            }

            // Drawing and map size events post through ScriptHandler. They are detached before
            // ScriptHandler is nulled so no later callback reaches a null handler.
            DeactivateDrawing();
            MapWidget.Map.SizeChanged -= AvailableSizeChanged;
            ScriptHandler.Deactivate();
            ScriptHandler = null;
            WebControl.Dispose();
            WebControl = null;
        }
        #endregion

        /// <summary>
        /// Cancellation is delegated to the owning tool view model.
        /// </summary>
        public void Cancel()
        {
            _addinToolVM.Deactivate();
        }
    }
}
