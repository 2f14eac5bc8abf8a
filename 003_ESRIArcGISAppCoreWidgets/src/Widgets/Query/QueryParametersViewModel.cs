/*
 * Backs the page that collects input values for a query's parameters before the query runs. The
 * constructor sets the caption and walks the parameters once. It hooks each predicate so that
 * edits refresh CanExecuteQuery, and it hides the upper half of a same-day date range.
 * ExecuteQuery later fills each hidden upper bound from the visible lower one and hands the query
 * to the widget view model. Parameters is the query's own InputParameterValues list, so these
 * changes act on the shared QueryViewModel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Dialogs;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Query
{
    internal class QueryParametersViewModel : ViewModel, IPage
    {
        private readonly QueryWidgetViewModel _widgetViewModel;
        private readonly QueryViewModel _query;
        private readonly FeatureLayer _featureLayer;

        public QueryParametersViewModel(QueryWidgetViewModel widgetViewModel, QueryViewModel query)
        {
            _widgetViewModel = widgetViewModel;
            _featureLayer = _widgetViewModel.InputDataSource.FeatureLayer;
            _query = query;
            Caption = String.Format(StringResources.QueryParametersCaptionFormat, query.Query.Name);
            UpdateParameters();
        }

        //If there is a DateRange input, it should use a Date input.  coming in we need to update the non-DateRange input
        //to have the same value - at least the date part - then when querying the proper "to" date can be set.
        private void UpdateParameters()
        {
            // Hiding happens only under these conditions. Parameter i is an absolute Date value
            // using >= at midnight. Parameter i + 1 exists and is an absolute Date using <= whose
            // date equals that value. Only then is i + 1 hidden, which leaves a single date input.
            for (int i = 0; i < Parameters.Count; i++)
            {
                QueryParameterViewModel param = Parameters[i];
                param.Predicate.PropertyChanged += Predicate_PropertyChanged;
                if (_query.InputParameterValues.Count > i + 1 &&
                    param.Predicate.Field.Type == Field.FieldType.Date &&
                    param.Parameter.DateValueType == DateValueType.Absolute)
                {
                    if (param.Predicate.FieldOperator == ExpressionOperator.GreaterThanOrEqual &&
                        param.Predicate.DateValue.Date.Subtract(param.Predicate.DateValue) == TimeSpan.Zero)
                    {
                        var nextParam = _query.InputParameterValues[i + 1];
                        if (nextParam.Predicate.Field.Type == Field.FieldType.Date &&
                            nextParam.Parameter.DateValueType == DateValueType.Absolute &&
                            nextParam.Predicate.FieldOperator == ExpressionOperator.LessThanOrEqual)
                        {
                            if (nextParam.Predicate.DateValue.Date.Subtract(param.Predicate.DateValue) == TimeSpan.Zero)
                            {
                                nextParam.IsHidden = true;
                            }
                        }
                    }
                }
                // Every parameter, hidden or not, receives the widget's data source type.
                param.DataSource = _widgetViewModel.DataSourceType;
            }
        }

        void Predicate_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to Value can alter CanExecuteQuery, so changes to other predicate
            // properties are ignored.
            if (e.PropertyNameIs(() => ((SimplePredicate)sender).Value))
            {
                NotifyPropertyChanged(() => CanExecuteQuery);
            }
        }

        public IList<QueryParameterViewModel> Parameters
        {
            get { return _query.InputParameterValues; }
        }

        private string _caption;
        public string Caption
        {
            get { return _caption; }
            private set { SetProperty(ref _caption, value, () => Caption); }
        }

        public void GoBack()
        {
            _widgetViewModel.ShowListPanel();
        }

        public bool CanExecuteQuery
        {
            get
            {
                // An empty parameter list yields true. Any parameter whose predicate value is
                // empty or has errors blocks execution, hidden parameters included.
                foreach (var param in Parameters)
                {
                    if (param.Predicate.ValueHasErrors)
                    {
                        return false;
                    }
                    if (String.IsNullOrEmpty(param.Predicate.Value))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public void ExecuteQuery()
        {
            for (int i = 0; i < Parameters.Count; i++)
            {
                QueryParameterViewModel param = Parameters[i];
                if (Parameters.Count > i + 1 &&
                    param.Predicate.Field.Type == Field.FieldType.Date &&
                    param.Parameter.DateValueType == DateValueType.Absolute)
                {
                    var nextParam = Parameters[i + 1];
                    if (nextParam.Predicate.Field.Type == Field.FieldType.Date &&
                        nextParam.Parameter.DateValueType == DateValueType.Absolute &&
                        nextParam.IsHidden)
                    {
                        // If the lower bound is at midnight, the hidden upper bound is set to one
                        // millisecond before the next midnight, which covers the whole day: a
                        // value at midnight gives 23:59:59.999 of the same day. If the lower bound
                        // carries a time, both bounds are set to the same instant.
                        if (param.DateValue.Date.Subtract(param.DateValue) == TimeSpan.Zero)
                        {
                            nextParam.DateValue = param.DateValue.Date.AddDays(1).AddMilliseconds(-1);
                        }
                        else nextParam.DateValue = param.DateValue;
                    }
                }
            }
            // The rewritten hidden values must be in place before the query is handed to the
            // widget view model.
            _widgetViewModel.ExecuteQuery(_query, false);
        }

        #region IPage Members

        /// <summary>
        /// This page always reports itself as page 1.
        /// </summary>
        public int PageNumber
        {
            get { return 1; }
        }

        #endregion
    }
}
