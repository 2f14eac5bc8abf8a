/*
 * Enumerates the option values used by models of widgets, charts, layout, indicators and dates.
 * Most members carry an EnumMember string that serializers honoring it write in place of the
 * member name. The three enums without such strings fall back to member names. Some strings differ
 * from their member names, so keep the EnumMember value, not the name, when matching stored text.
 */
using System.Runtime.Serialization;

namespace ESRI.ArcGIS.AppCore.Widgets.Models
{
    /// <summary>
    /// Bar chart axes are either computed or explicit.
    /// </summary>
    internal enum BarChartAxisValueType
    {
        [EnumMember(Value = "computed")]
        Computed,
        [EnumMember(Value = "explicit")]
        Explicit
    }

    internal enum BarChartLayout
    {
        [EnumMember(Value = "verticalBars")]
        VerticalBars,
        [EnumMember(Value = "horizontalBars")]
        HorizontalBars
    }

    /// <summary>
    /// Unique values are sorted by frequency or by value.
    /// </summary>
    internal enum BarChartUniqueValuesSortType
    {
        [EnumMember(Value = "frequency")]
        Frequency,
        [EnumMember(Value = "value")]
        Value
    }

    /// <summary>
    /// Has no EnumMember strings, so it serializes by member name.
    /// </summary>
    internal enum CapabilityType
    {
        Widget,
        FeatureAction,
        MapTool
    }

    internal enum ChartDisplayType
    {
        [EnumMember(Value = "features")]
        Features,
        [EnumMember(Value = "attributes")]
        Attributes,
        [EnumMember(Value = "uniqueValues")]
        UniqueValues
    }

    /// <summary>
    /// The strings use an "esri" prefix and do not always follow the member name.
    /// </summary>
    internal enum CoordinateNotation
    {
        /// <summary>
        /// DecimalDegrees is stored as "esriLatLong", not as a decimal-degree name.
        /// </summary>
        [EnumMember(Value = "esriLatLong")]
        DecimalDegrees,
        [EnumMember(Value = "esriDms")]
        DegreesMinutesSeconds,
        [EnumMember(Value = "esriDdm")]
        DegreesDecimalMinutes,
        [EnumMember(Value = "esriGars")]
        Gars,
        [EnumMember(Value = "esriGeoref")]
        GeoRef,
        [EnumMember(Value = "esriUtm")]
        Utm,
        [EnumMember(Value = "esriUsng")]
        Usng,
        [EnumMember(Value = "esriMgrs")]
        Mgrs
    }

    /// <summary>
    /// QueryParameterViewModel tries to read a numeric default date only when a date field's
    /// parameter uses Absolute.
    /// </summary>
    public enum DateValueType
    {
        [EnumMember(Value = "absolute")]
        Absolute,
        [EnumMember(Value = "relative")]
        Relative
    }

    /// <summary>
    /// Distinguishes a widget leaf from a split container in the docked layout.
    /// </summary>
    internal enum DockingContentType
    {
        [EnumMember(Value = "widget")]
        Widget,
        /// <summary>
        /// SplitContainer is stored as plain "container".
        /// </summary>
        [EnumMember(Value = "container")]
        SplitContainer
    }

    internal enum GaugeStyle
    {
        [EnumMember(Value = "horizontal")]
        Horizontal,
        [EnumMember(Value = "vertical")]
        Vertical,
        /// <summary>
        /// The string is all lowercase ("halfdonut"), unlike the camel-case strings elsewhere.
        /// </summary>
        [EnumMember(Value = "halfdonut")]
        HalfDonut
    }

    /// <summary>
    /// Icon names are camel case, except the single-letter "x".
    /// </summary>
    internal enum IndicatorIconType
    {
        [EnumMember(Value = "upArrow")]
        UpArrow,
        [EnumMember(Value = "downArrow")]
        DownArrow,
        [EnumMember(Value = "leftRightArrows")]
        LeftRightArrows,
        [EnumMember(Value = "upTriangle")]
        UpTriangle,
        [EnumMember(Value = "downTriangle")]
        DownTriangle,
        [EnumMember(Value = "leftTriangle")]
        LeftTriangle,
        [EnumMember(Value = "rightTriangle")]
        RightTriangle,
        [EnumMember(Value = "thumbsUp")]
        ThumbsUp,
        [EnumMember(Value = "thumbsDown")]
        ThumbsDown,
        [EnumMember(Value = "check")]
        Check,
        [EnumMember(Value = "exclamation")]
        Exclamation,
        [EnumMember(Value = "x")]
        X,
        [EnumMember(Value = "circle")]
        Circle,
        [EnumMember(Value = "square")]
        Square,
        [EnumMember(Value = "star")]
        Star
    }

