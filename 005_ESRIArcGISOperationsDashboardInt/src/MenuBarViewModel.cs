using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.OperationsDashboard.Internal
{
    /// <summary>
    /// View model for the menu bar.
    /// </summary>
    internal class MenuBarViewModel : ViewModel
    {
        /// <summary>
        /// Instantiates a view model for the menu bar.
        /// </summary>
        /// <param name="operationViewModel">The operation view model for the current operation view.</param>
        public MenuBarViewModel(OperationViewModel operationViewModel)
        {
            // The menu bar holds the view model it was given and only this constructor sets it, so
            // it shows the view passed in at construction.
            Operation = operationViewModel;
        }

        /// <summary>
        /// Gets the current operation view configuration.
        /// </summary>
        public OperationViewModel Operation { get; private set; }
    }
}
