/*
 * Builds the ordered, checkable list of feature actions a widget can use. It merges the widget's
 * existing actions with MEF-imported actions and with cross-platform add-ins found by
 * CrossPlatformAddInHelper. Items is a collection view over a List of
 * FeatureActionListItemViewModel: its current item drives the move up and move down commands, and
 * the search text plus two mutually exclusive toggles set its filter. Every move and every
 * IsIncluded change on an item raise FeatureActionsUpdated through FireUpdate, and
 * GetIncludedFeatureActions reads the checked actions back in list order. SelectFeatureActions and
 * SetFeatureActions replace Items with a new view and notify the change.
 */
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Common
{
    internal class FeatureActionListViewModel : ViewModel
    {
        /// <summary>
        /// Any <see cref="IFeatureActionMetadata"/> classes that are registered with the add-in composition container
        /// will be automatically imported to this collection.
        /// </summary>
        [ImportMany("ESRI.ArcGIS.OperationsDashboard.FeatureAction",
            RequiredCreationPolicy = CreationPolicy.NonShared, AllowRecomposition = true)]
        private List<Lazy<Object, IFeatureActionMetadata>> _featureActions { get; set; }

        private string _filterText;
        private bool _esriFilterSelected;
        private bool _otherFilterSelected;
        private bool _isFiltered;

        public FeatureActionListViewModel()
        { }

        /// <summary>
        /// This will import all available <see cref="IFeatureActionMetadata"/>
        /// into the class. It will also save the existing
        /// action items into the list.
        /// </summary>
        public FeatureActionListViewModel(IEnumerable<FeatureAction> existingFeatureActions)
        {
            // ComposeParts fills _featureActions from the add-in container, and the copy below is
            // built from it, so this call must come first.
            AddInHelper.CompositionContainer.ComposeParts(this);
            List<FeatureActionListItemViewModel> items = new List<FeatureActionListItemViewModel>();
            // Imports are removed from this copy once they match an existing action. Each import
            // therefore yields at most one checked item, and whatever is left becomes an unchecked
            // item.
            List<Lazy<Object, IFeatureActionMetadata>> remainingActions =
                new List<Lazy<Object, IFeatureActionMetadata>>(_featureActions);

            // Build up the existing items
            if (existingFeatureActions != null)
            {
                foreach (var existingAction in existingFeatureActions)
                {
                    CustomAction customAction = existingAction as CustomAction;
                    // A CustomAction with an Adapter is matched by the type of the action it
                    // adapts, and any other action by its own type. The match is on the exact
                    // runtime type.
                    Type actionType = (customAction != null && customAction.Adapter != null) ?
                        customAction.Adapter.Action.GetType() :
                        existingAction.GetType();

                    foreach (var action in remainingActions)
                    {
                        if (actionType == action.Value.GetType())
                        {
                            // Matched items start checked and keep the order of the widget's
                            // existing actions. An existing action that matches no remaining
                            // import gets no item here, and that includes a second action of a
                            // type already matched.
                            items.Add(new FeatureActionListItemViewModel(this, existingAction, action.Metadata));
                            // Removing from the list being enumerated only works because the loop
                            // breaks right after.
                            remainingActions.Remove(action);
                            break;
                        }
                    }
                }
            }

            // Now the built up the rest of the items
            foreach (var action in remainingActions)
            {
                // Imports that match no existing action are appended after the matched ones and
                // start unchecked.
                items.Add(new FeatureActionListItemViewModel(this, action));
            }

            // Create Cross-Platform Feature Actions
            CreateCrossPlatformAddIns(items, existingFeatureActions);

            this.Items = new ListCollectionView<FeatureActionListItemViewModel>(items);
            this.Items.CurrentChanged += new System.EventHandler(OnSelectionChanged);
        }

        private void OnSelectionChanged(object sender, System.EventArgs e)
        {
            // Both move commands depend on the current position, so the UI must requery them on
            // every selection change.
            this.NotifyPropertyChanged(() => CanMoveSelectedToolUp);
            this.NotifyPropertyChanged(() => CanMoveSelectedToolDown);
        }

        private void CreateCrossPlatformAddIns(List<FeatureActionListItemViewModel> items, IEnumerable<FeatureAction> existingFeatureActions)
        {
            // A null result means there are no add-ins, and nothing is added.
            IEnumerable<FeatureActionAddinInfo> addinInfos = CrossPlatformAddInHelper.FindFeatureActionAddinInfos();
            if (addinInfos == null)
                return;

            foreach (var addinInfo in addinInfos)
            {
                bool addinItemExists = false;
                int index = -1;
                AddinAction foundAddinAction = null;

                // Is this item in the existingFeatureActions list?
                if (existingFeatureActions != null)
                {
                    foreach (var existingFeatureAction in existingFeatureActions)
                    {
                        // index counts the existing actions scanned so far, starting from -1.
                        index++;
                        foundAddinAction = existingFeatureAction as AddinAction;
                        if (foundAddinAction != null && string.Compare(foundAddinAction.AddinId, addinInfo.ItemId, true) == 0)
                        {
                            // Example: for existing actions [A, B, X] where X matches, index
                            // reaches 2 and drops to 1, one less than X's position in the existing
                            // list.
                            index--; // Adjust index because we've hit an item that was already in the list
                            addinItemExists = true;
                            break;
                        }
                    }
                }

                if (addinItemExists)
                {
                    // Fall back to the first position if the index is beyond the list
                    index = items.Count > index ? index : 0;
                    // Example: if items holds 1 entry and index is 1, the check items.Count >
                    // index fails, so index becomes 0 and the add-in goes to the top. A match at
                    // the first existing position leaves index at -1, which also inserts at 0.
                    items.Insert(index < 0 ? 0 : index, new FeatureActionListItemViewModel(this, addinInfo, foundAddinAction, addinItemExists));
                }
                else
                {
                    // Add-ins the widget doesn't use go to the end unchecked. The item then
                    // creates a new AddinAction carrying the add-in's item id.
                    items.Add(new FeatureActionListItemViewModel(this, addinInfo, null, addinItemExists));
                }
            }
        }

        public ListCollectionView<FeatureActionListItemViewModel> Items { get; private set; }

        public event EventHandler FeatureActionsUpdated;

        public void ClearFilterText()
        {
            // Goes through the setter, so the filter is reapplied.
            this.FilterText = null;
        }

        public string FilterText
        {
            get { return _filterText; }
            set
            {
                // The filter is rebuilt only when SetProperty reports a change.
                if (SetProperty(ref _filterText, value, "FilterText"))
                    ApplyFilter();
            }
        }

        public bool EsriFilterSelected
        {
            get { return _esriFilterSelected; }
            set
            {
                if (SetProperty(ref _esriFilterSelected, value, "EsriFilterSelected"))
                {
                    // Turning this toggle on turns OtherFilterSelected off, and that setter
                    // applies the filter once before this one does. The two toggles are not both
                    // true afterwards.
                    if (_esriFilterSelected)
                        this.OtherFilterSelected = false;

                    ApplyFilter();
                }
            }
        }

        public bool OtherFilterSelected
        {
            get { return _otherFilterSelected; }
            set
            {
                if (SetProperty(ref _otherFilterSelected, value, "OtherFilterSelected"))
                {
                    if (_otherFilterSelected)
                    {
                        // Mirrors EsriFilterSelected: the nested setter reapplies the filter
                        // before the outer call does.
                        this.EsriFilterSelected = false;
                    }

                    ApplyFilter();
                }
            }
        }

        public bool HasCustomItems
        {
            get
            {
                // Counts over SourceCollection, so items hidden by the filter still count.
                return this.Items == null ? false : this.Items.SourceCollection.Cast<FeatureActionListItemViewModel>().Where(item => item.IsCustom).Count() > 0;
            }
        }

        private bool IsFiltered
        {
            get { return _isFiltered; }
            set
            {
                // Both move commands read this flag, so the UI is told to requery them on each
                // change.
                _isFiltered = value;
                this.NotifyPropertyChanged(() => CanMoveSelectedToolDown);
                this.NotifyPropertyChanged(() => CanMoveSelectedToolUp);
            }
        }

        private void ApplyFilter()
        {
            if (this.Items == null)
                return;

            // The list is treated as filtered until the predicate reaches its no-filter branch
            // below.
            IsFiltered = true;

            // The view runs this predicate for each item and reads FilterText and the toggles at
            // that moment. Text matching is a case-insensitive substring test on DisplayName or
            // Description. The Esri toggle keeps only non-custom items, and the Other toggle keeps
            // only custom ones. Example: the text "map" with the Esri toggle on keeps a default
            // action whose description contains "Map".
            this.Items.Filter = (o) =>
            {
                FeatureActionListItemViewModel item = o as FeatureActionListItemViewModel;
                if ((!string.IsNullOrEmpty(FilterText)) && (!EsriFilterSelected && !OtherFilterSelected))
                {
                    return item.DisplayName.ToLower().Contains(FilterText.ToLower()) || item.Description.ToLower().Contains(FilterText.ToLower());
                }
                else if ((!string.IsNullOrEmpty(FilterText)) && (EsriFilterSelected && !OtherFilterSelected))
                {
                    return (item.DisplayName.ToLower().Contains(FilterText.ToLower()) || item.Description.ToLower().Contains(FilterText.ToLower())) && !item.IsCustom;
                }
                else if ((!string.IsNullOrEmpty(FilterText)) && (!EsriFilterSelected && OtherFilterSelected))
                {
                    return (item.DisplayName.ToLower().Contains(FilterText.ToLower()) || item.Description.ToLower().Contains(FilterText.ToLower())) && item.IsCustom;
                }
                else if ((string.IsNullOrEmpty(FilterText)) && EsriFilterSelected)
                {
                    return !item.IsCustom;
                }
                else if ((string.IsNullOrEmpty(FilterText)) && OtherFilterSelected)
                {
                    return item.IsCustom;
                }
                // Reached only with empty text and both toggles off. Clearing IsFiltered here
                // re-enables the move commands.
                IsFiltered = false;
                return true;
            };
        }

        public bool CanMoveSelectedToolUp
        {
            // Moving is disabled while filtered, because view positions then no longer equal
            // indexes in the source list that MoveSelectedTool edits.
            get { return this.Items.Count > 1 && this.Items.CurrentPosition > 0 && !IsFiltered; }
        }
        public void MoveSelectedToolUp()
        {
            MoveSelectedTool(-1);
        }

        public bool CanMoveSelectedToolDown
        {
            // The current position must lie in 0..Count-2. A position of -1 means nothing is
            // selected.
            get { return this.Items.Count > 1 && this.Items.CurrentPosition >= 0 && this.Items.CurrentPosition < this.Items.Count - 1 && !IsFiltered; }
        }
        public void MoveSelectedToolDown()
        {
            MoveSelectedTool(1);
        }

        private void MoveSelectedTool(int increment)
        {
            var selectedTool = this.Items.CurrentItem as FeatureActionListItemViewModel;
            int toolNum = this.Items.CurrentPosition;
            // Removing through the view also removes the item from the source list. The insert
            // goes to the source list directly, so Refresh is needed for the view to see it.
            // Example: moving position 2 down removes the item and reinserts it at index 3. This
            // relies on view positions matching source indexes, which the filter check in the Can
            // properties ensures.
            this.Items.Remove(selectedTool);
            (this.Items.SourceCollection as List<FeatureActionListItemViewModel>).Insert(toolNum + increment, selectedTool);
            this.Items.Refresh();
            // Keeps the moved item selected, which raises CurrentChanged and updates both
            // commands.
            this.Items.MoveCurrentToPosition(toolNum + increment);
            FireUpdate();
        }

        /// <summary>
        /// Returns an empty list when Items is null. Otherwise it returns checked items' actions in
        /// the current list order.
        /// </summary>
        internal List<FeatureAction> GetIncludedFeatureActions()
        {
            List<FeatureAction> tools = new List<FeatureAction>();
            if (this.Items == null)
                return tools;

            // Reads the source list, so checked items hidden by the filter are still returned.
            foreach (var item in Items.SourceCollection as List<FeatureActionListItemViewModel>)
            {
                if (item.IsIncluded)
                    tools.Add(item.FeatureAction);
            }
            return tools;
        }

        /// <summary>
        /// Called by every move and by each item's IsIncluded setter.
        /// </summary>
        internal void FireUpdate()
        {
            if (FeatureActionsUpdated != null)
            {
                FeatureActionsUpdated(this, new EventArgs());
            }
        }

        public void ExcludeAll()
        {
            if (Items == null)
                return;

            foreach (var item in this.Items.SourceCollection as List<FeatureActionListItemViewModel>)
            {
                // Each item's setter calls FireUpdate, so this raises one event per item.
                item.IsIncluded = false;
            }
        }

        public void SelectFeatureActions(List<FeatureAction> selectedActions)
        {
            // Everything is unchecked first, so a null selectedActions leaves all items unchecked.
            this.ExcludeAll();

            if (selectedActions == null)
                return;

            List<FeatureActionListItemViewModel> newList = new List<FeatureActionListItemViewModel>();

            //Include only the matching actions and move to the top of the list
            foreach (var item in this.Items.SourceCollection as List<FeatureActionListItemViewModel>)
            {
                foreach (var act in selectedActions)
                {
                    // Matching is on the exact runtime type, and the first selected action of that
                    // type is enough. The item keeps its own FeatureAction instance, not the one
                    // passed in.
                    if (item.FeatureAction.GetType() == act.GetType())
                    {
                        item.IsIncluded = true;
                        // Checked items move to the front in their current list order, not in the
                        // order of selectedActions.
                        newList.Add(item);
                        break;
                    }
                }
            }

            //Add remaining actions to the list
            foreach (var item in this.Items.SourceCollection as List<FeatureActionListItemViewModel>)
            {
                // The remaining items follow in their current order.
                if (!newList.Contains(item))
                    newList.Add(item);
            }

            if (Items != null)
                this.Items.CurrentChanged -= new System.EventHandler(OnSelectionChanged);

            this.Items = new ListCollectionView<FeatureActionListItemViewModel>(newList);
            this.Items.CurrentChanged += new System.EventHandler(OnSelectionChanged);

            // Views bound to the old collection pick up the new one through this notification.
            this.NotifyPropertyChanged(() => Items);
        }

        public void SetFeatureActions(List<FeatureAction> featureActions)
        {
            // Refreshes _featureActions from the container before matching.
            AddInHelper.CompositionContainer.ComposeParts(this);
            List<FeatureActionListItemViewModel> items = new List<FeatureActionListItemViewModel>();

            //Build up the existing feature actions
            if (featureActions != null)
            {
                CustomAction user;
                Type featureActionType;
                foreach (var featureAction in featureActions)
                {
                    user = featureAction as CustomAction;
                    // Uses the same type rule as the constructor: an adapted action's type for a
                    // CustomAction with an Adapter, otherwise the action's own type.
                    featureActionType = (user != null && user.Adapter != null) ? user.Adapter.Action.GetType() : featureAction.GetType();

                    foreach (var action in _featureActions)
                    {
                        if (featureActionType == action.Value.GetType())
                        {
                            // Unlike the constructor, only the given actions get items, and
                            // imports not among them are not listed. Because no import is removed
                            // after matching, one import can match several given actions.
                            items.Add(new FeatureActionListItemViewModel(this, featureAction, action.Metadata));
                            break;
                        }
                    }
                }
            }

            // Add-ins are still merged in, positioned against the featureActions passed here.
            CreateCrossPlatformAddIns(items, featureActions);

            if (Items != null)
                this.Items.CurrentChanged -= new System.EventHandler(OnSelectionChanged);

            // The handler is rewired on the new view so selection changes keep updating the move
            // commands.
            this.Items = new ListCollectionView<FeatureActionListItemViewModel>(items);
            this.Items.CurrentChanged += new System.EventHandler(OnSelectionChanged);

            this.NotifyPropertyChanged(() => Items);
        }
    }

    /// <summary>
    /// One row of the list. It wraps an MEF import, an existing action or a cross-platform add-in
    /// in a FeatureActionViewModel made by CreateWrapper. It exposes the wrapper's name,
    /// description, image and configuration, with fallbacks when there is no wrapper.
    /// </summary>
    internal class FeatureActionListItemViewModel : ViewModel
    {
        public FeatureActionListItemViewModel(FeatureActionListViewModel featureActionList, Lazy<Object, IFeatureActionMetadata> featureAction)
        {
            _featureActionList = featureActionList;
            if (featureAction != null)
            {
                _metaData = featureAction.Metadata;
                // Reading Value creates the import's instance, and the item starts unchecked.
                this.Wrapper = CreateWrapper(featureAction.Value);
            }
        }

        public FeatureActionListItemViewModel()
        { }

        /// <summary>
        /// Constructor added for drilling into existing feature actions.
        /// </summary>
        public FeatureActionListItemViewModel(FeatureActionListViewModel featureActionList, object featureAction, IFeatureActionMetadata metadata)
        {
            _metaData = metadata;
            _featureActionList = featureActionList;
            this.Wrapper = CreateWrapper(featureAction);
            // Existing actions start checked. The field is set directly, so no update event fires
            // during construction.
            _isIncluded = true;
        }

        public FeatureActionListItemViewModel(FeatureActionListViewModel featureActionList, FeatureActionAddinInfo addinInfo, AddinAction addinAction, bool isChecked)
        {
            _addinInfo = addinInfo;
            _featureActionList = featureActionList;
            // A new AddinAction keyed by the add-in's item id is made when the widget has none for
            // this add-in.
            this.Wrapper = CreateWrapper(addinAction ?? new AddinAction { AddinId = addinInfo.ItemId });
            _isIncluded = isChecked;
        }

        private readonly FeatureActionListViewModel _featureActionList;
        private bool _isIncluded;
        private FeatureActionAddinInfo _addinInfo;
        private IFeatureActionMetadata _metaData;

        public FeatureActionViewModel Wrapper
        {
            get;
            private set;
        }

        /// <summary>
        /// Get the <see cref="FeatureAction"/> associated with this custom action.
        /// </summary>
        public FeatureAction FeatureAction
        {
            get
            {
                if (this.Wrapper == null)
                    return null;

                return this.Wrapper.Action;
            }
        }

        /// <summary>
        /// Get the <see cref="IsCustom"/> value to see if this is a custom action.
        /// </summary>
        public bool IsCustom
        {
            get
            {
                // Cross-platform add-ins count as custom, as does anything that isn't a plain
                // default action. This value drives the Esri and Other filters.
                return this.IsCrossPlatform || !this.IsDefault;
            }
        }

        /// <summary>
        /// Get Whether this FeatureAction is a cross-platform action.
        /// </summary>
        public bool IsCrossPlatform
        {
            get { return _addinInfo != null; }
        }

        /// <summary>
        /// Get the <see cref="IsDefault"/> value to see if this is a default .NET action.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                // An item without a wrapper is not default, so IsCustom treats it as custom.
                return (this.Wrapper != null && !(this.Wrapper.Action is CustomAction) && !(this.Wrapper.Action is AddinAction));
            }
        }

        /// <summary>
        /// Gets whether this addin requires data returned from the widgets FeatureActionViwer.
        /// </summary>
        public bool UseDataFromView
        {
            // This and the following add-in properties give false or null for items that are not
            // cross-platform add-ins.
            get { return (_addinInfo != null && _addinInfo.UseDataFromView); }
        }

        /// <summary>
        /// Gets whether this addin requires portal selection.
        /// </summary>
        public bool CanAccessPortalServices
        {
            get { return (_addinInfo != null && _addinInfo.AccessPortalServices); }
        }

        /// <summary>
        /// Gets whether this addin requires external sevices.
        /// </summary>
        public bool CanAccessExternalServices
        {
            get { return (_addinInfo != null && _addinInfo.UseExternalAGSServices); }
        }

        /// <summary>
        /// Gets the credits for this action item.
        /// </summary>
        public string Credits
        {
            get
            {
                if (_addinInfo == null)
                    return null;

                return _addinInfo.Credit;
            }
        }

        /// <summary>
        /// Gets whether this addin is a local version of the portal addin.
        /// </summary>
        public bool IsLocalItem
        {
            get { return (_addinInfo != null && _addinInfo.IsLocalItem); }
        }

        /// <summary>
        /// Get the Name property of a FeatureAction.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // These fallbacks are also what the text filter searches.
                if (this.Wrapper == null)
                    return StringResources.None;

                return this.Wrapper.DisplayName;
            }
        }

        /// <summary>
        /// Get the Description property of a FeatureAction.
        /// </summary>
        public string Description
        {
            get
            {
                if (this.Wrapper == null)
                    return StringResources.NoneDisplay;

                return this.Wrapper.Description;
            }
        }

        /// <summary>
        /// Gets the Image property of a FeatureAction.
        /// </summary>
        public string ImagePath
        {
            get
            {
                if (this.Wrapper == null)
                    return null;

                return this.Wrapper.ImagePath;
            }
        }

        public bool IsIncluded
        {
            get { return _isIncluded; }
            set
            {
                // FireUpdate runs on every set, even when the value is unchanged.
                SetProperty(ref _isIncluded, value, "IsIncluded");
                if (_featureActionList != null)
                    _featureActionList.FireUpdate();
            }
        }

        public bool CanConfigure
        {
            get
            {
                return (this.Wrapper != null && this.Wrapper.CanConfigure);
            }
        }

        public void Configure()
        {
            if (this.Wrapper != null)
                this.Wrapper.Configure(this);
        }

        private static FeatureActionViewModel CreateWrapper(Object action)
        {
            FeatureAction featureAction = null;

            // Objects that are not FeatureAction, such as imported actions of other types, are
            // wrapped in a CustomAction before WrapperFactory builds the view model.
            if (action is FeatureAction)
                featureAction = action as FeatureAction;
            else
                featureAction = new CustomAction(action);

            return WrapperFactory.CreateWrapper<FeatureActionViewModel>(featureAction);
        }
    }
}
