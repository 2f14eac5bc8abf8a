using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Controls
{
    /// <summary>
    /// The dock site of a desktop view: builds the docked tree from the root of the view's layout,
    /// and builds it again when the layout changes. A container in the tree is a nested split
    /// container whose children sit side by side (horizontal) or one above the other (vertical),
    /// sized by the container's sizes and divided by splitters; a widget is shown in its container.
    /// </summary>
    class SplitContainer : Grid
    {
        private DesktopOperationViewModel _operation;

        public SplitContainer()
        {
            Loaded += (s, e) =>
            {
                _operation = DataContext as DesktopOperationViewModel;
                if (_operation != null)
                    _operation.PropertyChanged += Operation_PropertyChanged;
                ShowDockedWidgets();
            };
            Unloaded += (s, e) =>
            {
                if (_operation != null)
                    _operation.PropertyChanged -= Operation_PropertyChanged;
                _operation = null;
            };
        }

        private SplitContainer(SplitContainerDockingContent content, DesktopOperationViewModel operation)
        {
            var horizontal = content.Orientation == SplitContainerOrientation.Horizontal;
            var children = content.Children ?? new DockingContent[0];
            for (int i = 0; i < children.Length; i++)
            {
                if (i > 0)
                {
                    var splitter = new GridSplitter
                    {
                        Width = horizontal ? 5 : double.NaN,
                        Height = horizontal ? double.NaN : 5,
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Stretch,
                        ResizeDirection = horizontal ? GridResizeDirection.Columns : GridResizeDirection.Rows,
                        ResizeBehavior = GridResizeBehavior.PreviousAndNext
                    };
                    // The new shares are written back to the layout and the view is modified, so a save keeps them.
                    splitter.DragCompleted += (s, e) =>
                    {
                        content.Sizes = horizontal
                            ? ColumnDefinitions.Where((d, index) => index % 2 == 0).Select(d => d.ActualWidth).ToArray()
                            : RowDefinitions.Where((d, index) => index % 2 == 0).Select(d => d.ActualHeight).ToArray();
                        operation.Modified = true;
                    };
                    Place(splitter, horizontal, new GridLength(1, GridUnitType.Auto));
                }
                var size = content.Sizes != null && i < content.Sizes.Length && content.Sizes[i] > 0 ? content.Sizes[i] : 1;
                Place(CreateContent(children[i], operation), horizontal, new GridLength(size, GridUnitType.Star));
            }
        }

        /// <summary>
        /// A nested split container for a container, or the widget's container view for a widget
        /// (an empty place when the widget is not in the view).
        /// </summary>
        internal static UIElement CreateContent(DockingContent content, DesktopOperationViewModel operation)
        {
            var container = content as SplitContainerDockingContent;
            if (container != null)
                return new SplitContainer(container, operation);
            return new ContentControl { Content = ViewLocatorConverter.ViewOf(operation.FindWidgetContainer(content)) };
        }

        private void Place(UIElement element, bool horizontal, GridLength length)
        {
            if (horizontal)
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = length });
                SetColumn(element, ColumnDefinitions.Count - 1);
            }
            else
            {
                RowDefinitions.Add(new RowDefinition { Height = length });
                SetRow(element, RowDefinitions.Count - 1);
            }
            Children.Add(element);
        }

        private void Operation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyNameIs(() => _operation.Layout))
                ShowDockedWidgets();
        }

        private void ShowDockedWidgets()
        {
            Children.Clear();
            if (_operation != null && _operation.Layout.Root != null)
                Children.Add(CreateContent(_operation.Layout.Root, _operation));
        }
    }
}
