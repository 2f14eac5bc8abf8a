/*
 * Plain data holder for one token, with a token type, parameter index, string literal and an
 * optional logical operator.
 */
using ESRI.ArcGIS.AppCore.Widgets.Models;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    internal class QueryToken
    {
        public QueryTokenType TokenType { get; set; }
        public int ParameterIndex { get; set; }
        public string StringLiteral { get; set; }
        public LogicalOperator? Operator { get; set; }
    }
}
