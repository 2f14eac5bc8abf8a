/*
 * Backs the map status bar: the home, zoom-in and zoom-out commands, a zoom slider value, and a
 * readout of the mouse position. It listens to the map widget view model for a new Map, and then
 * hooks that map's extent, layer-initialisation and mouse events. The first non-null extent it
 * sees becomes the home extent. ZoomLevel maps the map's resolution onto 0..1 on a log scale,
 * where 1 is fully zoomed in. Coordinates has a value only while ShowCoordinates is on and the
 * mouse is over the map.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map
{
    class MapStatusBarViewModel : ViewModel
    {
        private MapWidgetViewModel _mapWidget;
        private Envelope _defaultExtent;
        private MapPoint _currentMousePoint;

        public MapStatusBarViewModel(MapWidgetViewModel mapWidget)
        {
            _mapWidget = mapWidget;
            // Watches two sources: the view model, for Map replacement, and its widget model, for
            // the coordinate display settings.
            _mapWidget.PropertyChanged += _mapWidget_PropertyChanged;
            _mapWidget.MapWidget.PropertyChanged += OnMapWidgetPropertyChanged;
        }

        private void _mapWidget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            MapWidgetViewModel mapVM = sender as MapWidgetViewModel;
            if (e.PropertyNameIs<Client.Map>(() => mapVM.Map))
            {
                NotifyPropertyChanged(() => CanSlide);
                NotifyPropertyChanged(() => ZoomLevel);
                mapVM.Map.ExtentChanged += Map_ExtentChanged;
                // Applies the current ShowCoordinates setting to the newly set map's mouse events.
                OnShowCoordinatesChanged();
                mapVM.Map.Layers.LayersInitialized += Layers_LayersInitialized;
                // Extent may still be null at this point, in which case Map_ExtentChanged fills in
                // the home extent later.
                _defaultExtent = mapVM.Map.Extent;
            }
        }

        private void OnMapWidgetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyNameIs(() => _mapWidget.MapWidget.ShowCoordinates))
            {
                OnShowCoordinatesChanged();
                return;
            }

            if (e.PropertyNameIs(() => _mapWidget.MapWidget.CoordinateNotation))
            {
                NotifyPropertyChanged(() => CoordinateNotation);
                return;
            }
        }

        private void OnShowCoordinatesChanged()
        {
            if (_mapWidget.MapWidget.ShowCoordinates)
            {
                // MouseEnter goes to the move handler so that the readout updates as soon as the
                // pointer enters.
                _mapWidget.Map.MouseEnter += OnMapMouseMoved;
                _mapWidget.Map.MouseLeave += OnMapMouseLeft;
                _mapWidget.Map.MouseMove += OnMapMouseMoved;
            }
            else
            {
                _mapWidget.Map.MouseEnter -= OnMapMouseMoved;
                _mapWidget.Map.MouseLeave -= OnMapMouseLeft;
                // Removing handlers that were never added has no effect, so this branch is
                // harmless when coordinates were already off.
                _mapWidget.Map.MouseMove -= OnMapMouseMoved; 
            }
            NotifyPropertyChanged(() => ShowCoordinates);
            NotifyPropertyChanged(() => Coordinates);
        }

        private void OnMapMouseMoved(object sender, MouseEventArgs e)
        {
            if (!ShowCoordinates)
                return;

            // Converts the pointer's pixel position, relative to the map control, into map
            // coordinates.
            _currentMousePoint = _mapWidget.Map.ScreenToMap(e.GetPosition(_mapWidget.Map));
            NotifyPropertyChanged(() => Coordinates );
        }

        private void OnMapMouseLeft(object sender, MouseEventArgs e)
        {
            // Clearing the point makes Coordinates return null, which empties the readout while
            // the pointer is off the map.
            _currentMousePoint = null;
            NotifyPropertyChanged(() => Coordinates);
        }

        private void Layers_LayersInitialized(object sender, EventArgs args)
        {
            NotifyPropertyChanged(() => CanSlide);
            NotifyPropertyChanged(() => ZoomLevel);
        }

        private void Map_ExtentChanged(object sender, ExtentEventArgs e)
        {
            NotifyPropertyChanged(() => ZoomLevel);
            // Keeps only the first extent seen, so later pans and zooms do not move the home
            // extent.
            _defaultExtent = _defaultExtent  ?? _mapWidget.Map.Extent;
        }

        public void ZoomHome()
        {
            if (_mapWidget.Map != null)
                _mapWidget.Map.ZoomTo(_defaultExtent);
        }

        public void ZoomIn()
        {
            _mapWidget.Map.Zoom(_mapWidget.Map.ZoomFactor);
        }

        public void ZoomOut()
        {
            // The reciprocal of ZoomFactor zooms out by the same step; for example, a factor of 2
            // gives 0.5.
            _mapWidget.Map.Zoom(1 / _mapWidget.Map.ZoomFactor);
        }

        public double ZoomLevel
        {
            get
            {
                if (_mapWidget.Map == null ||  !CanSlide)
                    return 0;

                double originalMax = Math.Log10(_mapWidget.Map.MaximumResolution);
                double originalMin = Math.Log10(_mapWidget.Map.MinimumResolution);

                // Example: with MinimumResolution 1 and MaximumResolution 1000, the logs are 0 and
                // 3. A resolution of 10 has log 1, so the result is 1 − 1/3 ≈ 0.667. Values
                // outside the bounds are clamped to 0 or 1.
                return Math.Min(1, Math.Max(1 - (Math.Log10(_mapWidget.Map.Resolution)- originalMin) / (originalMax - originalMin), 0));
            }
            set
            {
                if (_mapWidget.Map == null)
                    return;

                double originalMax = Math.Log10(_mapWidget.Map.MaximumResolution);
                double originalMin = Math.Log10(_mapWidget.Map.MinimumResolution);

                // Inverse of the getter. With the same bounds, a value of 0.667 gives an exponent
                // of 0.333×3 + 0 = 1, so the map zooms to a resolution of 10.
                double initialResultExpo = (1 - value) * (originalMax - originalMin) + originalMin;
                var initialResult = Math.Pow(10, initialResultExpo);
                _mapWidget.Map.ZoomToResolution(initialResult);
            }
        }

        public bool CanSlide
        {
            get
            {
                // The slider is disabled when any resolution is NaN, or when the bounds are the
                // extreme values MaxValue and Epsilon; the log scale above needs finite, real
                // bounds.
                if (_mapWidget.Map == null || Double.IsNaN(_mapWidget.Map.Resolution) ||
                    Double.IsNaN(_mapWidget.Map.MaximumResolution) ||
                    Double.IsNaN(_mapWidget.Map.MinimumResolution) ||
                    _mapWidget.Map.MaximumResolution == Double.MaxValue ||
                    _mapWidget.Map.MinimumResolution == Double.Epsilon)
                    return false;

                return true;
            }
        }

        public bool ShowCoordinates
        {
            get
            {
                return _mapWidget.MapWidget.ShowCoordinates;
            }
        }

        public CoordinateNotation CoordinateNotation
        {
            get
            {
                return _mapWidget.MapWidget.CoordinateNotation;
            }
        }

        public string Coordinates
        {
            get
            {
                // Formats the stored point in the widget's chosen notation.
                if (ShowCoordinates && _currentMousePoint != null)
                    return CoordinateConversions.GetCoordinates(CoordinateNotation, _currentMousePoint);
                else
                    return null;
            }
        }
    }
}
