/*
 * Code-behind for the menu bar: each button hands its click to a view model. The file button goes
 * to the MainViewModel singleton and the others go to the operation view model held by the
 * MenuBarViewModel in DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.OperationsDashboard.Internal
{
    /// <summary>
    /// The operation view's commands: the backstage, adding widgets, the view's data sources,
    /// add-ins and refresh settings, and saving.
    /// </summary>
    internal partial class MenuBarView : UserControl
    {
        public MenuBarView()
        {
            InitializeComponent();
        }

        private OperationViewModel Operation
        {
            // Read again on every click, so each handler acts on whatever operation the menu bar's
            // view model holds at that moment. A DataContext that is not a MenuBarViewModel throws
            // on the cast.
            get { return ((MenuBarViewModel)DataContext).Operation; }
        }

        private void FileButton_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel.Instance.ShowBackstage();
        }

        private void AddWidgetButton_Click(object sender, RoutedEventArgs e)
        {
            Operation.ShowAddWidgetDialog();
        }

        private void DataSourcesButton_Click(object sender, RoutedEventArgs e)
        {
            Operation.ManageDataSources();
        }

        private void AddInsButton_Click(object sender, RoutedEventArgs e)
        {
            Operation.ManageAddIns();
        }

        private void RefreshSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            Operation.ManageRefreshSettings();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            Operation.Save();
        }
    }
}
