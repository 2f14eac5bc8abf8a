/*
 * Adds two extension methods on CoordinateNotation. One returns the localized display name of a
 * notation. The other formats a map point as text in that notation through the toolkit's
 * CoordinateConversion helpers. Both switch over the same eight notations and throw
 * ArgumentOutOfRangeException for any other value, such as an integer cast to the enum, so a new
 * notation has to be added to both switches.
 */
using System;
using ESRI.ArcGIS.AppCore.Resources.Localization;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Toolkit;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    internal static class CoordinateConversions
    {
        public static string GetLocalizedString(this CoordinateNotation notation)
        {
            switch (notation)
            {
                case CoordinateNotation.DecimalDegrees:
                    return StringResources.DecimalDegrees;

                case CoordinateNotation.DegreesDecimalMinutes:
                    return StringResources.DegreesDecimalMinutes;

                case CoordinateNotation.DegreesMinutesSeconds:
                    return StringResources.DegreesMinutesSeconds;

                case CoordinateNotation.Gars:
                    return StringResources.GlobalAreaReferenceSystem;

                case CoordinateNotation.GeoRef:
                    return StringResources.WorldGeographicReferenceSystem;

                case CoordinateNotation.Utm:
                    return StringResources.UniversalTransverseMercator;

                case CoordinateNotation.Usng:
                    return StringResources.UnitedStatesNationalGrid;

                case CoordinateNotation.Mgrs:
                    return StringResources.MilitaryGridReferenceSystem;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns null rather than throwing when the point is null.
        /// </summary>
        public static string GetCoordinates(this CoordinateNotation notation, MapPoint point)
        {
            if (point == null)
                return null;

            // The point is normalized across the central meridian before formatting, so a point
            // from a map wrapped around the world is formatted from its position in the central
            // span. The cast expects the normalized geometry to still be a MapPoint and throws
            // InvalidCastException if it is not.
            point = (MapPoint)Geometry.NormalizeCentralMeridian(point);

            switch (notation)
            {
                // The three degree formats and GeoRef pass 6 as the precision argument, and MGRS
                // and USNG pass 5. These arguments go to the toolkit unchanged.
                case CoordinateNotation.DecimalDegrees:
                    return CoordinateConversion.MapPointToDecimalDegrees(point, 6);

                case CoordinateNotation.DegreesDecimalMinutes:
                    return CoordinateConversion.MapPointToDegreesDecimalMinutes(point, 6);

                case CoordinateNotation.DegreesMinutesSeconds:
                    return CoordinateConversion.MapPointToDegreesMinutesSeconds(point, 6);

                case CoordinateNotation.Mgrs:
                    return CoordinateConversion.MapPointToMgrs(point, MgrsConversionMode.Automatic, 5, false, true);

                case CoordinateNotation.Usng:
                    return CoordinateConversion.MapPointToUsng(point, 5, false, true);

                case CoordinateNotation.Utm:
                    return CoordinateConversion.MapPointToUtm(point, UtmConversionMode.NorthSouthIndicators, true);

                case CoordinateNotation.Gars:
                    return CoordinateConversion.MapPointToGars(point);

                case CoordinateNotation.GeoRef:
                    return CoordinateConversion.MapPointToGeoref(point, 6, false);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
