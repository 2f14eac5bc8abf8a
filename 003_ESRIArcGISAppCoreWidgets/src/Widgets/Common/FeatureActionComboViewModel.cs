/*
 * Holds the entries a combo box offers for choosing a feature action, always led by a None entry,
 * and the chosen entry. The constructor fills the list from the available actions and selects the
 * given one. SetFeatureActions replaces the list and resets the choice. Each selection goes
 * through SelectFeatureAction, which falls back to None when nothing matches.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Common
{
    /// <summary>
    /// Picks one feature action, or none, from the available ones.
    /// </summary>
    internal class FeatureActionComboViewModel : ViewModel
    {
        private FeatureActionListItemViewModel _selectedFeatureAction;
        private IList<FeatureActionListItemViewModel> _featureActions;

        // The available actions are the composed and add-in ones; a given action takes the place
        // of the one of its type.
        public FeatureActionComboViewModel(FeatureAction selectedFeatureAction)
        {
            // Must exist before SetItems, which puts this same instance first in the list;
            // SelectFeatureAction compares entries to it by reference.
            NoneAction = new FeatureActionListItemViewModel();
            var available = new FeatureActionListViewModel(selectedFeatureAction != null ? new[] { selectedFeatureAction } : null);
            SetItems(((IEnumerable)available.Items.SourceCollection).Cast<FeatureActionListItemViewModel>());
            SelectFeatureAction(selectedFeatureAction);
        }

        public FeatureActionListItemViewModel NoneAction { get; private set; }

        public IList<FeatureActionListItemViewModel> FeatureActions
        {
            get { return _featureActions; }
            private set { SetProperty(ref _featureActions, value, "FeatureActions"); }
        }

        public FeatureActionListItemViewModel SelectedFeatureAction
        {
            get { return _selectedFeatureAction; }
            set { SetProperty(ref _selectedFeatureAction, value, "SelectedFeatureAction"); }
        }

        public void SetFeatureActions(IEnumerable<FeatureAction> featureActions)
        {
            SetItems(featureActions.Select(action => new FeatureActionListItemViewModel(null, action, null)));
            // Passing null selects None unless an entry holds a null action.
            SelectFeatureAction(null);
        }

        // An action not in the list selects None. Custom actions match by the object they wrap.
        public void SelectFeatureAction(FeatureAction featureAction)
        {
            // None is skipped in the search so it serves only as the fallback: with entries None,
            // A and B, passing B selects B, and an unlisted action selects None.
            SelectedFeatureAction = FeatureActions.FirstOrDefault(item => item != NoneAction && IsSame(item.FeatureAction, featureAction)) ?? NoneAction;
        }

        private static bool IsSame(FeatureAction a, FeatureAction b)
        {
            var customA = a as CustomAction;
            var customB = b as CustomAction;
            // Distinct CustomAction instances count as the same when their adapters wrap the same
            // action object; if either adapter is null, instance identity decides.
            if (customA != null && customB != null && customA.Adapter != null && customB.Adapter != null)
                return customA.Adapter.Action == customB.Adapter.Action;
            return a == b;
        }

        private void SetItems(IEnumerable<FeatureActionListItemViewModel> items)
        {
            FeatureActions = new[] { NoneAction }.Concat(items).ToList();
        }
    }
}
