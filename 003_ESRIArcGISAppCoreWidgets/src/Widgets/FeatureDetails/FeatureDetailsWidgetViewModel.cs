/*
 * Shows the features returned by a data source query one at a time, with previous and next paging,
 * optional coordinates for point features, and feature actions. Data arrives through
 * DataSourceUpdated or a change of the widget's DataSourceId; both run UpdateWidget, which cancels
 * the pending query, awaits a new one and assigns Features. Assigning Features rebuilds the panel
 * list in InitializeFeatures, which reuses panels by object id so the selected feature survives a
 * refresh while it is still present. Widget property changes drive these rebuilds and action
 * lookups. Only the query held in _query is tracked, and it is cancelled whenever a new one starts
 * or the widget stops using the data source.
 */
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common.FeaturePanels;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.FeatureDetails.Config;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.WebMap;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Query = ESRI.ArcGIS.AppCore.Widgets.Query;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.FeatureDetails
{
    using Query = ESRI.ArcGIS.AppCore.Widgets.Query;
    internal class FeatureDetailsWidgetViewModel : WidgetViewModel
    {
        /// <summary>
        /// Panels in the same order as Features; Current is either one of them or null.
        /// </summary>
        private readonly List<FeatureViewModel> _featurePanels = new List<FeatureViewModel>();
        private FeatureViewModel _current;
        private Graphic[] _features;
        /// <summary>
        /// The only outstanding query; it is cancelled before being replaced, on Deactivate and
        /// when the data source is removed.
        /// </summary>
        private Query _query;

        public FeatureDetailsWidgetViewModel(Models.FeatureDetailsWidget widget)
        {
            Widget = widget;
            Widget.PropertyChanged += Widget_PropertyChanged;
            // Features is still null here, so this only clears Current; FindFeatureActions must
            // run before ShowFeatureActionBar is read.
            InitializeFeatures();
            FindFeatureActions();
        }

        public Models.FeatureDetailsWidget FeatureDetailsWidget
        {
            get { return Widget as Models.FeatureDetailsWidget; }
        }

        public Graphic[] Features
        {
            get
            {
                return _features;
            }
            internal set
            {
                SetProperty(ref _features, value, "Features");

                // Runs on every assignment, including null, so Current and the panel list always
                // follow the latest result.
                InitializeFeatures();
            }
        }

        public FeatureViewModel Current
        {
            get
            {
                return _current;
            }
            set
            {
                SetProperty(ref _current, value, "Current");

                // These values derive from Current, so they are re-raised whenever it changes.
                NotifyPropertyChanged(() => CurrentIndexDescription);
                NotifyPropertyChanged(() => CurrentCoordinates);
                NotifyPropertyChanged(() => ShowCoordinates);
            }
        }

        public string CurrentIndexDescription
        {
            get
            {
                // With three panels and the current one at index 1 this yields the "2 of 3" style
                // text; with one panel or none it returns null.
                if (_featurePanels.Count > 1)
                {
                    return string.Format(StringResources.XofYFormat, _featurePanels.IndexOf(_current) + 1, _featurePanels.Count);
                }

                return null;
            }
        }

        public bool ShowCoordinates
        {
            get
            {
                // Coordinates appear only for point geometries and only when the widget enables
                // them.
                return Current != null &&
                       Current.Feature.Geometry is MapPoint &&
                       FeatureDetailsWidget.ShowCoordinates;
            }
        }

        public string CurrentCoordinates
        {
            get
            {
                return ShowCoordinates
                           ? CoordinateConversions.GetCoordinates(
                               FeatureDetailsWidget.CoordinateNotation, Current.Feature.Geometry as MapPoint)
                           : null;
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();

            CancelAndClearQuery();
        }

        public override bool CanConfigure
        {
            get { return true; }
        }

        public override bool Configure(ViewModel owner, IList<DataSource> dataSources)
        {
            var dialog = new FeatureDetailsDialogViewModel(dataSources, FeatureDetailsWidget);
            // ShowDialog returns a nullable result; only an explicit true counts as accepted,
            // after which the action bar visibility may have changed.
            bool returnValue = DialogManager.ShowDialog(dialog, owner) == true;
            if (returnValue)
            {
                NotifyPropertyChanged(() => ShowFeatureActionBar);
            }

            return returnValue;
        }

        public override bool IsDataSourceConsumer
        {
            get
            {
                return true;
            }
        }

        public override string[] DataSourceIds
        {
            get
            {
                // A null or empty id falls back to the base list.
                string id = FeatureDetailsWidget.DataSourceId;
                if (!string.IsNullOrEmpty(id))
                {
                    return new[] { id };
                }
                else
                {
                    return base.DataSourceIds;
                }
            }
        }

        public override void DataSourceUpdated(DataSource dataSource)
        {
            // UpdateWidget is async and not awaited, so IsInitialized is set before the query
            // results arrive.
            UpdateWidget(dataSource);
            if (!IsInitialized)
            {
                IsInitialized = true;
            }
            base.DataSourceUpdated(dataSource);
        }

        public override void DataSourceRemoved(DataSource dataSource)
        {
            CancelAndClearQuery();
            FeatureDetailsWidget.DataSourceId = null;
            FeatureDetailsWidget.PopupInfo = null;

            base.DataSourceRemoved(dataSource);
        }

        private void CancelAndClearQuery()
        {
            if (_query != null)
            {
                // A cancelled query returns with Canceled set, so the pending UpdateWidget will
                // not overwrite Features with stale data.
                _query.Cancel();
            }
            _query = null;
        }

        private async void UpdateWidget(DataSource dataSource)
        {
            CancelAndClearQuery();

            _query = new Query();

            QueryResult queryResult = await dataSource.ExecuteQuery(_query);

            // Results from a replaced or cancelled query are discarded.
            if (!queryResult.Canceled)
            {
                // A null feature set clears the panels and Current through the Features setter.
                Features = queryResult.Features != null
                    ? queryResult.Features.ToArray()
                    : null; // clear the feature set
            }
        }

        public void ShowNext()
        {
            // If Current is not in the list, IndexOf gives -1 and this starts at the first panel;
            // with three panels, index 2 wraps to 0.
            int index = _featurePanels.IndexOf(_current) + 1;

            // wrap around to the first item
            if (index == _featurePanels.Count) index = 0;

            // get the current media element to preserve it in the next item
            int mediaElementIndex = 0;

            if (Current != null)
            {
                // The media slide position carries over to the next feature.
                mediaElementIndex = Current.Media.CurrentIndex;
            }

            // Needs at least one panel; with none, the indexer throws.
            Current = _featurePanels[index];

            Current.Media.ShowElement(mediaElementIndex);
        }

        public void ShowPrevious()
        {
            // From index 0 this wraps to the last panel; when Current is not in the list, -2 also
            // falls to the last panel.
            int index = _featurePanels.IndexOf(_current) - 1;

            // wrap around to the last item
            if (index < 0) index = _featurePanels.Count - 1;

            // get the current media element to preserve it in the next item
            int mediaElementIndex = 0;

            if (Current != null)
            {
                mediaElementIndex = Current.Media.CurrentIndex;
            }

            // Needs at least one panel; with none, the indexer throws.
            Current = _featurePanels[index];

            Current.Media.ShowElement(mediaElementIndex);
        }

        private void Widget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each widget property maps to a different refresh: panels, actions, coordinate text
            // or a full reload.
            if (e.PropertyNameIs(() => FeatureDetailsWidget.PopupInfo))
            {
                InitializeFeatures();
            }
            else if (e.PropertyNameIs(() => FeatureDetailsWidget.FeatureActions))
            {
                FindFeatureActions();
            }
            else if (e.PropertyNameIs(() => FeatureDetailsWidget.CoordinateNotation) || e.PropertyNameIs(() => FeatureDetailsWidget.ShowCoordinates))
            {
                NotifyPropertyChanged(() => CurrentCoordinates);
                NotifyPropertyChanged(() => ShowCoordinates);
            }
            else if (e.PropertyNameIs(() => FeatureDetailsWidget.DataSourceId))
            {
                // Clears the old results first, so nothing from the previous data source remains
                // while the new query runs or if none is found.
                Current = null;
                Features = null;

                if (!string.IsNullOrEmpty(FeatureDetailsWidget.DataSourceId))
                {
                    // If no data source with this id is found, no query is run.
                    DataSource dataSource = OperationViewModel.Instance.FindDataSource(FeatureDetailsWidget.DataSourceId);
                    if (dataSource != null)
                    {
                        UpdateWidget(dataSource);
                    }
                }

                NotifyPropertyChanged(() => AreDataSourcesDefined);
            }
        }

        private void InitializeFeatures()
        {
            // Snapshot of the old panels, so they can be reused by feature id after the list is
            // cleared.
            var currentFeatures = new List<FeatureViewModel>(this._featurePanels);
            _featurePanels.Clear();
            // With no features the list stays empty and Current is cleared.
            if (Features == null)
            {
                Current = null;
                return;
            }

            // Without a matching data source no panels are built, and Current ends as null below.
            DataSource dataSource = OperationViewModel.Instance.FindDataSource(FeatureDetailsWidget.DataSourceId);
            if (dataSource != null)
            {
                // The widget's configured popup wins; otherwise the data source supplies or builds
                // one.
                PopupInfo popupInfo = FeatureDetailsWidget.PopupInfo ?? dataSource.GetOrMakePopupInfo();
                if (popupInfo != null)
                {
                    foreach (Graphic feature in Features)
                    {
                        // Matches on the object id attribute as text, ignoring case.
                        FeatureViewModel panel = currentFeatures.Where(featurePanel => string.Compare(featurePanel.FeatureId, feature.Attributes[dataSource.ObjectIdField].ToString(), true) == 0).FirstOrDefault();
                        if (panel == null)
                        {
                            _featurePanels.Add(new FeatureViewModel(feature, dataSource, popupInfo));
                        }
                        else
                        {
                            // A reused panel is updated in place, so its state, such as the media
                            // position, is kept.
                            panel.UpdatePanels(feature, dataSource, popupInfo);
                            _featurePanels.Add(panel);
                        }
                    }
                }
            }

            if (_featurePanels.Count > 0)
            {
                if (Current != null)
                {
                    // Keeps the same feature selected when its id is still present; for example,
                    // if it was dropped, this gives null and the first panel is chosen.
                    Current = _featurePanels.Where(featurePanel => string.Compare(featurePanel.FeatureId, Current.FeatureId, true) == 0).FirstOrDefault();
                }

                if (Current == null)
                {
                    Current = _featurePanels[0];
                }
            }
            else
            {
                Current = null;
            }
        }

        public List<FeatureActionViewModel> FeatureActions { get; private set; }

        private void FindFeatureActions()
        {
            // Resolves the widget's configured actions into view models and announces the new
            // list.
            FeatureActions = Util.FindFeatureActions(FeatureDetailsWidget.FeatureActions);
            NotifyPropertyChanged(() => FeatureActions);
        }

        public bool ShowFeatureActionBar
        {
            get
            {
                // FeatureActions is filled in the constructor, so the count is available here.
                return (FeatureDetailsWidget != null && FeatureDetailsWidget.ShowCoordinates) ||
                       FeatureActions.Count > 0;
            }
        }

        public bool PreviewMode { get; set; }

        public void ExecuteAction(FeatureActionViewModel featureAction)
        {
            // Preview mode and an empty selection both make this a no-op.
            if (PreviewMode || _current == null) return;

            var dataSource = OperationViewModel.Instance.FindDataSource(FeatureDetailsWidget.DataSourceId);

            // The action receives a one-item array holding the current feature; the data source is
            // whatever the id resolves to.
            if (featureAction != null) featureAction.Execute(dataSource, new[] { _current.Feature });
        }

        public bool CanExecuteAction(FeatureActionViewModel featureAction)
        {
            if (PreviewMode) return false;

            // Mirrors the ExecuteAction guards and also rejects a panel with no feature.
            if (_current == null || _current.Feature == null) return false;

            var dataSource = OperationViewModel.Instance.FindDataSource(FeatureDetailsWidget.DataSourceId);

            return featureAction != null && featureAction.CanExecute(dataSource, new[] { _current.Feature });
        }

        public override object[] Extensions
        {
            get
            {
                // Collects one entry for each configured action: the adapter's action for custom
                // actions, the add-in id for add-in actions, and otherwise the action itself.
                var extensions = new List<object>();
                if (this.FeatureDetailsWidget.FeatureActions != null)
                {
                    foreach (FeatureAction featureAction in FeatureDetailsWidget.FeatureActions)
                    {
                        if (featureAction is CustomAction)
                        {
                            extensions.Add(((CustomAction)featureAction).Adapter.Action);
                        }
                        else if (featureAction is AddinAction)
                        {
                            extensions.Add(((AddinAction)featureAction).AddinId);
                        }
                        else
                        {
                            extensions.Add(featureAction);
                        }
                    }
                }

                // With no actions this returns an empty array rather than null.
                return (extensions.Count == 0) ? new object[] { } : extensions.ToArray();
            }
        }
    }
}
