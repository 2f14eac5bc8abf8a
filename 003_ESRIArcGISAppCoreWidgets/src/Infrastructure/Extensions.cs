/*
 * Extension methods that turn a feature graphic's raw attributes into display values and look up
 * display metadata for widgets and feature actions. GetValue resolves one attribute: a type-id
 * field becomes its feature type name, and a coded value becomes its description through the
 * feature type's domain or the field's own. Any other value goes through FormatValue for date and
 * number formatting. SubstituteValues fills {field} placeholders in text through GetValue, and
 * GetFeatureType supplies the type whose domains GetValue prefers. The remaining methods read
 * metadata through Util.GetMetadataProperty, from an adapter's object when a custom widget or
 * action has one, or from AddinInfo for add-ins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Models.FeatureActions;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.Client;
using Field = ESRI.ArcGIS.Client.Field;
using FeatureLayerInfo = ESRI.ArcGIS.Client.FeatureService.FeatureLayerInfo;
using FeatureType = ESRI.ArcGIS.Client.FeatureService.FeatureType;
using Domain = ESRI.ArcGIS.Client.FeatureService.Domain;
using CodedValueDomain = ESRI.ArcGIS.Client.FeatureService.CodedValueDomain;
using FieldInfo = ESRI.ArcGIS.Client.WebMap.FieldInfo;
using FormatInfo = ESRI.ArcGIS.Client.WebMap.FormatInfo;
using Webmap = ESRI.ArcGIS.AppCore.Infrastructure.Webmap.Util;

namespace ESRI.ArcGIS.AppCore.Widgets.Infrastructure
{
    internal static class Extensions
    {
        /// <summary>
        /// Every occurrence of {Name} is replaced by the attribute's display value, and a null
        /// value becomes empty; placeholders that name no known field stay as they are. Example:
        /// "Tree: {NAME}" with NAME = "Oak" gives "Tree: Oak".
        /// </summary>
        public static string SubstituteValues(this Graphic graphic, DataSource dataSource, string text)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            if (!text.Contains(@"{"))
                return text;

            // Without popup field infos every data source field is tried with no FieldInfo, so no
            // popup format applies. Otherwise only the fields listed in the popup are substituted,
            // using their formats.
            if (dataSource.PopupInfo == null || dataSource.PopupInfo.FieldInfos == null)
            {
                foreach (Field field in dataSource.Fields)
                {
                    string fieldName = "{" + field.Name + "}";
                    if (text.Contains(fieldName))
                    {
                        object value = graphic.GetValue(dataSource, field.Name);
                        text = text.Replace(fieldName, value == null ? "" : value.ToString());
                    }
                }
            }
            else
            {
                foreach (FieldInfo info in dataSource.PopupInfo.FieldInfos)
                {
                    string name = "{" + info.FieldName + "}";
                    if (text.Contains(name))
                    {
                        object value = graphic.GetValue(dataSource, info);
                        text = text.Replace(name, value == null ? "" : value.ToString());
                    }
                }
            }
            return text;
        }

        private static object FormatValue(object value, Field field, FieldInfo fieldInfo)
        {
            if (field == null || value == null)
                return value;

            FormatInfo format = fieldInfo != null ? fieldInfo.Format : null;

            // Dates are shown in local time, with the popup's date format when one is given and
            // the default DateTime format otherwise.
            if (field.Type == Field.FieldType.Date && value is DateTime)
            {
                return format == null ? ((DateTime)value).ToLocalTime().ToString() : ((DateTime)value).ToLocalTime().ToString(Webmap.GetDateFormatString(format.DateFormat));
            }

            // Values that are neither dates nor numbers are returned untouched.
            if (!ESRI.ArcGIS.AppCore.Infrastructure.Extensions.IsNumeric(field))
                return value;

            // Example: NumDecimalPlaces 2 with ShowDigitSeparator true gives "N2", so 1234.5
            // becomes "1,234.50" in an en-US culture. A null or false separator flag gives "F2"
            // and "1234.50". With no format, actualFormat is null and ToString uses its default
            // form.
            string formatString = format == null ? null : (format.ShowDigitSeparator ?? false) ? "N{0}" : "F{0}";
            string actualFormat = format == null ? null : string.Format(formatString, format.NumDecimalPlaces);

            // Only int, short, float, double and decimal are formatted; other numeric types such
            // as long are returned as they are.
            if (value is int)
                return ((int)value).ToString(actualFormat);
            if (value is short)
                return ((short)value).ToString(actualFormat);
            if (value is float)
                return ((float)value).ToString(actualFormat);
            if (value is double)
                return ((double)value).ToString(actualFormat);
            if (value is decimal)
                return ((decimal)value).ToString(actualFormat);

            return value;
        }

        /// <summary>
        /// Returns the value of the attribute used for displaying within the labeled control. 
        /// Attributes may be coded value domains and require a string conversion.
        /// </summary>
        public static object GetValue(this Graphic graphic, DataSource dataSource, FieldInfo fieldInfo)
        {
            // fieldInfo must be non-null; its format is passed on to FormatValue.
            return graphic.GetValue(dataSource, fieldInfo.FieldName, fieldInfo);
        }

        /// <summary>
        /// Returns the converted value
        /// </summary>
        public static object GetValue(this Graphic graphic, DataSource dataSource, string fieldName, FieldInfo fieldInfo = null)
        {
            // A missing attribute and a null attribute both give null.
            if (string.IsNullOrEmpty(fieldName) || !graphic.Attributes.ContainsKey(fieldName))
                return null;

            object value = graphic.Attributes[fieldName];
            if (value == null)
                return null;

            // Without a feature layer there is no layer info, domain or formatting, so the raw
            // value is returned.
            if (dataSource.FeatureLayer == null)
                return value;

            FeatureLayerInfo info = dataSource.FeatureLayer.LayerInfo;
            FeatureType featureType;
            // For the type-id field the feature type name replaces the code. If the code has no
            // type, the value continues through domain and format handling.
            if (fieldName == info.TypeIdField)
            {
                if (info.FeatureTypes.TryGetValue(value, out featureType))
                    return featureType.Name;
            }

            Domain domain = null;

            // A field that the data source does not know is returned raw.
            Field field = dataSource.FindField(fieldName);
            if (field == null)
                return value;
            // A domain defined for this feature's type overrides the field's own domain.
            FeatureType type = graphic.GetFeatureType(dataSource);
            if (type != null && type.Domains != null && type.Domains.ContainsKey(field.Name))
                domain = type.Domains[field.Name];
            
            if (domain == null)
                domain = field.Domain;

            if (domain is CodedValueDomain)
            {
                CodedValueDomain codedValues = (CodedValueDomain)domain;
                IDictionary<object, string> cv = codedValues.CodedValues;
                foreach (object key in cv.Keys)
                {
                    // Int and short codes are compared by numeric value, so a short key 3 matches
                    // an int value 3. Other keys match when they are the same object as the value,
                    // or when the value itself is found as a key. If no code matches, the value
                    // falls through to FormatValue.
                    if ((key is int || key is short) && (value is int || value is short))
                    {
                        if (Convert.ToInt32(key) == Convert.ToInt32(value))
                        {
                            return cv[key];
                        }
                    }
                    else if (key == value)
                    {
                        return cv[key];
                    }
                    else if (value != null && cv.ContainsKey(value))
                        return cv[value];
                }
            }
            return FormatValue(value, field, fieldInfo);
        }

        /// <summary>
        /// Returns the feature type associated with the graphic, null if not set or found
        /// </summary>
        public static FeatureType GetFeatureType(this Graphic graphic, DataSource dataSource)
        {
            // Returns null when there is no feature layer, the layer has no type-id field, the
            // graphic lacks that attribute or holds null in it, or no feature type has that id.
            if (dataSource.FeatureLayer != null)
            {
                FeatureLayerInfo info = dataSource.FeatureLayer.LayerInfo;
                if (!string.IsNullOrEmpty(info.TypeIdField))
                {
                    object value;
                    if (graphic.Attributes.TryGetValue(info.TypeIdField, out value) && value != null)
                    {
                        FeatureType type;
                        if (info.FeatureTypes.TryGetValue(value, out type))
                            return type;
                    }
                }
            }
            return null;
        }

        public static bool GetDataSourceRequired(this Widget widget)
        {
            // A custom widget's metadata is read from its adapter's Visual rather than from the
            // widget itself. The result stays false unless the lookup sets it.
            object widgetPart = widget;
            if (widget is CustomWidget)
                widgetPart = ((CustomWidget) widget).Adapter.Visual;

            bool dataSourceRequired = false;
            Util.GetMetadataProperty(widgetPart, "DataSourceRequired", ref dataSourceRequired);
            return dataSourceRequired;
        }
        public static string GetImagePath(this Widget widget)
        {
            object widgetPart = widget;
            if (widget is CustomWidget)
                widgetPart = ((CustomWidget)widget).Adapter.Visual;

            // Add-in widgets take their path from the add-in thumbnail's original string and skip
            // the metadata lookup.
            if (widget is AddinWidget)
                return ((AddinWidget)widget).AddinInfo.Thumbnail.OriginalString;

            string path = null;
            Util.GetMetadataProperty(widgetPart, "ImagePath", ref path);
            return path;
        }
        public static string GetDisplayName(this FeatureAction featureAction)
        {
            object part = featureAction;
            CustomAction customAction = featureAction as CustomAction;
            // A custom action without an adapter is shown with the missing-action text formatted
            // with its TypeName. An add-in without AddinInfo gets the same text with its Caption.
            if (customAction != null)
            {
                if (customAction.Adapter != null)
                    part = ((CustomAction) featureAction).Adapter.Action;
                else
                    return string.Format(Resources.Localization.StringResources.MissingFeatureActionDescription, customAction.TypeName);
            }
            AddinAction addinAction = featureAction as AddinAction;
            if (addinAction != null)
            {
                if (addinAction.AddinInfo == null)
                    return string.Format(Resources.Localization.StringResources.MissingFeatureActionDescription, addinAction.Caption);
                return addinAction.AddinInfo.Title;
            }
            
            // Any other action, or the adapter's Action of a custom action, supplies DisplayName
            // from its metadata.
            string displayName = null;
            Util.GetMetadataProperty(part, "DisplayName", ref displayName);
            return displayName;
        }
        public static string GetDescription(this FeatureAction featureAction)
        {
            object part = featureAction;
            CustomAction customAction = featureAction as CustomAction;
            // Unlike GetDisplayName, this method does not give a custom action without an adapter
            // the missing-action text; it reads the action's own metadata instead.
            if (customAction != null && customAction.Adapter != null)
                part = ((CustomAction)featureAction).Adapter.Action;

            AddinAction addinAction = featureAction as AddinAction;
            if (addinAction != null)
            {
                if (addinAction.AddinInfo == null)
                    return string.Format(Resources.Localization.StringResources.MissingFeatureActionDescription, addinAction.Caption);
                return addinAction.AddinInfo.Description;
            }

            string description = null;
            Util.GetMetadataProperty(part, "Description", ref description);
            return description;
        }
        public static string GetImagePath(this FeatureAction featureAction)
        {
            object part = featureAction;
            CustomAction customAction = featureAction as CustomAction;
            if (customAction != null)
            {
                // A custom action without an adapter gets the Missing image path, while an add-in
                // without AddinInfo gets null.
                if (customAction.Adapter != null)
                    part = ((CustomAction) featureAction).Adapter.Action;
                else
                    return "/ESRI.ArcGIS.AppCore.Widgets;component/Resources/Images/Missing.png";
            }
            AddinAction addinAction = featureAction as AddinAction;
            if (addinAction != null)
            {
                if (addinAction.AddinInfo == null)
                    return null;
                return addinAction.AddinInfo.Thumbnail.OriginalString;
            }
            string path = null;
            Util.GetMetadataProperty(part, "ImagePath", ref path);
            return path;
        }
    }
}
