/*
 * Drives a dialog for creating or editing a query by wrapping a QueryDefinitionViewModel. The
 * dialog forwards its options to the inner model, ties OK to the model's IsValid and checks the
 * query name before closing. The first constructor starts a new query with a generated unique name
 * and regenerates it when the feature layer changes. The second constructor loads an existing
 * query. UpdateQuery and CreateQuery copy the finished definition out through the inner model.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    using Query = ESRI.ArcGIS.AppCore.Widgets.Models.Query;
    internal class QueryDefinitionDialogViewModel : DialogViewModel
    {
        private bool _isBusy;
        private Query _initialQuery;
        private QueryDefinitionViewModel _queryDefinitionViewModel;
        
        /// <summary>
        /// Chains with a null query, so the inner model starts empty. The generator is stored after
        /// the chain, and the first name is derived from the data source's layer with the NewQuery
        /// text as its base.
        /// </summary>
        public QueryDefinitionDialogViewModel(DataSource dataSource, Func < FeatureLayer, string, bool > validateNameFunc,
            Func<FeatureLayer, string, string> generateUniqueNameFunc)
            : this(dataSource,null,validateNameFunc)
        {
            GenerateUniqueNameFunc = generateUniqueNameFunc;
            QueryDefinitionViewModel.Name = generateUniqueNameFunc(dataSource.FeatureLayer, StringResources.NewQuery);
        }

        /// <summary>
        /// Without a validator, every name is accepted. The handler is attached after
        /// InitializeUsingExistingQuery, so loading the query does not trigger it, and
        /// _initialQuery is kept for the name check in Ok.
        /// </summary>
        public QueryDefinitionDialogViewModel(DataSource dataSource, Query query = null, Func < FeatureLayer, string, bool > validateNameFunc = null)
        {
            ValidateNameFunc = validateNameFunc ?? ((layer, s) => true);
           
            QueryDefinitionViewModel = new QueryDefinitionViewModel(dataSource);
            QueryDefinitionViewModel.InitializeUsingExistingQuery(query);
            
            QueryDefinitionViewModel.PropertyChanged += QueryDefinitionViewModel_PropertyChanged;
            _initialQuery = query;
        }

        /// <summary>
        /// A change to IsValid is re-raised as CanOk. A change of layer renames the query only when
        /// a generator was supplied, which overwrites any name the user typed.
        /// </summary>
        private void QueryDefinitionViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyNameIs(() => QueryDefinitionViewModel.IsValid))
            {
                NotifyPropertyChanged(() => CanOk);
                return;
            }

            if (e.PropertyNameIs(() => QueryDefinitionViewModel.FeatureLayer))
            {
                if (GenerateUniqueNameFunc != null)
                    QueryDefinitionViewModel.Name = GenerateUniqueNameFunc(QueryDefinitionViewModel.FeatureLayer,
                        StringResources.NewQuery);
            }
        }

        public QueryDefinitionViewModel QueryDefinitionViewModel
        {
            get { return _queryDefinitionViewModel; }
            private set
            {
                SetProperty(ref _queryDefinitionViewModel ,value , "QueryDefinitionViewModel");
            }
        }
        public bool ShowName
        {
            get { return QueryDefinitionViewModel.ShowName; }
            set { QueryDefinitionViewModel.ShowName = value; }
        }
        public bool AllowParameters
        {
            get { return QueryDefinitionViewModel.AllowParameters; }
            set { QueryDefinitionViewModel.AllowParameters = value; }
        }
        
        public bool AllowSpatialFilter
        {
            get { return _queryDefinitionViewModel.AllowSpatialFilter; }
            set { _queryDefinitionViewModel.AllowSpatialFilter = value; }
        }

        /// <summary>
        /// The initializer reads AllowParameters from the old inner model before the property is
        /// replaced, so that setting carries over. ShowName and AllowSpatialFilter fall back to the
        /// new model's defaults, the data source becomes null and _initialQuery is kept.
        /// </summary>
        public void ResetQuery()
        {
            if (QueryDefinitionViewModel != null)
            {
                QueryDefinitionViewModel.PropertyChanged -= QueryDefinitionViewModel_PropertyChanged;
            }

            QueryDefinitionViewModel = new QueryDefinitionViewModel(null)
            {
                AllowParameters = QueryDefinitionViewModel.AllowParameters
            };
            QueryDefinitionViewModel.PropertyChanged += QueryDefinitionViewModel_PropertyChanged;
        }

        public void UpdateQuery(Query query)
        {
            QueryDefinitionViewModel.UpdateQuery(query);
        }
        /// <summary>
        /// Returns a new Query filled in by the inner model.
        /// </summary>
        public Query CreateQuery()
        {
            var query = new Query();
            UpdateQuery(query);
            return query;
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            private set
            {
                SetProperty(ref _isBusy, value, "IsBusy");
            }
        }

        public override bool CanOk
        {
            get
            {
                return QueryDefinitionViewModel.IsValid;
            }
        }

        private Func<FeatureLayer,string,bool> ValidateNameFunc { get; set; }
        protected Func<FeatureLayer, string, string> GenerateUniqueNameFunc { get; set; }

        /// <summary>
        /// The name is validated only for a new query or a renamed one, so an edited query that
        /// keeps its name is not rejected as its own duplicate. On failure, a message is shown and
        /// the method returns before base.Ok, so the dialog stays open.
        /// </summary>
        public override void Ok()
        {
            if(_initialQuery == null || QueryDefinitionViewModel.Name != _initialQuery.Name)
            {
                var nameIsValid = ValidateNameFunc(QueryDefinitionViewModel.FeatureLayer, QueryDefinitionViewModel.Name);
                if (!nameIsValid)
                {
                    DialogManager.ShowMessageBox(
                        StringResources.DuplicateQueryName,
                        StringResources.NewQuery,
                        MessageBoxButton.OK,
                        MessageBoxImage.None);
                    return;
                }
            }
            
            base.Ok();
        }
    }
}
