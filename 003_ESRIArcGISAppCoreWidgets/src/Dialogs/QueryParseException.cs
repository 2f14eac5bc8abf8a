/*
 * Exception type that adds nothing beyond a message handed to the base Exception.
 */
using System;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    internal class QueryParseException : Exception
    {
        public QueryParseException(string message) :
            base(message)
        {}
    }
}
