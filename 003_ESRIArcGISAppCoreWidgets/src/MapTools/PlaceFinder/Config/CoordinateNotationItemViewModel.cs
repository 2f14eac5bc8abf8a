/*
 * Represents one coordinate notation choice in the place finder settings. It holds the notation
 * type, a localized display name picked once in the constructor, and an include flag whose setter
 * goes through the base ViewModel's SetProperty.
 */
using System;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Infrastructure.Webmap.Models;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.PlaceFinder.Config
{
    internal class CoordinateNotationItemViewModel : ViewModel
    {
        private bool _isIncluded;

        public CoordinateNotationItemViewModel(CoordinateNotationType notationType, bool isIncluded = false)
        {
            NotationType = notationType;
            // This assigns through the property rather than the field, so SetProperty also runs
            // during construction.
            IsIncluded = isIncluded;

            // Each of the six handled notation types maps to its own resource string. Any other
            // enum value throws ArgumentOutOfRangeException, so a new notation type needs a case
            // here before items can be built for it.
            switch (NotationType)
            {
                case CoordinateNotationType.LatLong:
                    DisplayName = StringResources.LatLong;
                    break;

                case CoordinateNotationType.GARS:
                    DisplayName = StringResources.GlobalAreaReferenceSystem;
                    break;

                case CoordinateNotationType.GEOREF:
                    DisplayName = StringResources.WorldGeographicReferenceSystem;
                    break;

                case CoordinateNotationType.UTM:
                    DisplayName = StringResources.UniversalTransverseMercator;
                    break;

                case CoordinateNotationType.USNG:
                    DisplayName = StringResources.UnitedStatesNationalGrid;
                    break;


                case CoordinateNotationType.MGRS:
                    DisplayName = StringResources.MilitaryGridReferenceSystem;
                    break;


                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The private setter keeps the type fixed after construction, so it always matches the
        /// DisplayName chosen from it.
        /// </summary>
        public CoordinateNotationType NotationType { get; private set; }

        public bool IsIncluded
        {
            get { return _isIncluded; }
            set { SetProperty(ref _isIncluded, value, "IsIncluded"); }
        }

        public string DisplayName { get; private set; }
    }
}
