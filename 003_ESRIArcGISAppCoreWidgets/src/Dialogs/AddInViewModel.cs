/*
 * Wraps one installed portal add-in for the add-in dialog and discovers what it contains. The
 * constructor wraps the portal item and builds the add-in's folder path from the item id. It then
 * runs MEF composition over the assemblies in that add-in's own cache folder. This fills the
 * Widgets, MapTools and FeatureActions import lists with lazy exports that carry their metadata.
 * ShowDetails opens an item details dialog for the wrapped portal item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using ESRI.ArcGIS.AppCore.ContentBrowser;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.ContentBrowser;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.Client.Portal;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// View model for an add-in in the add-in dialog
    /// </summary>
    internal class AddInViewModel : ViewModel
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AddInViewModel" /> class.
        /// </summary>
        public AddInViewModel(ArcGISPortalItem item)
        {
            Item = new PortalItemViewModel(item);
            // The path ends with the item id, so each add-in gets its own folder.
            FolderPath = StringResources.MyDocuments + "\\ArcGIS\\AddIns\\OperationsDashboard\\" + item.Id;

            // load widgets, MapTools, and FeatureActions
            CompositionContainer _container = new CompositionContainer(new DirectoryCatalog(AddInHelper.CacheFolder + "\\" + item.Id));
            // ComposeParts fills the three ImportMany properties below from a container scoped to
            // this add-in's cache folder only. The exports stay lazy, so their types are not
            // instantiated here.
            AttributedModelServices.ComposeParts(_container, this);
        }

        #endregion

        #region Public Interface

        #region Properties

        /// <summary>
        /// Gets the folder path of the add-in.
        /// </summary>
        public string FolderPath
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the portal item of the add-in
        /// </summary>
        public PortalItemViewModel Item
        {
            get;
            set;
        }

        /// <summary>
        /// Receives every export under the widget contract name from this add-in's folder.
        /// NonShared asks for a separate instance per import instead of a shared one.
        /// </summary>
        [ImportMany("ESRI.ArcGIS.OperationsDashboard.Widget", RequiredCreationPolicy = CreationPolicy.NonShared, AllowRecomposition = true)]
        public List<Lazy<Object, IWidgetMetadata>> Widgets
        {
            get;
            set;
        }

        [ImportMany("ESRI.ArcGIS.OperationsDashboard.MapTool", RequiredCreationPolicy = CreationPolicy.NonShared, AllowRecomposition = true)]
        public List<Lazy<Object, IMapToolMetadata>> MapTools
        {
            get;
            set;
        }

        [ImportMany("ESRI.ArcGIS.OperationsDashboard.FeatureAction", RequiredCreationPolicy = CreationPolicy.NonShared, AllowRecomposition = true)]
        public List<Lazy<Object, IFeatureActionMetadata>> FeatureActions
        {
            get;
            set;
        }

        /// <summary>
        /// The wrapped portal item can be null inside its view model, and details are offered only
        /// when it isn't.
        /// </summary>
        public bool CanShowDetails
        {
            get
            {
                return Item.Item != null;
            }
        }

        public void ShowDetails()
        {
            // The item view model is passed through as it is, so the details dialog shows the same
            // object held in Item.
            var dialog = new ItemDetailsDialogViewModel(Item, false) {Title = StringResources.AddInDetails };
            DialogManager.ShowDialog(dialog, this);
        }

        #endregion

        #endregion
    }
}
