using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    /// <summary>
    /// Defines the top-level object model
    /// </summary>
    class OperationView : Observable
    {
        #region Private Members
        /// <summary>
        /// Only IntervalType raises change notification; the other properties are plain
        /// auto-properties.
        /// </summary>
        private IntervalType _intervalType;
        #endregion Private Members
        #region Constructors
        public OperationView()
        {
            // Every new view starts at "1.2", and a value read from the configuration replaces it.
            Version = "1.2";
        }
        #endregion Constructors
        #region Public Properties
        /// <summary>
        /// Gets or sets the desktop application version. Version is used for checking compatibility. defaults to 1.2. 
        /// </summary>
        [DataMember(Name="version")]
        public string Version { get; set; }
        /// <summary>
        /// Gets or sets the widget, add-in and other helpers Ids that are used in the deployment.
        /// </summary>
        [DataMember(Name = "addInIds")]
        public string[] AddInIds { get; set; }
        /// <summary>
        /// Gets or sets the widgets information that are used in the configuration.
        /// </summary>
        [DataMember(Name = "widgets")]
        public Widget[] Widgets { get; set; }
        /// <summary>
        /// Gets or sets the widget layout. It has two layouts - FreeFloating or Docked.
        /// In docked layouts it has a tree nodes signifying the vertical or horizontal layouts, to identify
        /// the space to hold each widget compile.
        /// Leaf node wigit actually holds the widgets which are part of the application. It also holds the width and height information.
        /// </summary>
        [DataMember(Name = "desktopLayout")]
        public DockingLayout Layout { get; set; }
        /// <summary>
        /// Gets or sets an embedded or referenced data sources that can be used by widgets. For example the child widgets in repeaters.
        /// </summary>
        [DataMember(Name = "standaloneDataSources")]
        public DataSource[] StandaloneDataSources { get; set; }   
        /// <summary>
        /// Gets or sets the interval.
        /// </summary>
        [DataMember(Name = "interval")]
        public int Interval { get; set; }
        /// <summary>
        /// Defines the layout in case the application was deployed in tablet desktop.
        /// </summary>
        [DataMember(Name = "tabletLayout")]
        public TabletLayout TabletLayout { get; set; }

        /// <summary>
        /// Gets or sets the type of the interval.
        /// </summary>
        /// <value>
        /// The type of the interval.
        /// </value>
        [DataMember(Name = "intervalType")]
        public IntervalType IntervalType { get { return _intervalType; } set { SetProperty(ref _intervalType, value); } }
        #endregion Public Properties
    }

    /// <summary>
    /// Holds only the add-in id list, so the ids can be read without loading the whole view.
    /// </summary>
    [DataContract()]
    class ConfigurationAddIns
    {
        /// <summary>
        /// Uses the same "addInIds" key as OperationView.AddInIds, so both read the same JSON
        /// property.
        /// </summary>
        [DataMember(Name = "addInIds")]
        public string[] AddInIds { get; set; }
    }

    /// <summary>
    /// Defines whether Interval is Single value or per layer
    /// </summary>
    internal enum IntervalType
    {
        /// <summary>
        ///  Gets or sets the single value interval.
        /// </summary>
        [EnumMember(Value="single")]
        Single,
        /// <summary>
        ///  Gets or sets the perLayer value interval.
        /// </summary>
        [EnumMember(Value="perLayer")]
        PerLayer
    }
}
