/*
 * Code-behind for the clear selection tool view; its button click forwards to the view model's
 * ClearSelection.
 */
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models.MapTools;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.ClearSelection
{
    /// <summary>
    /// Interaction logic for ClearSelectionToolView.xaml
    /// </summary>
    partial class ClearSelectionToolView
    {
        #region Constructors

        public ClearSelectionToolView()
        {
            InitializeComponent();
        }

        #endregion Constructors

        /// <summary>
        /// DataContext must be a ClearSelectionToolViewModel: the direct cast throws for any other
        /// type, and a null DataContext makes the call throw.
        /// </summary>
        private void ClearSelection_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ((ClearSelectionToolViewModel)DataContext).ClearSelection();
        }

    }

}
