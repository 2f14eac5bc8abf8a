using System.Windows;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.AppCore.Widgets.MapTools.LayerFiltering
{
    using Query = ESRI.ArcGIS.AppCore.Widgets.Models.Query;
    /// <summary>
    /// View model class of the <see cref="Query"/> model class.
    /// </summary>
    internal class QueryViewModel : ViewModel
    {
        #region Fields

        private bool _isSelected;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryViewModel"/> class.
        /// </summary>
        /// <param name="query">The query.</param>
        public QueryViewModel(Query query = null)
        {
            // Null marks the all-features entry.
            Query = query;
            if (Query != null)
                Query.PropertyChanged += Query_PropertyChanged;
        }

        /// <summary>
        /// Only a name change affects Caption; other query changes are ignored here.
        /// </summary>
        private void Query_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!e.PropertyNameIs(() => Query.Name))
                return;
            NotifyPropertyChanged(() => Caption);
        }
        #endregion
        #region Properties

        /// <summary>
        /// Gets the query.
        /// </summary>
        /// <value>The query.</value>
        public Query Query { get; private set; }

        /// <summary>
        /// Gets the caption of this query view model. It can be the <see cref="Query.Name"/> or the <see cref="StringResources.AllFeatures"/>
        ///   if no <see cref="Query"/> attached.
        /// </summary>
        /// <value>The caption.</value>
        public string Caption
        {
            get { return Query != null ? Query.Name : StringResources.AllFeatures; }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Deep-copies the query so edits to the copy don't reach the original; selection is not
        /// copied.
        /// </summary>
        public QueryViewModel Clone()
        {
            return new QueryViewModel(Query != null ? Query.Clone() : null);
        }
        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="QueryViewModel"/> is selected.
        /// </summary>
        /// <value><c>true</c> if this layer is selected; otherwise, <c>false</c>.</value>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value, () => IsSelected); }
        }
        #endregion
    }
}
