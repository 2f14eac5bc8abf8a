using System;
using System.Windows;
using ESRI.ArcGIS.AppCore.Widgets.Models;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Dialogs
{
    /// <summary>
    /// Edits the refresh interval of the view.
    /// </summary>
    internal partial class RefreshSettingsDialogView : Window
    {
        public RefreshSettingsDialogView()
        {
            InitializeComponent();
            IntervalTypeComboBox.ItemsSource = Enum.GetValues(typeof(IntervalType));
        }
    }
}
