using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Dialogs;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.OperationsDashboard.Internal.Backstage;

namespace ESRI.ArcGIS.OperationsDashboard.Internal
{
    /// <summary>
    /// The program's shell: holds the open operation view and switches the window between the
    /// backstage (also the start screen) and the operation view.
    /// </summary>
    internal class MainViewModel : ViewModel
    {
        private OperationViewModel _operation;
        private ViewModel _activeScreen;

        public MainViewModel()
        {
            Instance = this;
            DoNotPromptCredentials = new HashSet<string>();
            Backstage = new BackstageViewModel(this);
        }

        public static MainViewModel Instance { get; private set; }

        /// <summary>
        /// Authorities (host:port, lower case) whose sign-in prompt the user cancelled.
        /// </summary>
        public HashSet<string> DoNotPromptCredentials { get; private set; }

        public BackstageViewModel Backstage { get; private set; }

        public ArcGISPortalUser CurrentUser
        {
            get { return Portal.Instance == null ? null : Portal.Instance.CurrentUser; }
        }

        /// <summary>
        /// Publishers and administrators create and change views; other users only use them.
        /// </summary>
        public bool CanConfigure
        {
            get
            {
                var role = Portal.CurrentUserRole;
                return role == UserRole.Publisher || role == UserRole.Administrator;
            }
        }

        /// <summary>
        /// The old view is deactivated and the new one activated once it is the current one, since
        /// its parts look it up through Instance while they are built.
        /// </summary>
        public OperationViewModel Operation
        {
            get { return _operation; }
            set
            {
                if (_operation == value)
                    return;
                if (_operation != null)
                    _operation.Deactivate();
                SetProperty(ref _operation, value);
                if (_operation != null)
                    _operation.Activate();
            }
        }

        /// <summary>
        /// What the window shows: the backstage or the operation view.
        /// </summary>
        public ViewModel ActiveScreen
        {
            get { return _activeScreen; }
            private set { SetProperty(ref _activeScreen, value); }
        }

        public void ShowStartScreen()
        {
            ShowBackstage();
            Backstage.OpenPanelActive = true;
        }

        public void ShowBackstage()
        {
            ActiveScreen = Backstage;
        }

        public void ShowOperation()
        {
            ActiveScreen = Operation;
        }

        public async Task<bool> LoadOperationView(string itemId)
        {
            var item = await PortalItemViewModel.GetItemAndData(itemId);
            return item != null && await OpenOperationView(item);
        }

        public Task<bool> OpenOperationView(ArcGISPortalItem item)
        {
            return OpenOperationView(new PortalItemViewModel(item));
        }

        private async Task<bool> OpenOperationView(PortalItemViewModel item)
        {
            if (!SaveCurrentOperationView())
                return false;
            var operation = await OperationViewModel.Load(item);
            if (operation == null)
                return false;
            Operation = operation;
            ShowOperation();
            return true;
        }

        /// <summary>
        /// Asks to save changes to the open view. False when the user cancels, or when the save
        /// did not happen (a non-owner is sent to the backstage save panel instead).
        /// </summary>
        public bool SaveCurrentOperationView()
        {
            if (Operation == null || !Operation.Modified || !CanConfigure)
                return true;
            var dialog = new PromptToSaveDialogViewModel(Operation.Title);
            if (DialogManager.ShowDialog(dialog, this) != true)
                return false;
            if (dialog.SaveDocument)
                Operation.Save();
            return !dialog.SaveDocument || !Operation.Modified;
        }
    }
}
