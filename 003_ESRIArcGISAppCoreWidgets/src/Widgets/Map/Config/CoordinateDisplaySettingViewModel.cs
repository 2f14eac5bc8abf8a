/*
 * Holds a map's coordinate display options, which are whether coordinates are shown and in which
 * notation. The user changes the notation through a modal dialog owned by the parent map dialog.
 * Configure seeds the dialog with the current notation and copies the chosen one back only when
 * the dialog is confirmed.
 */
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Dialogs;
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Models;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Map.Config
{
    internal class CoordinateDisplaySettingViewModel : ViewModel
    {
        /// <summary>
        /// Passed to DialogManager as the dialog's parent.
        /// </summary>
        private readonly MapDialogViewModel _parent;
        private CoordinateNotation _coordinateNotation;
        private bool _showCoordinates;

        public CoordinateDisplaySettingViewModel(MapDialogViewModel parent, bool showCoordinates, CoordinateNotation notation)
        {
            _parent = parent;
            _coordinateNotation = notation;
            _showCoordinates = showCoordinates;
        }

        public CoordinateNotation CoordinateNotation
        {
            get { return _coordinateNotation; }
            set { this.SetProperty(ref _coordinateNotation, value); }
        }

        public bool ShowCoordinates
        {
            get { return _showCoordinates; }
            set { this.SetProperty(ref _showCoordinates, value); }
        }
        
        public void Configure()
        {
            CoordinateDisplayDialogViewModel vm = new CoordinateDisplayDialogViewModel(this.CoordinateNotation);
            var result = DialogManager.ShowDialog(vm, _parent);

            // A null or false result, meaning the dialog was cancelled or closed, leaves the
            // current notation unchanged.
            if (result == null || !(bool)result)
                return;

            // Assigned through the property so that the setter's SetProperty path runs.
            this.CoordinateNotation = vm.SelectedNotation.CoordinateNotation;
        }
    }
}
