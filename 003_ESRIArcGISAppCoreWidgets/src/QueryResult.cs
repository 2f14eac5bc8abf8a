/*
 * Carries a query's outcome as three separately settable values: the returned graphics, a canceled
 * flag and an exception.
 */
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;
using ESRI.ArcGIS.Client.Portal;
using ESRI.ArcGIS.Client.Symbols;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    internal class QueryResult
    {
        public IList<Graphic> Features { get; set; }
        /// <summary>
        /// Without a constructor, Canceled starts false and Features and Error start null until a
        /// caller sets them.
        /// </summary>
        public bool Canceled { get; set; }
        public Exception Error { get; set; }
    }
}
