/*
 * Each shape button starts a selection through SelectToolViewModel.StartSelection, with the shape
 * parsed from the button's Tag.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Select
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    internal partial class SelectToolView : UserControl
    {
        public SelectToolView()
        {
            InitializeComponent();
        }

        // Each button's Tag names the shape the selection is drawn with.
        private void Select_Click(object sender, RoutedEventArgs e)
        {
            // The Tag must be a string naming a SelectShapeTool value exactly; otherwise
            // Enum.Parse throws.
            var shape = (SelectShapeTool)Enum.Parse(typeof(SelectShapeTool), (string)((Button)sender).Tag);
            ((SelectToolViewModel)DataContext).StartSelection(shape);
        }
    }
}
