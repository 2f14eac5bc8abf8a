/*
 * Shows a multi-select list of feature actions and keeps it in step with two dependency
 * properties: FeatureActions supplies the choices and SelectedFeatureActions holds the ticked
 * ones. Outside design mode, the template step creates a FeatureActionListViewModel; on first
 * Loaded the control adds a FeatureActionListView bound to it and replays both properties into it.
 * Changes flow both ways: property changes are turned into model actions and pushed into the view
 * model, and the view model's update event rebuilds SelectedFeatureActions from the included
 * items. A flag stops that write-back from being pushed into the view model again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using Models = ESRI.ArcGIS.AppCore.Widgets.Models;

namespace ESRI.ArcGIS.OperationsDashboard.Controls
{
    /// <summary>
    /// Represents a control that allows user to select FeatureActions IDs 
    /// </summary>
    [ContentProperty("FeatureActions")]
    public class FeatureActionList : UserControl
    {
        #region Fields

        /// <summary>
        /// Stays null until Initialize runs, and both Apply methods do nothing while it is null.
        /// </summary>
        private FeatureActionListViewModel _featureActionList;
        /// <summary>
        /// True only while SetSelectedFeatureActions assigns the property, so the change callback
        /// skips ApplySelectedFeatureActions.
        /// </summary>
        private bool _ignoreSelectedFeatureActionsPropertyChanged;

        #endregion

        #region Override Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // In the designer no view model is created, so the control stays empty.
            var isDesign = DesignerProperties.GetIsInDesignMode(this);
            if (!isDesign)
                Initialize();
        }

        #endregion

        #region Private Methods

        private void Initialize()
        {
            _featureActionList = new FeatureActionListViewModel();
            // The view model rebuilds its items on each load and reports every tick and move.
            _featureActionList.FeatureActionsUpdated += (s, e) => SetSelectedFeatureActions();

            Loaded += FeatureActionList_Loaded;
        }

        private void FeatureActionList_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree, and detaching here
            // keeps a second view from being added.
            Loaded -= FeatureActionList_Loaded;
            
            var items = new FeatureActionListView { DataContext = _featureActionList };
            AddChild(items);

            // Values set before Initialize were dropped by the null checks, so both are replayed
            // here, actions before selection so the selection has items to match.
            ApplyFeatureActions();
            ApplySelectedFeatureActions();
        }

        private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SetSelectedFeatureActions();
        }

        private void InternalItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var item = sender as FeatureActionListItemViewModel;
            // Other item property changes do not touch the selection.
            if (e.PropertyNameIs(() => item.IsIncluded))
                SetSelectedFeatureActions();
        }

        /// <summary>
        /// Builds a new list from every item with IsIncluded set, mapping each Wrapper back through
        /// FacadeFactory. For example, items A (ticked), B (unticked) and C (ticked) give [A, C]. A
        /// null Items gives an empty list, not null.
        /// </summary>
        private void SetSelectedFeatureActions()
        {
            var msList = new List<IFeatureAction>();

            if (_featureActionList.Items != null)
            {
                foreach (var item in _featureActionList.Items.OfType<FeatureActionListItemViewModel>())
                {
                    if (item.IsIncluded)
                        msList.Add(FacadeFactory.Instance.FindFeatureAction(item.Wrapper));
                }
            }

            // Without the flag, this assignment would call SelectFeatureActions on the view model
            // with the list it just produced.
            _ignoreSelectedFeatureActionsPropertyChanged = true;
            SelectedFeatureActions = msList;
            _ignoreSelectedFeatureActionsPropertyChanged = false;
        }

        #endregion 

        #region SelectedFeatureActions [DependencyProperty]

        public IEnumerable<IFeatureAction> SelectedFeatureActions
        {
            get { return (IEnumerable<IFeatureAction>)GetValue(SelectedFeatureActionsProperty); }
            set { SetValue(SelectedFeatureActionsProperty, value); }
        }
        public static readonly DependencyProperty SelectedFeatureActionsProperty =
            DependencyProperty.Register("SelectedFeatureActions", typeof(IEnumerable<IFeatureAction>), typeof(FeatureActionList),
                new PropertyMetadata(null, (d, e) => ((FeatureActionList)d).SelectedFeatureActionsPropertyChanged(e)));
        protected virtual void SelectedFeatureActionsPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            ApplySelectedFeatureActions();
        }

        #endregion

        #region FeatureActions [DependencyProperty]

        public IEnumerable<IFeatureAction> FeatureActions
        {
            get { return (IEnumerable<IFeatureAction>)GetValue(FeatureActionsProperty); }
            set { SetValue(FeatureActionsProperty, value); }
        }
        public static readonly DependencyProperty FeatureActionsProperty =
            DependencyProperty.Register("FeatureActions", typeof(IEnumerable<IFeatureAction>), typeof(FeatureActionList),
                new PropertyMetadata(null, FeatureActionsPropertyChanged));
        /// <summary>
        /// Static callback required by PropertyMetadata; it forwards to the instance overload so
        /// subclasses can override it.
        /// </summary>
        public static void FeatureActionsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FeatureActionList)d).FeatureActionsPropertyChanged(e);
        }
        protected virtual void FeatureActionsPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            ApplyFeatureActions();
        }

        private void ApplyFeatureActions()
        {
            if (_featureActionList == null)
                return;

            // Runs before the new list is handed over, so no inclusion from the old list is
            // carried across.
            _featureActionList.ExcludeAll();

            var list = new List<Models.FeatureActions.FeatureAction>();

            if (FeatureActions != null)
            {
                foreach (var action in FeatureActions)
                {
                    // A dashboard FeatureAction is unwrapped to its model action, and any other
                    // IFeatureAction implementation is wrapped in a CustomAction. A null
                    // FeatureActions passes an empty list.
                    if (action is ESRI.ArcGIS.OperationsDashboard.FeatureAction)
                        list.Add(((ESRI.ArcGIS.OperationsDashboard.FeatureAction)action).InternalFeatureAction.Action);
                    else
                        list.Add(new Models.FeatureActions.CustomAction(action));
                }
            }

            _featureActionList.SetFeatureActions(list);
        }

        private void ApplySelectedFeatureActions()
        {
            // Skips pushing back a value that came from the view model itself.
            if (_ignoreSelectedFeatureActionsPropertyChanged || _featureActionList == null)
                return;

            var list = new List<Models.FeatureActions.FeatureAction>();

            if (SelectedFeatureActions != null)
            {
                foreach (var action in SelectedFeatureActions)
                {
                    // Uses the same mapping as ApplyFeatureActions, so selected entries are built
                    // the same way as the choices.
                    if (action is ESRI.ArcGIS.OperationsDashboard.FeatureAction)
                        list.Add(((ESRI.ArcGIS.OperationsDashboard.FeatureAction)action).InternalFeatureAction.Action);
                    else
                        list.Add(new Models.FeatureActions.CustomAction(action));
                }
            }

            _featureActionList.SelectFeatureActions(list);
        }

        #endregion
    }
}
