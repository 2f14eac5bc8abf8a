using System;
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.OperationsDashboard.Internal.TabletPanels;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Panels
{
    /// <summary>
    /// The buttons shown over a tablet panel while the view is configured: move the panel left or
    /// right, or remove it. They act on the panel view model that is the DataContext.
    /// </summary>
    class PanelConfigurationControls : UserControl
    {
        public PanelConfigurationControls()
        {
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom };
            buttons.Children.Add(CreateButton("<", p => p.MoveLeft()));
            buttons.Children.Add(CreateButton("X", p => p.Remove()));
            buttons.Children.Add(CreateButton(">", p => p.MoveRight()));
            Content = buttons;
        }

        private Button CreateButton(string text, Action<TabletPanelViewModel> action)
        {
            var button = new Button { Content = text, MinWidth = 32, Margin = new Thickness(4) };
            button.Click += (s, e) =>
            {
                var panel = DataContext as TabletPanelViewModel;
                if (panel != null)
                    action(panel);
            };
            return button;
        }
    }
}
