using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// Dialog used to add a widget to an operation view
    /// </summary>
    internal partial class AddWidgetDialogView : Window
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AddWidgetDialogView" /> class.
        /// </summary>
        public AddWidgetDialogView()
        {
            // Loads the window declared in XAML; this class holds no other logic.
            InitializeComponent();
        }

        #endregion
    }
}
