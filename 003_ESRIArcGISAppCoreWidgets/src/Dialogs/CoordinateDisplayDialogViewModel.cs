/*
 * Backs a dialog that picks a coordinate notation. It builds one list item per CoordinateNotation
 * value and preselects the item matching the notation passed in, so the dialog opens on the
 * current choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// Picks the notation coordinates are shown in; opens on the current one.
    /// </summary>
    internal class CoordinateDisplayDialogViewModel : DialogViewModel
    {
        private CoordinateNotationViewModel _selectedNotation;

        public CoordinateDisplayDialogViewModel(CoordinateNotation notation)
        {
            // One wrapper per enum value, in the order Enum.GetValues returns them.
            Notations = Enum.GetValues(typeof(CoordinateNotation)).Cast<CoordinateNotation>().Select(n => new CoordinateNotationViewModel(n)).ToList();
            // Set on the field rather than the property, so no change is raised during
            // construction. First throws InvalidOperationException if no item matches, which only
            // happens for a value outside the enum, such as a cast integer.
            _selectedNotation = Notations.First(n => n.CoordinateNotation == notation);
        }

        public IList<CoordinateNotationViewModel> Notations { get; private set; }

        public CoordinateNotationViewModel SelectedNotation
        {
            get { return _selectedNotation; }
            set { SetProperty(ref _selectedNotation, value, "SelectedNotation"); }
        }
    }

    /// <summary>
    /// Wraps one notation as a list item. The value is fixed at construction.
    /// </summary>
    internal class CoordinateNotationViewModel
    {
        public CoordinateNotationViewModel(CoordinateNotation notation)
        {
            CoordinateNotation = notation;
        }

        public CoordinateNotation CoordinateNotation { get; private set; }
    }
}
