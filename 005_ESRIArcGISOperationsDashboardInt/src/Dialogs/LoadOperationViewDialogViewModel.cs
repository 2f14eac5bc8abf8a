using System;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.OperationsDashboard.Internal.Resources.Localization;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Dialogs
{
    /// <summary>
    /// View model for the load operation view dialog.
    /// </summary>
    internal class LoadOperationViewDialogViewModel : DialogViewModel
    {
        private readonly MainViewModel _mainViewModel;
        private bool _isBusy;
        private string _message;
        private bool _closeVisible;

        public LoadOperationViewDialogViewModel(MainViewModel mainViewModel)
        {
            _mainViewModel = mainViewModel;
        }

        /// <summary>
        /// Gets a value indicating whether the application is busy.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            private set { SetProperty(ref _isBusy, value, "IsBusy"); }
        }

        /// <summary>
        /// Gets the progress message.
        /// </summary>
        public string Message
        {
            get { return _message; }
            private set { SetProperty(ref _message, value, "Message"); }
        }

        /// <summary>
        /// Gets a value indicating whether the Close button should be visible.
        /// </summary>
        public bool CloseVisible
        {
            get { return _closeVisible; }
            private set { SetProperty(ref _closeVisible, value, "CloseVisible"); }
        }

        /// <summary>
        /// Loads the specified operation view.
        /// </summary>
        /// <param name="operationViewId">Id of operation view to open.</param>
        /// <returns><c>true</c> if the operation view was successfully loaded, <c>false</c> otherwise.</returns>
        public async Task<bool> LoadOperationView(String operationViewId)
        {
            // Busy is raised and the loading message shown before the await, so the dialog shows
            // progress for the whole load rather than after it.
            IsBusy = true;
            Message = StringResources.LoadingOperationViewMessage;
            
            bool result = await _mainViewModel.LoadOperationView(operationViewId);
            // Busy is cleared on both outcomes, but only when the load returns; if it throws,
            // IsBusy stays true and the message is left as the loading text.
            IsBusy = false;
            // On failure the dialog stays open, showing which id was rejected, and offers Close so
            // the user can dismiss it.
            if (!result)
            {
                Message = String.Format(StringResources.InvalidOperationViewArgFormat, operationViewId);
                CloseVisible = true;
            }
            else
            {
                // Setting DialogResult on success closes the dialog without user action.
                DialogResult = true;
            }
            return result;
        }
    }
}
