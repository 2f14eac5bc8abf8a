/*
 * Defines how the host drives a plugged-in widget: its id, caption and visual, activation and
 * deactivation, and optional configuration against a list of data sources. The widget is told when
 * a data source it consumes is updated or removed. IWidgetMetadata describes a widget export, with
 * defaults declared through DefaultValue attributes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    /// <summary>
    /// Adapts a plugged in widget
    /// </summary>
    internal interface IWidgetAdapter
    {
        string Id { get; set; }

        string Caption { get; set; }

        FrameworkElement Visual { get; }

        void Activate();

        void Deactivate();

        bool CanConfigure { get; }

        /// <summary>
        /// Receives the owning view model and the candidate data sources; the meaning of the
        /// returned flag is decided by each implementation.
        /// </summary>
        bool Configure(ViewModel owner, IList<DataSource> dataSources);

        bool IsDataSourceConsumer { get; }

        /// <summary>
        /// Lists the ids of the data sources the widget reads, as plain strings rather than
        /// DataSource objects.
        /// </summary>
        string[] DataSourceIds { get; }

        void DataSourceUpdated(DataSource dataSource);

        void DataSourceRemoved(DataSource dataSource);

        string MapConsumer { get; }
    }

    /// <summary>
    /// Metadata exported with a widget
    /// </summary>
    public interface IWidgetMetadata
    {
        string DisplayName { get; }

        [DefaultValue(null)]
        string Description { get; }

        [DefaultValue(null)]
        string ImagePath { get; }

        /// <summary>
        /// This is the only metadata flag that defaults to true; the other flags default to false
        /// and the strings to null.
        /// </summary>
        [DefaultValue(true)]
        bool DataSourceRequired { get; }

        [DefaultValue(false)]
        bool DataSourceProvider { get; }

        [DefaultValue(false)]
        bool IsSingleton { get; }

        [DefaultValue(false)]
        bool MapRequired { get; }
    }
}
