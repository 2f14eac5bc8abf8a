/*
 * Collects portal search terms and joins them with one operator in ToString. AddFilter adds an
 * owner folder term with the value as given, and AddCondition adds a field term with the value
 * quoted.
 */
using System.Collections.Generic;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Common
{
    internal enum SearchOperator
    {
        And
    }

    internal enum FilterOperator
    {
        Is
    }

    internal enum FilterType
    {
        // Items in the given folder of their owner.
        OwnerFolder_In
    }

    // Builds a portal search query: terms joined by one operator.
    internal class QueryBuilder
    {
        private readonly SearchOperator _operator;
        private readonly List<string> _terms = new List<string>();

        public QueryBuilder(SearchOperator searchOperator)
        {
            _operator = searchOperator;
        }

        public void AddFilter(FilterType filterType, string value)
        {
            _terms.Add("ownerfolder:" + value);
        }

        public void AddCondition(string field, FilterOperator filterOperator, string value)
        {
            _terms.Add(field + ":\"" + value + "\"");
        }

        public override string ToString()
        {
            // The terms ownerfolder:abc and title:"x" joined with And give ownerfolder:abc AND
            // title:"x"; with no terms the result is an empty string.
            return string.Join(" " + _operator.ToString().ToUpperInvariant() + " ", _terms);
        }
    }
}
