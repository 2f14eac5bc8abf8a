/*
 * Backs the "save as" panel for the current operation view, where the user picks a title, tags,
 * folder, thumbnail, map and target layout (single or multiple display). The constructor seeds the
 * fields from the operation's portal item and a screen capture. It then starts three async portal
 * loads (existing titles, folders, user tags) that fill in state later. Choosing the map decides
 * which widgets are left out of a cross-layout export, and choosing the layout decides the default
 * thumbnail. Save checks for a duplicate title, then saves directly when the layout is unchanged
 * or exports into the other layout otherwise.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ESRI.ArcGIS.AppCore;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Widgets;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.OperationsDashboard.Internal.Resources.Localization;
using Microsoft.Win32;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Backstage
{
    internal class SavePanelViewModel : ViewModel
    {
        /// <summary>
        /// Taken once from MainViewModel in the constructor; when it is null the constructor stops
        /// early and most other members, which dereference it, are not usable.
        /// </summary>
        private readonly OperationViewModel _operationViewModel;
        /// <summary>
        /// Filled asynchronously by LoadTitles; stays null until the portal answers, and Save skips
        /// the duplicate check while it is null.
        /// </summary>
        private IList<string> _existingTitles;
        private bool _isBusy;
        private string _title;
        private string _summary;
        private string _description;
        private ImageSource _thumbnail;
        /// <summary>
        /// Kept apart from Thumbnail so UpdateThumbnailIfNecessary can restore the capture when the
        /// target goes back to the operation's own layout.
        /// </summary>
        private ImageSource _screenCapture;
        private string[] _userTags;
        private bool _showUserTags;
        /// <summary>
        /// Set once LoadTitles finishes; CanSave stays false until then so a save cannot skip the
        /// title check.
        /// </summary>
        private bool _existingTitlesComplete;
        private List<WidgetViewModel> _excludedWidgets;
        private WidgetViewModel _selectedMap;
        private bool _multiDisplaySelected;
        private bool _singleDisplaySelected;
        /// <summary>
        /// Set only after the user loads a file in SetThumbnail; from then on, layout changes no
        /// longer replace the thumbnail.
        /// </summary>
        private bool _thumbnailExplicitlyChosen;
        private string _tagList = "";

        public SavePanelViewModel()
        {
            _operationViewModel = MainViewModel.Instance.Operation;
            if (_operationViewModel == null)
                return;
            Title = StringResources.OperationView;
            if (_operationViewModel.ContentItem != null)
            {
                TagList = _operationViewModel.ContentItem.TagList;
                Summary = _operationViewModel.ContentItem.Snippet;
                Description = _operationViewModel.ContentItem.Description;
                // An item owned by the current user gets the copy suffix so the default title
                // differs from the original's, while an item owned by someone else keeps its
                // title.
                if (_operationViewModel.ContentItem.Owner == AppCore.Infrastructure.Portal.Instance.CurrentUser.UserName)
                    Title = _operationViewModel.ContentItem.Title + StringResources.CopySuffix;
                else
                    Title = _operationViewModel.ContentItem.Title;
            }
            // Captured before SetDefaultTarget runs, because setting SingleDisplaySelected there
            // may assign this capture as the thumbnail.
            _screenCapture = _operationViewModel.CaptureScreen(200, 133);
            _excludedWidgets = new List<WidgetViewModel>();
            // Must run after _excludedWidgets is created: with no map widgets, SelectedMap is
            // never set and the empty list stays as ExcludedWidgets.
            FindMapWidgets();
            SetDefaultTarget();
            // LoadTitles, LoadFolders and InitUserTags are async void, so the constructor returns
            // before they finish and their results reach the view through property notifications.
            LoadTitles();
            LoadFolders();
            InitUserTags();
        }

        private void SetDefaultTarget()
        {
            // SingleDisplaySelected is set in both branches because its setter also picks the
            // default thumbnail; a desktop operation gets its own capture, and any non-tablet
            // operation targeted as single display gets the stock tablet image.
            if (_operationViewModel is DesktopOperationViewModel)
            {
                MultiDisplaySelected = true;
                SingleDisplaySelected = false;
            }
            else
            {
                SingleDisplaySelected = true;
                MultiDisplaySelected = false;
            }
        }

        private void FindMapWidgets()
        {
            var maps = new List<WidgetViewModel>();
            foreach (WidgetViewModel widget in _operationViewModel.Widgets)
            {
                if (widget is MapWidgetViewModel)
                {
                    maps.Add(widget);
                }
            }
            // With exactly one map there is nothing to choose, so it is selected and the list is
            // emptied, leaving Maps empty; e.g. 3 maps leave Maps with all 3 and the first
            // selected, while 0 maps leave SelectedMap null.
            if (maps.Count == 1)
            {
                SelectedMap = maps[0];
                maps.Clear();
            }
            Maps = maps;
            // Checked after the clear above, so the single-map case does not select again.
            if (maps.Count >= 1)
            {
                SelectedMap = Maps[0];
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors"),
        SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private async void LoadTitles()
        {
            _existingTitles = await AppCore.Infrastructure.Portal.GetExistingItemTitles(ItemType.OperationView);
            _existingTitlesComplete = true;
            // CanSave depends on _existingTitlesComplete, which is not a property with its own
            // notification, so the change is announced here.
            NotifyPropertyChanged(() => CanSave);
        }

        public string Title
        {
            get { return _title; }
            set
            {
                SetProperty(ref _title, value, "Title");
                NotifyPropertyChanged(() => CanSave);
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                SetProperty(ref _isBusy, value, "IsBusy");
                NotifyPropertyChanged(() => CanSave);
            }
        }

        public string TagList
        {
            get { return _tagList; }
            set
            {
                SetProperty(ref _tagList, value, "TagList");
            }
        }

        public string Summary
        {
            get { return _summary; }
            set
            {
                SetProperty(ref _summary, value, "Summary");
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                SetProperty(ref _description, value, "Description");
            }
        }

        public PortalFolderViewModel[] Folders { get; private set; }

        public PortalFolderViewModel SelectedFolder { get; set; }

        public ImageSource Thumbnail
        {
            get { return _thumbnail; }
            set { SetProperty(ref _thumbnail, value, "Thumbnail"); }
        }

        public string[] UserTags
        {
            get { return _userTags; }
            set { SetProperty(ref _userTags, value, "UserTags"); }
        }

        public bool ShowUserTags
        {
            get { return _showUserTags; }
            set { SetProperty(ref _showUserTags, value, "ShowUserTags"); }
        }

        public List<WidgetViewModel> ExcludedWidgets
        {
            get { return _excludedWidgets; }
            set {SetProperty(ref _excludedWidgets, value, "ExcludedWidgets");}
        }

        public WidgetViewModel SelectedMap
        {
            get { return _selectedMap;}
            set { SetProperty(ref _selectedMap, value, "SelectedMap");
                // Each map change rebuilds the exclusion list, so ExcludedWidgets always matches
                // the current SelectedMap.
                FindExcludedWidgets(); }
        }

        private void FindExcludedWidgets()
        {
            var excluded = new List<WidgetViewModel>();
            foreach (WidgetViewModel widget in _operationViewModel.Widgets)
            {
                // Chat widgets are excluded whatever map is selected.
                if (widget is ChatWidgetViewModel)
                {
                    excluded.Add(widget);
                }
                else if (widget is MapWidgetViewModel)
                {
                    // Every map other than the selected one is dropped along with the widgets tied
                    // to it, e.g. with maps A and B and A selected, B, B's dependents and B's
                    // consumers are excluded.
                    if (widget != SelectedMap)
                    {
                        excluded.Add(widget);
                        excluded.AddRange(Util.GetDependentWidgets(widget, _operationViewModel.Widgets));
                        excluded.AddRange(_operationViewModel.FindMapConsumerWidgets((MapWidgetViewModel) widget,
                                                                                     _operationViewModel.Widgets));
                    }
                }
            }
            ExcludedWidgets = excluded;
        }

        public List<WidgetViewModel> Maps { get; set; }

        public bool MultiDisplaySelected
        {
            get { return _multiDisplaySelected; }
            set
            {
                SetProperty(ref _multiDisplaySelected, value, "MultiDisplaySelected");
            }
        }

        public bool SingleDisplaySelected
        {
            get { return _singleDisplaySelected; }
            set
            {
                SetProperty(ref _singleDisplaySelected, value, "SingleDisplaySelected");
                // Only the single-display setter refreshes the thumbnail; SetDefaultTarget always
                // sets this flag, so the thumbnail is chosen on construction too.
                UpdateThumbnailIfNecessary();
            }
        }

        private void UpdateThumbnailIfNecessary()
        {
            if (_thumbnailExplicitlyChosen)
                return;
            // Compares the operation's own layout with the chosen target; they match when a tablet
            // operation targets single display or any other operation targets multiple displays.
            var currentSingle = _operationViewModel is TabletOperationViewModel;
            if (currentSingle == _singleDisplaySelected)
                Thumbnail = _screenCapture;
            else
            {
                // For a layout the operation is not in, a screen capture would show the wrong
                // arrangement, so a packaged stock image for the target layout is used.
                string path = _singleDisplaySelected ? "/Resources/Images/tabletThumbnail.png" : "/Resources/Images/desktopThumbnail.png";
                Thumbnail = new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute));
            }
        }

        public bool CanSave
        {
            get
            {
                // Requires the operation to allow save-as, the title list to have loaded, a
                // non-blank title, and no save in progress.
                return _operationViewModel.CanSaveAs
                       && _existingTitlesComplete
                       && !string.IsNullOrWhiteSpace(Title)
                       && !IsBusy;
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2211:NonConstantFieldsShouldNotBeVisible"),
         SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public async void Save()
        {
            // Trimmed before the duplicate check so "Roads " and "Roads" count as the same title.
            Title = Title.Trim();
            // A title already used by an operation view on the portal stops the save with a
            // message and clears the busy flag.
            if (_existingTitles != null && _existingTitles.Contains(Title))
            {
                string message = string.Format(StringResources.OperationViewExistsError, Title);
                DialogManager.ShowMessageBox(message, StringResources.SaveOperationView, MessageBoxButton.OK, MessageBoxImage.None);
                IsBusy = false;
                return;
            }
            var tablet = _operationViewModel is TabletOperationViewModel;
            // Same layout as the operation: a plain save-as. Different layout: the exporter builds
            // a converted item without ExcludedWidgets, and the new item is then opened by id.
            if (tablet == SingleDisplaySelected)
                await DoSave();
            else
            {
                var exporter = new OperationViewExporter(_operationViewModel)
                {
                    Title = Title,
                    Summary = Summary,
                    Description = Description,
                    FolderId = SelectedFolder != null ? SelectedFolder.Id : null,
                    Tags = TagList,
                    Thumbnail = GetThumbnailStream()
                };
                ArcGISPortalItem item = await exporter.ExportLayout(SingleDisplaySelected, ExcludedWidgets);
                if (item != null)
                    await MainViewModel.Instance.LoadOperationView(item.Id);
            }
        }

        private Stream GetThumbnailStream()
        {
            // Encodes the current Thumbnail as PNG into a new MemoryStream on each call, so DoSave
            // and the exporter each receive their own stream.
            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(Thumbnail as BitmapSource));
            var stream = new MemoryStream();
            encoder.Save(stream);
            return stream;
        }

        public async Task DoSave()
        {
            // IsBusy makes CanSave false while the portal save runs, then is cleared before
            // returning to the operation view.
            IsBusy = true;
            await _operationViewModel.SaveAs(SelectedFolder != null ? SelectedFolder.Id : null, Title, TagList, Summary, Description, GetThumbnailStream());
            IsBusy = false;
            MainViewModel.Instance.ShowOperation();
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors"),
         SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private async void InitUserTags()
        {
            IEnumerable<ArcGISPortalUserTag> tags = await AppCore.Infrastructure.Portal.GetUserTagsAsync(AppCore.Infrastructure.Portal.Instance.CurrentUser);
            // A null result leaves UserTags unchanged, so the tag picker may stay empty.
            if (tags != null)
                UserTags = tags.Select(t => t.Tag).ToArray();
        }

        public void HideTagList()
        {
            ShowUserTags = false;
        }

        public void ShowTagList()
        {
            ShowUserTags = true;
        }

        public void SetThumbnail()
        {
            var dlg = new OpenFileDialog
                {
                    Title = StringResources.ChooseThumbnailCaption,
                    DefaultExt = "png",
                    Filter = "PNG Files (*.png)|*.png"
                };

            bool? result = DialogManager.ShowFileDialog(dlg, this);
            // Only an explicit cancel returns here; any failure to open or decode the chosen file
            // is caught below and reported.
            if (result == false)
                return;

            try
            {
                var fi = new FileInfo(dlg.FileName);
                Stream s = fi.OpenRead();
                var img = new BitmapImage();
                img.BeginInit();
                img.StreamSource = s;
                img.EndInit();
                Thumbnail = img;
                // Set only after the image loads without error, so a failed load keeps both the
                // old thumbnail and the automatic layout-based choice.
                _thumbnailExplicitlyChosen = true;
            }
            catch
            {
                string message = string.Format(StringResources.CannotLoadImage, dlg.FileName);
                DialogManager.ShowMessageBox(message, StringResources.SetThumbnail, MessageBoxButton.OK, MessageBoxImage.None);
            }
        }

        public void AddUserTag(string userTag)
        {
            if (string.IsNullOrEmpty(TagList))
                TagList = userTag;
            else
            {
                // Stray spaces and commas at both ends are removed before appending, e.g. "roads,
                // ," becomes "roads", then "roads, fire"; a list of only " ," trims to empty and
                // becomes just "fire".
                TagList = TagList.Trim(new[] {' ', ','});
                if (!string.IsNullOrEmpty(TagList))
                    TagList += ", ";
                TagList += userTag;
                NotifyPropertyChanged(() => TagList);
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors"),
         SuppressMessage("Microsoft.Security", "CA2102:CatchNonClsCompliantExceptionsInGeneralHandlers")]
        private async void LoadFolders()
        {
            var folders = new List<PortalFolderViewModel>();
            // The first entry is the user's root folder, labelled with the user name, so Folders
            // always has at least one element and index 0 below is valid.
            folders.Add(new PortalFolderViewModel(new ArcGISPortalFolder(AppCore.Infrastructure.Portal.Instance.CurrentUser), AppCore.Infrastructure.Portal.Instance.CurrentUser.UserName));

            IEnumerable<ArcGISPortalFolder> rawFolders = await AppCore.Infrastructure.Portal.GetFoldersAsync(AppCore.Infrastructure.Portal.Instance.CurrentUser);
            if (rawFolders != null)
                folders.AddRange(rawFolders.Select(f => new PortalFolderViewModel(f, null)));

            Folders = folders.ToArray();
            SelectedFolder = Folders[0];
            // Folders and SelectedFolder are auto-properties with no notification of their own, so
            // the view learns of the async result only through these calls.
            NotifyPropertyChanged(() => Folders);
            NotifyPropertyChanged(() => SelectedFolder);
        }
    }
}
