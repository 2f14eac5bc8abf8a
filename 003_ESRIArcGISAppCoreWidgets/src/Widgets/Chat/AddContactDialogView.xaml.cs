/*
 * Code-behind for the add-contact dialog window, which only loads its XAML layout.
 */
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    /// <summary>
    /// Interaction logic for AddContactDialogView.xaml
    /// </summary>
    internal partial class AddContactDialogView : Window
    {
        public AddContactDialogView()
        {
            InitializeComponent();
        }
    }
}
