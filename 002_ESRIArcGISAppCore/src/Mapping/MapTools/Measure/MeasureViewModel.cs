using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.InputHandlers;
using ESRI.ArcGIS.Client.Toolkit;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Toolkit.DataSources;
using ESRI.ArcGIS.Client.Symbols;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Resources.Localization;
using ESRI.ArcGIS.AppCore.Resources;

using System.Globalization;
using System.Threading.Tasks;
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Mapping.MapTools.Measure
{
    public class MeasureViewModel : ViewModel, IScreen
    {
        private MeasureType _measureType = MeasureType.None;
        private double? _measureValueInMeters;
        private string _measureValue;

        private MapPoint _measurePoint;
        private Graphic _measureGraphic;
        private string _selectedUnit;
        private string[] _units;

        #region Measure Units

        //Point
        private string[] _pointUnits = new string[]{StringResources.DegreesMinutesSeconds,
                                    StringResources.DegreesDecimalMinutes,
                                    StringResources.DecimalDegrees,
                                    StringResources.GlobalAreaReferenceSystem,
                                    StringResources.WorldGeographicReferenceSystem,
                                    StringResources.UniversalTransverseMercator,
                                    StringResources.UnitedStatesNationalGrid,
                                    StringResources.MilitaryGridReferenceSystem};

        //Distance
        private string[] _distanceUnits = new string[]{StringResources.Centimeters,
                                    StringResources.Meters,
                                    StringResources.Kilometers,
                                    StringResources.Inches,
                                    StringResources.Feet,
                                    StringResources.Yards,
                                    StringResources.Miles,
                                    StringResources.NauticalMiles};
        //Area
        private string[] _areaUnits = new string[]{StringResources.SquareKilometers,
                                    StringResources.Hectares,
                                    StringResources.SquareMeters,
                                    StringResources.SquareMiles,
                                    StringResources.Acres,
                                    StringResources.SquareFeet};
        #endregion

        public MeasureViewModel(IMapScreen mapScreen)
        {
            MapScreen = mapScreen;

            _selectedPointUnit = StringResources.DecimalDegrees;
            // Distance and area start in meters or feet according to the portal's unit system;
            // point always starts in decimal degrees.
            _selectedDistanceUnit = Infrastructure.Portal.CurrentUnits == Client.Portal.PortalUnits.Metric ? StringResources.Meters : StringResources.Feet;
            _selectedAreaUnit = Infrastructure.Portal.CurrentUnits == Client.Portal.PortalUnits.Metric ? StringResources.SquareMeters : StringResources.SquareFeet;
        }

        private MeasureType _lastselectedMeasureType;
        public virtual void Activate()
        {
            // Restores the type saved by Deactivate; on first activation this is the default
            // MeasureType.None.
            SelectedMeasureType = _lastselectedMeasureType;
        }

        public virtual void Deactivate()
        {
            // The type in use is kept so Activate can restore it, then set to None, which clears
            // the graphic and removes the input handler while the screen is inactive.
            _lastselectedMeasureType = SelectedMeasureType;
            SelectedMeasureType = MeasureType.None;
        }

        public IMapScreen MapScreen { get;private  set; }


        public GraphicsLayer GraphicsLayer { get; protected set; }
        public MeasureType SelectedMeasureType
        {
            get { return _measureType; }
            set
            {
                // Setting the same type again does nothing; only a real change clears the map and
                // installs a new input handler.
                if (!SetProperty(ref _measureType, value, "SelectedMeasureType"))
                    return;

                // Clear runs before setup so the old graphic, input handler and unit list are gone
                // before the new type installs its own.
                Clear();
                SetupMeasureType();
            }
        }
        /// <summary>
        /// Clears the current measure selection in the view model and map screen
        /// </summary>
        /// <param name="setDefaultMeasureType">Sets up measuring again for the selected measure type</param>
        public void Clear(bool setDefaultMeasureType = false)
        {
            MeasureGraphic = null;
            //remove input handler
            MapScreen.InputHandler = null;
            _measurePoint = null;
            // Setting Units to null drops the unit list; each Measure method sets its own list
            // again.
            Units = null;
            if (setDefaultMeasureType)
            {
                SetupMeasureType();
            }
        }

        private void SetupMeasureType()
        {
            switch (SelectedMeasureType)
            {
                case MeasureType.Distance:
                    MeasureDistance();
                    break;
                case MeasureType.Area:
                    MeasureArea();
                    break;
                case MeasureType.Point:
                    MeasurePoint();
                    break;
                // None and any other value leave no input handler installed.
                default:
                    Clear();
                    break;
            }
        }
        /// <summary>
        /// Sets up measurement and input handling to measure a point
        /// Point is returned in various point representations (DMS, DD, GARS etc...)
        /// </summary>
        public void MeasurePoint()
        {
            // Units must be set before SelectedUnit, so the unit list shown already holds the unit
            // about to be selected.
            Units = _pointUnits;

            // Clears any distance or area reading; a point value is produced only from a clicked
            // point.
            MeasureValueInBaseUnit = null;

            // Setting SelectedUnit also refreshes MeasureValue for the current type.
            SelectedUnit = _selectedPointUnit;

            var symbol = ResourceData.Dictionary["MeasureMarkerSymbol"] as Symbol;

            MapScreen.InputHandler = new PointInputHandler(mapPoint =>
            {
                MeasureGraphic = new Graphic
                {
                    Geometry = mapPoint,
                    Symbol = symbol
                };
                // The point is kept so a later unit change can reformat it without another click.
                _measurePoint = mapPoint;
                SetPointMeasureValue(_measurePoint);

            }) { Symbol = symbol };
        }

        /// <summary>
        /// Sets up measurement and input handling to measure distance between a set of points in the map screen.
        /// Distance is returned in various units (Mi, Km, ft, yd)
        /// </summary>
        public void MeasureDistance()
        {
            Units = _distanceUnits;

            // Distance starts at 0 so a zero reading is shown before any line is drawn.
            MeasureValueInBaseUnit = 0.0;

            SelectedUnit = _selectedDistanceUnit;

            var symbol = ResourceData.Dictionary["MeasureLineSymbol"] as Symbol;

            // The handler receives this view model; the callback here only redraws the line
            // graphic.
            MapScreen.InputHandler = new MeasureDistanceInputHandler(this, polyline =>
            {
                MeasureGraphic = new Graphic
                {
                    Geometry = polyline,
                    Symbol = symbol
                };
            })
            { Symbol = symbol };
        }
        /// <summary>
        /// Sets up measurement and input handling to measure area of a polygon in the map screen.
        /// Area is returned in various units (km2, ac, ft2, mi2)
        /// </summary>
        public void MeasureArea()
        {
            Units = _areaUnits;
            MeasureValueInBaseUnit = null;
            SelectedUnit = _selectedAreaUnit;

            var symbol = ResourceData.Dictionary["MeasureFillSymbol"] as Symbol;

            MapScreen.InputHandler = new MeasureAreaInputHandler(this, async polygon => 
            {
                var graphic = new Graphic
                {
                    Geometry = polygon,
                    Symbol = symbol
                };
                MeasureGraphic = graphic;
                // A busy text is shown while the area is computed by the geometry service.
                MeasureValue = StringResources.MeasureBusy;
                // The value is written after the await, and only if this polygon's graphic is
                // still the one shown; a result for an older drawing is dropped.
                var area = await CalculateAreaSquareMeters(polygon);
                if (MeasureGraphic == graphic)
                    MeasureValueInBaseUnit = area;

            }) { Symbol = symbol };
        }

        /// <summary>
        /// Returns the area of the polygon in square meters
        /// </summary>
        private static async Task<double> CalculateAreaSquareMeters(Polygon polygon)
        {
            // A null polygon counts as an area of 0.
            if (polygon == null)
                return 0;

            polygon = Geometry.NormalizeCentralMeridian(polygon) as Polygon;

            // The area service is asked in an equal-area projection, so the input is normalized
            // across the central meridian and projected to CylindricalEqualAreaWorld first; a
            // polygon already in that reference is used as is.
            if (polygon.SpatialReference.WKID != WKIDs.CylindricalEqualAreaWorld)
                polygon = await GeometryService.Project(polygon,
                    new SpatialReference(WKIDs.CylindricalEqualAreaWorld)) as Polygon;

            return await GeometryService.GetArea(polygon);
        }

        #region Measure value related

        /// <summary>
        /// Copy the value in the distance input box to the clipboard.
        /// </summary>
        public void CopyMeasureValueToClipboard()
        {
            try
            {
                // Clipboard access can fail when another process holds it; the failure is ignored
                // and the copy is simply lost.
                Clipboard.SetText(MeasureValue);
            }
            catch { }
        }


        /// <summary>
        /// Is it possible to copy the measure value to the clipboard?
        /// </summary>
        public bool CanCopyMeasureValueToClipboard
        {
            get { return !string.IsNullOrEmpty(MeasureValue); }
        }
        public MapUnits MapUnits
    {
        get
        {
            return MapScreen.Map.GetMapUnits();
        }
        
    }
        /// <summary>
        /// Possible Units a measurement can be converted to for output
        /// </summary>
        public string[] Units
        {
            get { return _units; }
            set
            {
                SetProperty(ref _units, value, "Units");
            }
        }
        private string _selectedPointUnit;
        private string _selectedDistanceUnit;
        private string _selectedAreaUnit;
        /// <summary>
        /// The selected unit stored for each measure type
        /// </summary>
        public string SelectedUnit
        {
            get
            {
                return _selectedUnit;
            }
            set
            {
                // The display string is rebuilt in the new unit on every set, even when the value
                // is unchanged.
                SetProperty(ref _selectedUnit, value, "SelectedUnit");
                //This will initiate the display of the measure value in the var element in the info panel

                if (SelectedMeasureType == MeasureType.Point)
                {
                    SetPointMeasureValue(_measurePoint);

                }
                else
                {
                    MeasureValue = MeasureValueInBaseUnit.HasValue ? ConvertToCurrentUnits(MeasureValueInBaseUnit.Value) : null;
                }

                // A null unit, as when Units is cleared, is not saved, so the last real choice for
                // each type survives.
                if(SelectedUnit == null)
                    return;

                //This will record the selected unit for the current measure type
                if (SelectedMeasureType == MeasureType.Point)
                    _selectedPointUnit = SelectedUnit;
                else if (SelectedMeasureType == MeasureType.Distance)
                    _selectedDistanceUnit = SelectedUnit;
                else if(SelectedMeasureType == MeasureType.Area)
                    _selectedAreaUnit = SelectedUnit;

            }
        }

        public string ConvertToCurrentUnits(double measureValue)
        {
            // Point and None give an empty string; point formatting goes through
            // SetPointMeasureValue instead.
            string measureString = "";
            switch (SelectedMeasureType)
            {
                case MeasureType.Distance:
                    measureString = ConvertFromMeters(measureValue);
                    break;
                case MeasureType.Area:
                    measureString = ConvertFromSqMeters(measureValue);

                    break;
                default:
                    break;
            }
            return measureString;
        }

        /// <summary>
        /// Distance in base unit always. For area it is Square Meters
        /// </summary>
        public double? MeasureValueInBaseUnit
        {
            get
            {
                return _measureValueInMeters;
            }
            set
            {
                //This will ensure the output string is updated.
                if (value != null)
                {
                    // Negative values are stored as 0, so the display never shows a negative
                    // length or area; null means no reading at all and also blanks the display
                    // string.
                    _measureValueInMeters = value > 0 ? value : 0;
                    MeasureValue = ConvertToCurrentUnits(_measureValueInMeters.Value);
                }
                else
                {
                    _measureValueInMeters = null;
                    MeasureValue = null;
                }
            }
        }

        /// <summary>
        /// The measure value as a display string in the selected unit.
        /// </summary>
        public string MeasureValue
        {
            get { return _measureValue; }
            set
            {
                SetProperty(ref _measureValue, value, "MeasureValue");
                NotifyPropertyChanged(()=>CanCopyMeasureValueToClipboard);
            }
        }

        /// <summary>
        /// Display the measured feature in the map display and add to graphic layer.
        /// </summary>
        public Graphic MeasureGraphic
        {
            get { return _measureGraphic; }
            set
            {
                // The previous graphic is taken off the layer before the field changes, so at most
                // one measure graphic is on the layer at a time.
                if (_measureGraphic != null)
                    GraphicsLayer.Graphics.Remove(_measureGraphic);

                SetProperty(ref _measureGraphic, value, "MeasureGraphic");

                if (_measureGraphic != null)
                    GraphicsLayer.Graphics.Add(_measureGraphic);
                else
                    //Clear the distance reading because the graphic in the maps has been cleared
                    MeasureValueInBaseUnit = SelectedMeasureType == MeasureType.Distance ? 0.0 : (double?)null;
            }
        }

        #endregion

        #region Unit conversions
        /// <summary>
        /// Convert from square meters to the selected area unit
        /// </summary>
        /// <param name="measureValue">The value in square meters</param>
        /// <returns>A string representing the converted value</returns>
        private string ConvertFromSqMeters(double measureValue)
        {
            // A unit not in the list gives an empty string.
            string measureString = "";

            if (_selectedUnit == StringResources.SquareKilometers)
            {
                // For example 2,500,000 square meters gives 2.50 square kilometers.
                double kms = measureValue * 0.000001;
                // N2 uses two decimals and a group separator in the current culture, so the copied
                // text depends on the user's locale.
                measureString = kms.ToString("N2", CultureInfo.CurrentCulture);
            }
            else if (_selectedUnit == StringResources.Hectares)
            {
                //hect is 10,000 m2 and also 0.01 km2. The metric equivalent of an acre
                double hect = measureValue * 0.0001;
                measureString = hect.ToString("N2", CultureInfo.CurrentCulture);
            }
            else if (_selectedUnit == StringResources.SquareMeters)
            {
                measureString = measureValue.ToString("N2", CultureInfo.CurrentCulture);
            }
            else if (_selectedUnit == StringResources.SquareMiles)
            {
                // For example 1,000,000 square meters gives 0.39 square miles.
                double sqMiles = measureValue * 3.861021e-07;
                measureString = sqMiles.ToString("N2", CultureInfo.CurrentCulture);
            }
            else if (_selectedUnit == StringResources.Acres)
            {
                // For example 40,000 square meters gives 9.88 acres.
                double ac = measureValue * 0.000247;
                measureString = ac.ToString("N2", CultureInfo.CurrentCulture);
            }
            else if (_selectedUnit == StringResources.SquareFeet)
            {
                double sqf = measureValue * 10.7639104;
                measureString = sqf.ToString("N2", CultureInfo.CurrentCulture);
            }
            return measureString;
        }

        /// <summary>
        /// Convert from meters to the selected distance unit
        /// </summary>
        /// <param name="measureValue">The value in meters</param>
        /// <returns>A string representing the converted value</returns>
        private string ConvertFromMeters(double measureValue)
        {
            // A unit not in the list gives an empty string.
            string measureString = "";

            if (_selectedUnit == StringResources.Centimeters)
            {
                double cms = measureValue * 100;
                measureString = cms.ToString("N2", CultureInfo.CurrentCulture);
            }
            else if (_selectedUnit == StringResources.Meters)
            {
                measureString = measureValue.ToString("N2", CultureInfo.CurrentCulture);
            }
            else if (_selectedUnit == StringResources.Kilometers)
            {
                double kms = measureValue * 0.001;
                measureString = kms.ToString("N2", CultureInfo.CurrentCulture);
            }
            else if (_selectedUnit == StringResources.Inches)
            {
                // For example 1 meter gives 39.37 inches.
                double inches = measureValue * 39.3700787;
                measureString = inches.ToString("N2", CultureInfo.CurrentCulture);
            }
            else if (_selectedUnit == StringResources.Feet)
            {
                //Feet per meter
                double feet = measureValue * 3.28083989501312;
                measureString = feet.ToString("N2", CultureInfo.CurrentCulture);
            }
            else if (_selectedUnit == StringResources.Yards)
            {
                double yds = measureValue * 1.0936133;
                measureString = yds.ToString("N2", CultureInfo.CurrentCulture);
            }
            else if (_selectedUnit == StringResources.Miles)
            {
                // For example 1,609.344 meters gives 1.00 miles.
                double miles = measureValue * 0.00062137119223733396461497461928934;
                measureString = miles.ToString("N2", CultureInfo.CurrentCulture);
            }
            else if (_selectedUnit == StringResources.NauticalMiles)
            {
                // For example 1,852 meters gives 1.00 nautical miles.
                double nMiles = measureValue * 0.000539;
                measureString = nMiles.ToString("N2", CultureInfo.CurrentCulture);
            }
            return measureString;
        }

        /// <summary>
        /// Converts point units to the right format for display
        /// </summary>
        /// <param name="mapPoint">A map point object with XY information</param>
        private void SetPointMeasureValue(MapPoint mapPoint)
        {
            // With no point clicked yet the previous string is kept rather than replaced with the
            // no-notation text.
            if (mapPoint == null)
                return;

            // Any conversion that throws, and any unit not matched below, falls through to the
            // no-notation text.
            try
            {
                if (SelectedUnit == StringResources.DecimalDegrees)
                {
                    MeasureValue = CoordinateConversion.MapPointToDecimalDegrees(mapPoint, 6);
                    return;
                }

                if (SelectedUnit == StringResources.DegreesDecimalMinutes)
                {
                    MeasureValue = CoordinateConversion.MapPointToDegreesDecimalMinutes(mapPoint, 6);
                    return;
                }

                if (SelectedUnit == StringResources.DegreesMinutesSeconds)
                {
                    MeasureValue = CoordinateConversion.MapPointToDegreesMinutesSeconds(mapPoint, 6);
                    return;
                }

                if (SelectedUnit == StringResources.GlobalAreaReferenceSystem)
                {
                    MeasureValue = CoordinateConversion.MapPointToGars(mapPoint);
                    return;
                }

                if (SelectedUnit == StringResources.WorldGeographicReferenceSystem)
                {
                    MeasureValue = CoordinateConversion.MapPointToGeoref(mapPoint, 6, false);
                    return;
                }

                if (SelectedUnit == StringResources.UniversalTransverseMercator)
                {
                    // UTM and the grid notations take their own precision and format flags rather
                    // than the six decimals used by the degree formats.
                    MeasureValue = CoordinateConversion.MapPointToUtm(mapPoint, UtmConversionMode.NorthSouthIndicators, true);
                    return;
                }

                if (SelectedUnit == StringResources.UnitedStatesNationalGrid)
                {
                    MeasureValue = CoordinateConversion.MapPointToUsng(mapPoint, 5, false, true);
                    return;
                }

                if (SelectedUnit == StringResources.MilitaryGridReferenceSystem)
                {
                    MeasureValue = CoordinateConversion.MapPointToMgrs(mapPoint, MgrsConversionMode.New180InZone01, 5, false, true);
                    return;
                }
            }
            catch { }

            //If no valid conversion found
            MeasureValue = StringResources.NoAvailableNotation;       
        }

        #endregion
    }
}
