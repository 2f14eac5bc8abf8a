/*
 * Base of all widget models; it holds the type, id and caption that every kind of widget shares.
 */
using System.Runtime.Serialization;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    /// <summary>
    /// The KnownType list lets the data contract serializer read a member declared as Widget into
    /// the concrete subclass named here. A widget kind that is missing from this list cannot be
    /// read back as a Widget.
    /// </summary>
    [DataContract]
    [KnownType(typeof(MapWidget))]
    [KnownType(typeof(ListWidget))]
    [KnownType(typeof(CustomWidget))]
    [KnownType(typeof(QueryWidget))]
    [KnownType(typeof(HistogramWidget))]
    [KnownType(typeof(FeatureDetailsWidget))]
    [KnownType(typeof(BarChartWidget))]
    [KnownType(typeof(GaugeWidget))]
    [KnownType(typeof(ChatWidget))]
    [KnownType(typeof(IndicatorWidget))]
    [KnownType(typeof(LegendWidget))]
    [KnownType(typeof(PieChartWidget))]
    [KnownType(typeof(DescriptionWidget))]
    [KnownType(typeof(AddinWidget))]
    internal abstract class Widget : Observable
    {
        private string _caption;

        [DataMember(Name = "type")]
        public WidgetType Type { get; protected set; }

        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "caption")]
        public string Caption
        {
            get { return _caption; }
            set { SetProperty(ref _caption, value, "Caption"); }
        }
    }
}
