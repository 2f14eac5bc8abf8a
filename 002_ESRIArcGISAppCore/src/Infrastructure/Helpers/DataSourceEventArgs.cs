using System;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Helpers
{
    // Summary:
    //     Provides event data for all data Loaded and Unloaded events.
    internal class DataSourceEventArgs : EventArgs
    {
        /// <summary>
        /// The data source the load or unload event refers to.
        /// </summary>
        public string DataSource { get; set; }
    }
}
