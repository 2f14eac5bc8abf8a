/*
 * Converts between the current ChatGraphicTool and the checked state of a toolbar toggle, where
 * the converter parameter is a string naming one tool. Convert yields true only when that string
 * matches the current tool among the ten names it checks, and false otherwise. ConvertBack turns a
 * true state into the named tool and any false state into ChatGraphicTool.None, which is then
 * written back to the bound property. ProvideValue lets the class be used directly as a XAML
 * markup extension.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.Toolbars
{
    /// <summary>
    /// ChatGraphicToolToBoolConverter converter is used for proper toggle processing
    /// on graphics toolbars. If curren chat graphic tool is the same as specified 
    /// in converter parameter then "true" is returned (the button is shown as pressed),
    /// otherwise it returns false.
    /// </summary>
    /// <example>
    ///  <RadioButton x:Name="Buffer2To4Button" GroupName="TabControls" Height="50" Width="50"
    ///          ToolTip="{localize:Localization Key=PointToolTip}" 
    ///          IsChecked="{Binding Path=ChatGraphicTool, Converter={conv:ChatGraphicToolToBoolConverter}, ConverterParameter=Point}">
    /// </example>
    internal class ChatGraphicToolToBoolConverter : MarkupExtension, IValueConverter
    {
        #region MarkupExtension method implementation
        /// <summary>
        /// Provides a value on a type that is set as a property value.
        /// </summary>
        /// <param name="serviceProvider">service provider object to enable binding to current
        /// chat graphics tool</param>
        /// <returns></returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Returning the instance itself lets a binding write
            // {conv:ChatGraphicToolToBoolConverter} inline as its converter without declaring a
            // resource; each such use in XAML creates its own instance.
            return this;
        }
        #endregion

        //IValueConverter method implementation
        public object Convert(object value, Type targetType, object parameter, 
            CultureInfo culture)
        {
            // The value must be a boxed ChatGraphicTool; unboxing null or any other type throws
            // instead of yielding false.
            ChatGraphicTool tool = (ChatGraphicTool)value;
            // Every check casts the parameter to string, so a null parameter matches no name and
            // ends in false, while a non-string parameter throws InvalidCastException. For
            // example, parameter "Polygon" with tool Polygon returns true at the Polygon check,
            // but with tool Line it falls through all ten checks to false.
            if ((string)parameter == "Point" && tool == ChatGraphicTool.Point)
            {
                return true;
            }
            if ((string)parameter == "Line" && tool == ChatGraphicTool.Line)
            {
                return true;
            }
            if ((string)parameter == "Freehand" && tool == ChatGraphicTool.Freehand)
            {
                return true;
            }
            if ((string)parameter == "Polygon" && tool == ChatGraphicTool.Polygon)
            {
                return true;
            }
            if ((string)parameter == "Ellipse" && tool == ChatGraphicTool.Ellipse)
            {
                return true;
            }
            if ((string)parameter == "Rectangle" && tool == ChatGraphicTool.Rectangle)
            {
                return true;
            }
            if ((string) parameter == "Text" && tool == ChatGraphicTool.Text)
            {
                return true;
            }
            if ((string)parameter == "RightArrow" && tool == ChatGraphicTool.RightArrow)
            {
                return true;
            }
            if ((string)parameter == "LineArrow" && tool == ChatGraphicTool.LineArrow)
            {
                return true;
            }
            if ((string)parameter == "FreehandPolygon" && tool == ChatGraphicTool.FreehandPolygon)
            {
                return true;
            }
            // Reached when the tool is None or any value not named above, or when the parameter
            // string differs from the current tool's name, including in case.
            return false;
        }

        //IValueConverter method implementation
        public object ConvertBack(object value, Type targetType, object parameter, 
            CultureInfo culture)
        {
            // The value must be a boxed bool; a null value throws when unboxed.
            bool val = (bool)value;
            // Each block returns only when val is true, so a false value passes through every name
            // check to the final return.
            if ((string)parameter == "Point")
            {
                if (val)
                {
                    return ChatGraphicTool.Point;
                }
            }
            if ((string)parameter == "Line")
            {
                if (val)
                {
                    return ChatGraphicTool.Line;
                }
            }
            if ((string)parameter == "Freehand")
            {
                if (val)
                {
                    return ChatGraphicTool.Freehand;
                }
            }
            if ((string)parameter == "Polygon")
            {
                if (val)
                {
                    return ChatGraphicTool.Polygon;
                }
            }
            if ((string)parameter == "Ellipse")
            {
                if (val)
                {
                    return ChatGraphicTool.Ellipse;
                }
            }
            if ((string)parameter == "Rectangle")
            {
                if (val)
                {
                    return ChatGraphicTool.Rectangle;
                }
            }
            if ((string)parameter == "Text")
            {
                if (val)
                {
                    return ChatGraphicTool.Text;
                }
            }
            if ((string)parameter == "RightArrow")
            {
                if (val)
                {
                    return ChatGraphicTool.RightArrow;
                }
            }
            if ((string)parameter == "LineArrow")
            {
                if (val)
                {
                    return ChatGraphicTool.LineArrow;
                }
            }
            if ((string)parameter == "FreehandPolygon")
            {
                if (val)
                {
                    return ChatGraphicTool.FreehandPolygon;
                }
            }
            // For example, unchecking the button with parameter "Text" gives val false, so None is
            // returned and written back; a true value with a parameter that is not one of the ten
            // names also yields None.
            return ChatGraphicTool.None;
        }
     }
}