    /// <summary>
    /// Has no EnumMember strings, so it serializes by member name.
    /// </summary>
    internal enum IndicatorThreeState
    {
        Below,
        Between,
        Above
    }

    internal enum IndicatorType
    {
        [EnumMember(Value = "twoState")]
        TwoState,
        [EnumMember(Value = "threeState")]
        ThreeState
    }

    /// <summary>
    /// The values are explicit and not contiguous.
    /// </summary>
    public enum ListSelectionMode
    {
        [EnumMember(Value = "single")]
        Single = 0,
        /// <summary>
        /// Multiple is 2, so casting the integer 1 to this type gives an unnamed value.
        /// </summary>
        [EnumMember(Value = "multiple")]
        Multiple = 2
    }

    /// <summary>
    /// Has no EnumMember strings, so it serializes by member name.
    /// </summary>
    internal enum MapToolViewType
    {
        ToolBar,
        DropDown
    }

    /// <summary>
    /// Every string carries the "panelType" prefix, for example "panelTypeHalves" for Halves.
    /// </summary>
    public enum PanelType
    {
        [EnumMember(Value = "panelTypeFullPage")]
        FullPage,
        [EnumMember(Value = "panelTypeHalves")]
        Halves,
        [EnumMember(Value = "panelTypeThirds")]
        Thirds,
        [EnumMember(Value = "panelTypeTwoThirdsBottom")]
        TwoThirdsBottom,
        [EnumMember(Value = "panelTypeTwoThirdsTop")]
        TwoThirdsTop
    }

    public enum RelativeDateType
    {
        [EnumMember(Value = "past")]
        Past,
        [EnumMember(Value = "future")]
        Future
    }

    /// <summary>
    /// Relative date units run from minutes to years.
    /// </summary>
    public enum RelativeDateUnit
    {
        [EnumMember(Value = "minutes")]
        Minutes,
        [EnumMember(Value = "hours")]
        Hours,
        [EnumMember(Value = "days")]
        Days,
        [EnumMember(Value = "weeks")]
        Weeks,
        [EnumMember(Value = "months")]
        Months,
        [EnumMember(Value = "years")]
        Years
    }

    internal enum SplitContainerOrientation
    {
        [EnumMember(Value = "horizontal")]
        Horizontal,
        [EnumMember(Value = "vertical")]
        Vertical
    }

    /// <summary>
    /// Each widget kind maps to a camel-case string ending in "Widget".
    /// </summary>
    public enum WidgetType
    {
        [EnumMember(Value = "mapWidget")]
        MapWidget,
        [EnumMember(Value = "listWidget")]
        ListWidget,
        [EnumMember(Value = "customWidget")]
        CustomWidget,
        [EnumMember(Value = "summaryWidget")]
        SummaryWidget,
        [EnumMember(Value = "queryWidget")]
        QueryWidget,
        [EnumMember(Value = "histogramWidget")]
        HistogramWidget,
        [EnumMember(Value = "featureDetailsWidget")]
        FeatureDetailsWidget,
        [EnumMember(Value = "barChartWidget")]
        BarChartWidget,
        [EnumMember(Value = "gaugeWidget")]
        GaugeWidget,
        [EnumMember(Value = "chatWidget")]
        ChatWidget,
        [EnumMember(Value = "indicatorWidget")]
        IndicatorWidget,
        [EnumMember(Value = "legendWidget")]
        LegendWidget,
        [EnumMember(Value = "pieChartWidget")]
        PieChartWidget,
        [EnumMember(Value = "descriptionWidget")]
        DescriptionWidget,
        [EnumMember(Value = "addinWidget")]
        AddinWidget
    }
}
