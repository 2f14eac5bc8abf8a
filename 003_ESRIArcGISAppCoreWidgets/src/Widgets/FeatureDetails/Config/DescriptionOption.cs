namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.FeatureDetails.Config
{
    /// <summary>
    /// Options for description.
    /// </summary>
    internal enum DescriptionOption
    {
        /// <summary>
        /// Attribute list.
        /// </summary>
        AttributeList,

        /// <summary>
        /// Single field.
        /// </summary>
        SingleField,

        /// <summary>
        /// Custom.
        /// </summary>
        Custom,

        /// <summary>
        /// None.
        /// </summary>
        None
    }
}
