/*
 * Saved query model that raises change notices through Observable. It starts with an empty
 * parameter list and can be cloned for editing.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    /// <summary>
    /// A saved query definition: a where clause whose "{i}" placeholders stand for Parameters[i].
    /// </summary>
    [DataContract]
    internal class Query : Observable
    {
        private string _name;
        private string _whereClause;
        private List<QueryParameter> _parameters;

        public Query()
        {
            // Gives a new query a list it can add to at once. A query read from data that has no
            // parameters can still hold null, because the serializer does not run this
            // constructor, and Clone checks for that case.
            Parameters = new List<QueryParameter>();
        }

        [DataMember(Name = "name")]
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, "Name"); }
        }

        [DataMember(Name = "whereClause")]
        public string WhereClause
        {
            get { return _whereClause; }
            set { SetProperty(ref _whereClause, value, "WhereClause"); }
        }

        [DataMember(Name = "parameters")]
        public List<QueryParameter> Parameters
        {
            get { return _parameters; }
            set { SetProperty(ref _parameters, value, "Parameters"); }
        }

        /// <summary>
        /// Whether the query is limited to the current extent of the map.
        /// </summary>
        [DataMember(Name = "useCurrentExtent")]
        public bool UseCurrentExtent { get; set; }

        internal Query Clone()
        {
            // The list is new, but its QueryParameter items are the same objects as the
            // original's; a null Parameters stays null.
            return new Query { Name = Name, WhereClause = WhereClause, Parameters = Parameters != null ? new List<QueryParameter>(Parameters) : null, UseCurrentExtent = UseCurrentExtent };
        }
    }
}
