/*
 * Backs the dialog that lists installed add-ins and lets the user add or remove them. The
 * constructor starts an asynchronous scan of the add-in install folder. For each subfolder it
 * looks up a portal item by the folder's name and wraps each item found in an AddInViewModel, and
 * the first one becomes the selection. IsLoading is true from construction until that scan ends,
 * and it is set again while Add installs. Add picks an item through a content browser dialog and
 * installs it through AddInHelper. Remove takes the selected add-in out of the list and out of the
 * installation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.ContentBrowser;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.Client.Portal;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// View model for the dialog for managing installed add-ins
    /// </summary>
    internal class AddInDialogViewModel : DialogViewModel
    {
        #region Private Fields

        /// <summary>
        /// The selected add-in. Its setter also raises CanRemove.
        /// </summary>
        private AddInViewModel _addIn;

        /// <summary>
        /// Starts true so the view shows loading as soon as the dialog is created, before
        /// LoadAddIns reaches its first await.
        /// </summary>
        private bool _isLoading = true;

        #endregion

        #region Constructor

        public AddInDialogViewModel()
        {
            AddIns = new ObservableCollection<AddInViewModel>();

            LoadAddIns();
        }

        /// <summary>
        /// Each subfolder name is lower-cased and used as a portal item id, and folders whose
        /// lookup returns null are skipped. The method awaits once per folder, so items appear one
        /// by one and the selection is set as soon as the first is added.
        /// </summary>
        private async void LoadAddIns()
        {
            AddIns.Clear();

            DirectoryInfo di;

            foreach (var directory in Directory.EnumerateDirectories(AddInHelper.InstallFolder))
            {
                di = new DirectoryInfo(directory);

                var item = await Portal.GetItem(di.Name.ToLower());
                if (item != null)
                {
                    AddIns.Add(new AddInViewModel(item));
                    if (AddIns.Count == 1)
                    {
                        // Only the first add-in found is auto-selected, so later arrivals don't
                        // move the selection.
                        AddIn = AddIns[0];
                    }
                }
            }
            // Cleared only after every folder has been looked up.
            IsLoading = false;
        }

        #endregion

        #region Public Interface

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                SetProperty(ref _isLoading, value, () => IsLoading);
            }
        }

        public AddInViewModel AddIn
        {
            get
            {
                return _addIn;
            }
            set
            {
                SetProperty(ref _addIn, value, () => AddIn);
                // CanRemove is derived from AddIn, so bindings to it need an explicit notification
                // whenever the selection changes.
                NotifyPropertyChanged(() => CanRemove);
            }
        }

        public ObservableCollection<AddInViewModel> AddIns
        {
            get;
            private set;
        }

        public async void Add()
        {
            ContentBrowserDialogViewModel dialog = new ContentBrowserDialogViewModel(ItemType.Add_inApplication)
            {
                Title = StringResources.ChooseAddIn
            };
            // Any result other than true, including null, cancels.
            var ok = DialogManager.ShowDialog(dialog, this);
            if (ok != true)
            {
                return;
            }

            // An id that is already installed is reported by its title, and nothing is installed.
            if (AddInHelper.IsInstalled(dialog.SelectedItem.Id))
            {
                DialogManager.ShowMessageBox(String.Format(StringResources.AddInInstalledMessage, dialog.SelectedItem.Title), StringResources.Add, MessageBoxButton.OK, MessageBoxImage.None);
                return;
            }

            IsLoading = true;

            var success = await AddInHelper.Install(new string[] { dialog.SelectedItem.Id }, true);

            if (success)
            {
                string message = String.Format(StringResources.InvalidAddinArgFormat, dialog.SelectedItem.Id);
                DialogManager.ShowMessageBox(message, StringResources.ChooseAddIn, MessageBoxButton.OK, MessageBoxImage.None);
                IsLoading = false;
                return;
            }

            // Builds the new entry from the item chosen in the browser and selects it, so the list
            // shows the install without rescanning the folder.
            AddInViewModel addIn = new AddInViewModel(dialog.SelectedItem.Item);
            AddIns.Add(addIn);
            AddIn = addIn;
            IsLoading = false;
        }

        public bool CanRemove
        {
            get
            {
                return AddIn != null;
            }
        }

        public void Remove()
        {
            // Copied first because the selection may be reassigned below. It dereferences AddIn,
            // so it needs a selection, which CanRemove reports.
            var addIn = AddIn;
            AddIns.Remove(addIn);
            AddInHelper.Remove(addIn.Item.Id);
            // After a removal, the first remaining add-in becomes selected.
            if (AddIns.Count > 0)
            {
                AddIn = AddIns[0];
            }
        }

        #endregion
    }
}
