/*
 * Code-behind for the add-in tool dialog view; its constructor only loads the XAML-defined content
 * via InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.Addin.Config
{
    /// <summary>
    /// Interaction logic for AddinToolDialogView.xaml
    /// </summary>
    partial class AddinToolDialogView
    {
        #region Constructors

        public AddinToolDialogView()
        {
            InitializeComponent();  
        }

        #endregion Constructors

    }
}
