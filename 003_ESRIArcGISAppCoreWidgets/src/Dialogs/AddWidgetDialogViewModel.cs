/*
 * Builds and filters the list of widgets that can be added to an operation view. The constructor
 * fills Widgets by MEF composition from the shared add-in container. It drops chat and map widgets
 * when desktop widgets are hidden, and drops singleton widgets already in the view. It then adds
 * cross-platform add-in widgets and wraps everything in WidgetItemViewModel items that know
 * whether the view has data sources and a map. The items sit in a ListCollectionView sorted by
 * SortPriority, and the filter text and the two mutually exclusive origin toggles each rebuild its
 * Filter predicate. The view's current item is the selection, and OK is accepted only when that
 * item can be added.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows.Data;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// Dialog view model for the add widget dialog
    /// </summary>
    internal class AddWidgetDialogViewModel : DialogViewModel
    {
        #region Private Fields

        /// <summary>
        /// Free text matched against display names and descriptions. Null or empty means no text
        /// filter.
        /// </summary>
        private string _filterText;
        /// <summary>
        /// The two toggles select built-in versus custom items. Their setters keep at most one of
        /// them true.
        /// </summary>
        private bool _esriFilterSelected;
        private bool _otherFilterSelected;

        /// <summary>
        /// When false, ValidWidget excludes chat and map widgets. Set from the constructor
        /// argument.
        /// </summary>
        private bool _showDesktopWidgets = true;

        #endregion

        #region Constructor

        public AddWidgetDialogViewModel(OperationViewModel operationViewModel, bool showDesktopWidgets)
        {
            // The plain list that becomes the view's source. HasCustomItems casts the source
            // collection back to this type.
            var widgetItems = new List<WidgetItemViewModel>();

            // load widgets
            AttributedModelServices.ComposeParts(AddInHelper.CompositionContainer, this);

            _showDesktopWidgets = showDesktopWidgets;

            // Widgets is filled only by the ComposeParts call above, so composition has to run
            // before the loop below reads it.
            var dataSources = operationViewModel.GetDataSources();
            // A null list and an empty list both count as no data sources. This flag and the map
            // flag are passed to each item as plain values, so items don't follow later changes to
            // the view.
            var operationViewHasDataSources = dataSources != null && dataSources.Count > 0;
            var operationViewHasMap = FindMapInOperationView(operationViewModel);
            foreach (var metadata in Widgets)
            {
                if (ValidWidget(metadata))
                {
                    // Non-singleton widgets are always listed. A singleton is listed only when no
                    // widget of exactly the same type is already in the view.
                    if (!metadata.Metadata.IsSingleton || !FindSingletonInOperationView(metadata, operationViewModel))
                        widgetItems.Add(new WidgetItemViewModel(metadata, operationViewHasDataSources, operationViewHasMap));
                }
            }

            // Cross-platform add-in widgets bypass both the desktop check and the singleton check.
            var addinWidgets = CrossPlatformAddInHelper.FindWidgetAddinInfos();
            if (addinWidgets != null)
            {
                foreach (var addinInfo in addinWidgets)
                {
                    widgetItems.Add(new WidgetItemViewModel(addinInfo, operationViewHasDataSources, operationViewHasMap));
                }
            }

            Items = new ListCollectionView(widgetItems);
            // Sorts ascending over the enum values, High=0 through Lowest=3, so higher-priority
            // items come first.
            Items.SortDescriptions.Add(new SortDescription("SortPriority", ListSortDirection.Ascending));
            // Moving the current item changes SelectedItem and therefore CanOk, which the OK
            // button has to re-read.
            Items.CurrentChanged += (o, e) => NotifyPropertyChanged(() => CanOk);
        }

        /// <summary>
        /// A null view counts as having no map.
        /// </summary>
        private bool FindMapInOperationView(OperationViewModel operationViewModel)
        {
            if (operationViewModel == null)
            {
                return false;
            }
            foreach (var widgetViewModel in operationViewModel.Widgets)
            {
                // This is an 'is' test, so subclasses of MapWidgetViewModel count as maps too.
                if (widgetViewModel is MapWidgetViewModel)
                {
                    return true;
                }
            }
            return false; 
        }

        private bool ValidWidget(Lazy<Object, IWidgetMetadata> metadata)
        {
            // With desktop widgets shown, every export is valid. Otherwise reading Value
            // instantiates the widget to compare its exact type, so subclasses of ChatWidget or
            // MapWidget are not excluded.
            if(_showDesktopWidgets)return true;

            if (metadata.Value.GetType() == typeof(ChatWidget))
            {
                return false;
            }

            if (metadata.Value.GetType() == typeof(MapWidget))
            {
                return false;
            }

            return true;
        }

        private bool FindSingletonInOperationView(Lazy<Object, IWidgetMetadata> metadata, OperationViewModel operationViewModel)
        {
            // Instantiates the lazy widget to get its type, then compares for exact equality only.
            var type = metadata.Value.GetType();
            foreach (var widgetViewModel in operationViewModel.Widgets)
            {
                if (widgetViewModel.Widget.GetType() == type)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Public Interface

        [ImportMany("ESRI.ArcGIS.OperationsDashboard.Widget", RequiredCreationPolicy = CreationPolicy.NonShared, AllowRecomposition = true)]
        public List<Lazy<Object, IWidgetMetadata>> Widgets
        {
            get;
            set;
        }

        public ListCollectionView Items
        {
            get;
            private set;
        }

        public void ClearFilterText()
        {
            // Goes through the setter, so the filter is reapplied unless the text was already
            // null.
            FilterText = null;
        }

        public bool HasCustomItems
        {
            get
            {
                // The cast holds because Items is built over a List<WidgetItemViewModel>. Custom
                // means cross-platform or defined outside this assembly.
                return (this.Items != null) && (((List<WidgetItemViewModel>)this.Items.SourceCollection).Where(item => item.IsCustom).Count() > 0);
            }
        }

        public string FilterText
        {
            get
            {
                return _filterText;
            }
            set
            {
                // SetProperty returns true only on a change, so assigning the same text doesn't
                // rebuild the filter.
                if(SetProperty(ref _filterText, value, () => FilterText))
                {
                    ApplyFilter();
                }
            }
        }

        public bool EsriFilterSelected
        {
            get
            {
                return _esriFilterSelected;
            }
            set
            {
                if (SetProperty(ref _esriFilterSelected, value, () => EsriFilterSelected))
                {
                    // Turning one toggle on turns the other off. That nested setter also applies
                    // the filter, so one click can run ApplyFilter twice with the same outcome.
                    if (_esriFilterSelected)
                        OtherFilterSelected = false;
                    ApplyFilter();
                }
            }
        }

        public bool OtherFilterSelected
        {
            get
            {
                return _otherFilterSelected;
            }
            set
            {
                if(SetProperty(ref _otherFilterSelected, value, () => OtherFilterSelected))
                {
                    if(_otherFilterSelected)
                        EsriFilterSelected = false;
                    ApplyFilter();
                }
            }
        }

        private void ApplyFilter()
        {
            // Guards against calls made before the constructor has created Items.
            if (Items == null)
            {
                return;
            }
            // Assigning a new predicate makes the view re-evaluate every item. Text matching is a
            // case-insensitive substring test on display name or description, narrowed by origin:
            // the Esri toggle keeps non-custom items and the other toggle keeps custom ones. For
            // example, text "map" with the Esri toggle keeps a built-in widget whose description
            // contains "Map". With no text and neither toggle, every item passes.
            Items.Filter = (o) =>
            {
                var c = o as WidgetItemViewModel;

                if(!string.IsNullOrEmpty(FilterText) && !EsriFilterSelected && !OtherFilterSelected)
                    return c.DisplayName.ToLower().Contains(FilterText.ToLower()) || c.Description.ToLower().Contains(FilterText.ToLower());

                else if (!string.IsNullOrEmpty(FilterText) && EsriFilterSelected && !OtherFilterSelected)
                    return (c.DisplayName.ToLower().Contains(FilterText.ToLower()) || c.Description.ToLower().Contains(FilterText.ToLower())) && !c.IsCustom;

                else if (!string.IsNullOrEmpty(FilterText) && !EsriFilterSelected && OtherFilterSelected)
                    return (c.DisplayName.ToLower().Contains(FilterText.ToLower()) || c.Description.ToLower().Contains(FilterText.ToLower())) && c.IsCustom;

                else if (string.IsNullOrEmpty(FilterText) && EsriFilterSelected)
                    return !c.IsCustom;

                else if (string.IsNullOrEmpty(FilterText) && OtherFilterSelected)
                    return c.IsCustom;

                return true;
            };

        }

        public WidgetItemViewModel SelectedItem
        {
            get
            {
                // The view's current item serves as the selection. This is null when nothing is
                // current.
                return Items.CurrentItem as WidgetItemViewModel;
            }
        }

        public object SelectedWidget
        {
            get
            {
                if (SelectedItem == null)
                {
                    return null;
                }
                // Add-in entries produce a new AddinWidget on each read. MEF entries return the
                // lazy value, creating it on first access.
                return SelectedItem.GetWidget();
            }
        }

        public override bool CanOk
        {
            get
            {
                return SelectedItem != null && SelectedItem.CanAdd;
            }
        }

        public override void Ok()
        {
            // Re-checks because Ok can be called directly, then closes through the base dialog.
            if (!CanOk)
            {
                return;
            }
            base.Ok();
        }

        #endregion
    }
}
