using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// View for an add-in shown in the add-in dialog
    /// </summary>
    internal partial class AddInView : UserControl
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AddInView" /> class.
        /// </summary>
        public AddInView()
        {
            // Loads the content declared in XAML; this class holds no other logic.
            InitializeComponent();
        }
        #endregion

        private void Details_Click(object sender, RoutedEventArgs e)
        {
            ((AddInViewModel)DataContext).ShowDetails();
        }
    }
}
