/*
 * WPF user control that forwards two button clicks to the SavePanelViewModel in its DataContext,
 * one calling SetThumbnail and the other Save.
 */
using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Backstage
{
    /// <summary>
    /// Interaction logic for SavePanelView.xaml
    /// </summary>
    public partial class SavePanelView : UserControl
    {
        public SavePanelView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both handlers cast DataContext directly, so it must be set to a SavePanelViewModel
        /// before either button is clicked.
        /// </summary>
        private void SetThumbnailButton_Click(object sender, RoutedEventArgs e)
        {
            ((SavePanelViewModel)DataContext).SetThumbnail();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            ((SavePanelViewModel)DataContext).Save();
        }
    }
}
