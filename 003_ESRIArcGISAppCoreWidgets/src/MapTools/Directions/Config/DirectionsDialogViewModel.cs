/*
 * Lets the user pick the distance units of a directions tool, and supplies a converter that shows
 * unit values as localized text. The view model copies the tool's current units into an editable
 * property. In this code, only Ok writes the selection back to the tool. The converter handles
 * exactly the two units the dialog offers.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Directions.Config
{
    internal class DirectionsDialogViewModel : DialogViewModel
    {
        private readonly DirectionsTool _directionsTool;
        private DistanceUnits _distanceUnits;

        public DirectionsDialogViewModel(DirectionsTool directionsTool)
        {
            _directionsTool = directionsTool;
            DistanceUnits = directionsTool.DistanceUnits;

            // Only kilometers and miles are offered. UnitsToStringConverter handles just these.
            DistanceUnitsOptions = new[] { DistanceUnits.Kilometers, DistanceUnits.Miles };
        }

        public DistanceUnits[] DistanceUnitsOptions { get; private set; }

        public DistanceUnits DistanceUnits
        {
            get { return _distanceUnits; }
            set { SetProperty(ref _distanceUnits, value); }
        }

        public override void Ok()
        {
            _directionsTool.DistanceUnits = DistanceUnits;
            base.Ok();
        }
    }

    /// <summary>
    /// As a MarkupExtension returning itself, the converter can be used inline in XAML without a
    /// resource entry.
    /// </summary>
    internal class UnitsToStringConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((DistanceUnits)value)
            {
                case DistanceUnits.Kilometers:
                    return StringResources.Kilometers;
                case DistanceUnits.Miles:
                    return StringResources.Miles;
                default:
                    // Any other unit throws, so adding an option to DistanceUnitsOptions also
                    // needs a case here.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way; converting back always throws.
            throw new NotSupportedException();
        }
    }
}
