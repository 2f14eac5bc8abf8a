using System.Collections.Generic;
using System.Collections.Specialized;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    using Query = ESRI.ArcGIS.AppCore.Widgets.Models.Query;

    /// <summary>
    /// Edits a saved query: its name and the predicates of its where clause, read from and written
    /// back to a query definition.
    /// </summary>
    internal class QueryDefinitionViewModel : ViewModel
    {
        private string _name;
        private FeatureLayer _featureLayer;
        private CompoundPredicate _predicate;
        private string _parseError;
        private bool _showName = true;

        public QueryDefinitionViewModel(DataSource dataSource)
        {
            AllowParameters = true;
            DataSource = dataSource;
            _featureLayer = dataSource != null ? dataSource.FeatureLayer : null;
            RootPredicate = new CompoundPredicate();
        }

        public DataSource DataSource { get; private set; }

        public bool AllowParameters { get; set; }

        public bool AllowSpatialFilter { get; set; }

        /// <summary>
        /// Whether the query keeps to the map's current extent; written only where the spatial
        /// filter is allowed.
        /// </summary>
        public bool UseCurrentExtent { get; set; }

        public bool ShowName
        {
            get { return _showName; }
            set
            {
                SetProperty(ref _showName, value, "ShowName");
                OnPropertyChanged("IsValid");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                SetProperty(ref _name, value, "Name");
                OnPropertyChanged("IsValid");
            }
        }

        /// <summary>
        /// Changing the layer drops the predicates, which name the old layer's fields.
        /// </summary>
        public FeatureLayer FeatureLayer
        {
            get { return _featureLayer; }
            set
            {
                if (SetProperty(ref _featureLayer, value, "FeatureLayer"))
                    RootPredicate = new CompoundPredicate();
            }
        }

        public CompoundPredicate RootPredicate
        {
            get { return _predicate; }
            private set
            {
                if (_predicate != null)
                    _predicate.Predicates.CollectionChanged -= Predicates_CollectionChanged;
                SetProperty(ref _predicate, value, "RootPredicate");
                _predicate.Predicates.CollectionChanged += Predicates_CollectionChanged;
                Predicates_CollectionChanged(null, null);
            }
        }

        /// <summary>
        /// The message of the error met reading the existing where clause, or null.
        /// </summary>
        public string ParseError
        {
            get { return _parseError; }
            private set { SetProperty(ref _parseError, value, "ParseError"); }
        }

        public bool HasCriteria { get { return RootPredicate.Predicates.Count > 0; } }

        public bool IsValid
        {
            get { return FeatureLayer != null && HasCriteria && (!ShowName || !string.IsNullOrWhiteSpace(Name)); }
        }

        private void Predicates_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("HasCriteria");
            OnPropertyChanged("IsValid");
        }

        /// <summary>
        /// Reads the name and predicates of the query; a where clause that cannot be read leaves
        /// no predicates and sets ParseError.
        /// </summary>
        public void InitializeUsingExistingQuery(Query query)
        {
            if (query == null)
                return;
            Name = query.Name;
            UseCurrentExtent = query.UseCurrentExtent;
            if (string.IsNullOrEmpty(query.WhereClause) || FeatureLayer == null)
                return;
            try
            {
                RootPredicate = Predicate.Parse(query.WhereClause, query.Parameters ?? new List<QueryParameter>(), FeatureLayer);
                ParseError = null;
            }
            catch (QueryParseException ex)
            {
                ParseError = ex.Message;
            }
        }

        public void UpdateQuery(Query query)
        {
            query.Name = Name;
            query.WhereClause = string.Empty;
            query.Parameters = new List<QueryParameter>();
            query.UseCurrentExtent = AllowSpatialFilter && UseCurrentExtent;
            RootPredicate.ExportToQuery(query);
        }
    }
}
