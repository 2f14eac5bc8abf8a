/*
 * Lets the user set the measure type, copy the measured value to the clipboard, or close, each
 * through the MeasureToolbarViewModel in DataContext.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Measure
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using ESRI.ArcGIS.AppCore.Mapping.MapTools.Measure;

    internal partial class MeasureToolbarView : UserControl
    {
        public MeasureToolbarView()
        {
            InitializeComponent();
        }

        private MeasureToolbarViewModel ViewModel
        {
            get { return (MeasureToolbarViewModel)DataContext; }
        }

        // Each button's Tag names the measure type it starts.
        private void MeasureType_Click(object sender, RoutedEventArgs e)
        {
            // Enum.Parse here is case-sensitive and needs a string Tag matching a MeasureType
            // name. A null Tag throws ArgumentNullException, an unknown name throws
            // ArgumentException, and a non-string Tag throws InvalidCastException.
            ViewModel.SelectedMeasureType = (MeasureType)Enum.Parse(typeof(MeasureType), (string)((Button)sender).Tag);
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.CopyMeasureValueToClipboard();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.Close();
        }
    }
}
