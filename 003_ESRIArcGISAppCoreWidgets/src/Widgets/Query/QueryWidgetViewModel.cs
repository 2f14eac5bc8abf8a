/*
 * Drives a query widget. It reads from an input data source and publishes a results data source,
 * whose where clause and spatial filter are set to run a query. Configure shows the setup dialog
 * and may switch the input source. DataSourceUpdated binds the first source that arrives. Setting
 * InputDataSource rebuilds the query list and detects the date format. ExecuteQuery builds the
 * where clause, pushes it into the results source, counts the matches and then moves from the
 * execution panel to the results panel. One cancellation object, _query, is shared by every count
 * and is cancelled by Configure, Deactivate and CancelQuery.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Query.Config;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Map;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Tasks;
using ESRI.ArcGIS.AppCore.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure.Helpers;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Query
{
	internal class QueryWidgetViewModel : WidgetViewModel
	{
		private DataSource _inputDataSource;
		private QueryViewModel _currentQuery;
		private bool _isExecuting;
		private ViewModel _activePanel;
		private TransitionType _activePanelTransition;
		private readonly QueryListViewModel _listPanel;
		private readonly QueryExecutionViewModel _executionPanel;
		private readonly QueryResultsViewModel _resultsPanel;
		/// <summary>
		/// Created the first time QueryCount runs and reused after that, and Configure sets it back
		/// to null.
		/// </summary>
		private ESRI.ArcGIS.AppCore.Widgets.Query _query;

		public QueryWidgetViewModel(QueryWidget widget)
		{
			Widget = widget;
			Queries = new ObservableCollection<QueryViewModel>();
			DataSources = new ObservableCollection<DataSource>();
			_listPanel = new QueryListViewModel(this);
			_executionPanel = new QueryExecutionViewModel(this);
			_resultsPanel = new QueryResultsViewModel(this);

			Widget.PropertyChanged += Widget_PropertyChanged;
			ActivePanel = _listPanel;
		}

		internal QueryWidget QueryWidget
		{
			get { return Widget as QueryWidget; }
		}
		
		public ObservableCollection<QueryViewModel> Queries { get; private set; }

		public ViewModel ActivePanel
		{
			get { return _activePanel; }
			private set
			{
				// A panel that is not an IPage counts as page -1. Moving to a higher page slides
				// left and anything else slides right. So page 1 to page 2 slides left, and moving
				// to null, as in Deactivate, slides right.
				var oldPageNumber = _activePanel is IPage ? ((IPage)_activePanel).PageNumber : -1;
				var newPageNumber = value is IPage ? ((IPage)value).PageNumber : -1;
				ActivePanelTransition = oldPageNumber < newPageNumber ?
					TransitionType.SlideLeft :
					TransitionType.SlideRight;

				// The old panel is deactivated before the field changes and the new one activated
				// after it, so assigning the same panel deactivates and then reactivates it.
				if (_activePanel is IScreen)
					(_activePanel as IScreen).Deactivate();

				SetProperty(ref _activePanel, value, "ActivePanel");

				if (_activePanel is IScreen)
					(_activePanel as IScreen).Activate();
			}
		}

		public TransitionType ActivePanelTransition
		{
			get { return _activePanelTransition; }
			set { SetProperty(ref _activePanelTransition, value, "ActivePanelTransition"); }
		}
		
		public QueryViewModel CurrentQuery
		{
			get { return _currentQuery; }
			private set { SetProperty(ref _currentQuery, value, "CurrentQuery"); }
		}

		public bool IsExecuting
		{
			get { return _isExecuting; }
			private set { SetProperty(ref _isExecuting, value, "IsExecuting"); }
		}

		internal string DataSourceType { get; set; }

		public DataSource InputDataSource
		{
			get { return _inputDataSource; }
			set
			{
				// Only a reported change rebuilds the queries for the new layer and detects the
				// date format again.
				if (SetProperty(ref _inputDataSource, value, "InputDataSource"))
				{
					InitQueries();
					SetupDateFormat();
				}
			}
		}

		public override bool CanConfigure
		{
			get { return true; }
		}

		public override bool Configure(ViewModel ownerVM, IList<DataSource> dataSources)
		{
			// Any running query is cancelled and the list panel shown before the dialog opens. The
			// dialog is offered only the filtered sources, and cancelling it leaves the settings
			// unchanged.
			CancelQuery();

			var widgetVm = new QueryWidgetDialogViewModel(FilterDataSources(dataSources), QueryWidget);
			var result = DialogManager.ShowDialog(widgetVm, ownerVM);
			if (!result.GetValueOrDefault())
				return false;

			if (_query != null)
				_query.Cancel();

			_query = null;
			
			Caption = widgetVm.Title;

			QueryWidget.Description = widgetVm.Description;

			//Check whether we have a new data source or not and update things accordingly.
			if (widgetVm.DataSourceSelector.DataSource.Id != QueryWidget.DataSourceId)
			{
				QueryWidget.Queries = null;
				QueryWidget.DataSourceId = widgetVm.DataSourceSelector.DataSource.Id;
				RemoveDataSource();

				var dataSource = OperationViewModel.Instance.FindDataSource(QueryWidget.DataSourceId);
				InitializeDataSource(dataSource);

			}
			else if (string.Compare(QueryWidget.ResultsDataSource.Name, Caption) != 0)
			{
				QueryWidget.ResultsDataSource.Name = string.Format(
					StringResources.QueryResultsDataSourceFormat,
					Caption);
			}

			// Widget_PropertyChanged rebuilds Queries when the widget reports this property
			// changing.
			QueryWidget.Queries = widgetVm.Queries.ToArray();

			return true;
		}

		public override void Deactivate()
		{
			if (_query != null)
				_query.Cancel();

			ActivePanel = null;
			RemoveDataSource();
		}

		public override bool IsDataSourceConsumer
		{
			get { return true; }
		}

		public override string[] DataSourceIds
		{
			get
			{
				if (!string.IsNullOrEmpty(QueryWidget.DataSourceId))
					return new string[] { QueryWidget.DataSourceId };

				return base.DataSourceIds;
			}
		}

		public override void DataSourceUpdated(DataSource dataSource)
		{
			// Only the first update binds the source. IsInitialized then stays true until
			// something else resets it.
			if (IsInitialized == false)
				InitializeDataSource(dataSource);

			base.DataSourceUpdated(dataSource);
		}

		public override void DataSourceRemoved(DataSource dataSource)
		{
			QueryWidget.DataSourceId = null;
			RemoveDataSource();

			base.DataSourceRemoved(dataSource);
		}
		
		public override bool IsDataSourceProvider
		{
			get { return true; }
		}

		/// <summary>
		/// Returns at once while another run is active. With no input source it goes back to the
		/// list. Queries with input parameters first open a parameters panel unless
		/// promptForParameters is false.
		/// </summary>
		public async void ExecuteQuery(QueryViewModel query, bool promptForParameters = true)
		{
			if (IsExecuting)
				return;

			if (InputDataSource == null)
			{
				ActivePanel = _listPanel;
				return;
			}

			if (query.HasInputParameters && promptForParameters)
			{
				ActivePanel = new QueryParametersViewModel(this, query);
				return;
			}

			IsExecuting = true;
			CurrentQuery = query;
			ActivePanel = _executionPanel;
			Geometry limitBox = null;
			// The extent comes from the map that shows the results source, and with no such map no
			// spatial filter is applied.
			if (query.LimitToCurrentExtent)
			{
				var mapVM = MapWidgetViewModel.Find(QueryWidget.ResultsDataSource);
				if (mapVM != null)
					limitBox = mapVM.Map.Extent;
			}

			UpdateResultsDataSource(query.GetWhereClause(), limitBox);
			var resultCount = await QueryCount(QueryWidget.ResultsDataSource);

			// A cancelled count returns null and changes nothing here, because CancelQuery has
			// already reset IsExecuting and the panel. A count of -1 still opens the results
			// panel.
			if (resultCount.HasValue)
			{
				CurrentQuery.ResultCount = resultCount.Value;
				ActivePanel = _resultsPanel;
				IsExecuting = false;
			}
		}

		public void CancelQuery()
		{
			if (_query != null)
				_query.Cancel();

			IsExecuting = false;
			ShowListPanel();
		}

		public void ShowListPanel()
		{
			ClearResults();
			ActivePanel = _listPanel;
			CurrentQuery = null;
		}

		private void Widget_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyNameIs(() => QueryWidget.Queries))
			{
				InitQueries();
				return;
			}

			if (e.PropertyNameIs(() => QueryWidget.DataSourceId))
				NotifyPropertyChanged(() => AreDataSourcesDefined);
		}

		private void InitQueries()
		{
			// Without a usable input source the current list is kept as it is.
			if (InputDataSource == null || InputDataSource.IsBroken)
				return;

			Queries.Clear();
			if (QueryWidget.Queries != null)
			{
				foreach (var q in QueryWidget.Queries)
				{
					Queries.Add(new QueryViewModel(this, q, InputDataSource.FeatureLayer));
				}
			}
		}

		private void InitializeDataSource(DataSource parentDataSource)
		{
			//If there is no parent data source, bail out.
			if (parentDataSource == null)
				return;

			// The results source is created once, named from the caption, and kept across rebinds.
			if (QueryWidget.ResultsDataSource == null)
			{
				QueryWidget.ResultsDataSource = new QueryWidgetDataSource
				{
					Name = string.Format(
						StringResources.QueryResultsDataSourceFormat,
						Caption)
				};
			}

			QueryWidget.ResultsDataSource.ParentDataSource = parentDataSource;
			// Setting this fires the setter, which rebuilds the queries and detects the date
			// format.
			InputDataSource = parentDataSource;
			DataSources.Add(QueryWidget.ResultsDataSource);
			IsInitialized = true;
		}

		/// <summary>
		/// InputDataSource is cleared last, and its setter then returns early from InitQueries
		/// because the source is null.
		/// </summary>
		private void RemoveDataSource()
		{
			if (QueryWidget.ResultsDataSource == null)
				return;

			DataSources.Remove(QueryWidget.ResultsDataSource);
			QueryWidget.Queries = null;
			QueryWidget.ResultsDataSource = null;
			InputDataSource = null;
		}

		internal void UpdateResultsDataSource(string whereClause, Geometry spatialFilter)
		{
			if (QueryWidget.ResultsDataSource == null)
				return;

			QueryWidget.ResultsDataSource.WhereClause = whereClause;
			QueryWidget.ResultsDataSource.SpatialFilter = spatialFilter;
			OperationViewModel.Instance.UpdateDataSource(QueryWidget.ResultsDataSource);
		}

		internal void ClearResults()
		{
			if (QueryWidget.ResultsDataSource == null)
				return;

			QueryWidget.ResultsDataSource.WhereClause = null;
			QueryWidget.ResultsDataSource.SpatialFilter = null;

			OperationViewModel.Instance.UpdateDataSource(QueryWidget.ResultsDataSource);
		}

		/// <summary>
		/// Returns null when cancelled and -1 unless exactly one statistics feature comes back.
		/// Otherwise it returns the feature's "Count" attribute.
		/// </summary>
		private async Task<int?> QueryCount(DataSource dataSource)
		{
			if (_query == null)
				_query = new ESRI.ArcGIS.AppCore.Widgets.Query();

			var results = await QueryWidget.ResultsDataSource.ExecuteQueryStatistic(Statistic.Count, _query);

			if (results.Canceled)
				return null;

			if (results.Features == null || results.Features.Count != 1)
				return -1;

			return Convert.ToInt32(results.Features[0].Attributes["Count"]);
		}

		private async void SetupDateFormat()
		{
			// Reset first, so a layer without date fields leaves it null. The first date field
			// found decides the format that DateQueryParameter clauses use.
			DataSourceType = null;
			if (InputDataSource == null || InputDataSource.FeatureLayer == null ||
				InputDataSource.FeatureLayer.LayerInfo == null ||
				InputDataSource.FeatureLayer.LayerInfo.Fields == null)
			{
				return;
			}

			var inputFeatureLayer = InputDataSource.FeatureLayer;
			var dateField = inputFeatureLayer.LayerInfo.Fields.FirstOrDefault(field => field.Type == Field.FieldType.Date);
			if (dateField != null)
				DataSourceType = await QueryDateHelper.GetDataSource(inputFeatureLayer.Url, dateField);
		}

		/// <summary>
		/// Returns null for null input. Otherwise it returns a copy without the widget's own
		/// results source, feature selection sources and widget sources, so the query cannot target
		/// itself or another widget's output.
		/// </summary>
		private IList<DataSource> FilterDataSources(IList<DataSource> inputDataSources)
		{
			if (inputDataSources == null) return null;
			var result = new List<DataSource>(inputDataSources);

			if (QueryWidget.ResultsDataSource != null && result.Contains(QueryWidget.ResultsDataSource))
				result.Remove(QueryWidget.ResultsDataSource);

			// Remove all selection, and widget sources.
			foreach (DataSource source in inputDataSources)
			{
				if ((source is FeatureSelectionDataSource) || (source is WidgetDataSource))
					result.Remove(source);
			}

			return result;
		}
	}
}
