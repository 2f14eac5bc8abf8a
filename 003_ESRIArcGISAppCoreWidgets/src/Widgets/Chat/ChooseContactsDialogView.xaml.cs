/*
 * Code-behind for the choose-contacts dialog window, which only loads its XAML layout.
 */
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using System.Windows;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat
{
    /// <summary>
    /// Interaction logic for ChooseContactsDialogView.xaml
    /// </summary>
    internal partial class ChooseContactsDialogView : Window
    {
        public ChooseContactsDialogView()
        {
            InitializeComponent();
        }
    }
}
