/*
 * Builds its UI entirely in code: a combo box of the five layout types and four buttons, in one
 * horizontal row along the bottom. Every action reads the TabletPanelViewModel from DataContext at
 * the moment it runs, so one instance follows whatever panel it is bound to. While loaded, it
 * listens to the MainViewModel's current operation for IsConfiguring changes and removes that
 * handler on unload.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.OperationsDashboard.Internal.Resources.Localization;
using ESRI.ArcGIS.OperationsDashboard.Internal.TabletPanels;

namespace ESRI.ArcGIS.OperationsDashboard.Internal.Panels
{
    /// <summary>
    /// The controls shown over a tablet panel while the view is configured: choose the panel's
    /// layout, add a panel before it, move it left or right, or remove it. They act on the panel
    /// view model that is the DataContext, and put the panel view that holds them in its
    /// Configuring or Normal state as the operation view's IsConfiguring changes.
    /// </summary>
    class PanelConfigurationControls : UserControl
    {
        /// <summary>
        /// Each item carries its PanelType in Tag, which links the shown caption to the panel's
        /// LayoutType.
        /// </summary>
        private readonly ComboBox _layoutTypes = new ComboBox { MinWidth = 120, Margin = new Thickness(4) };
        private OperationViewModel _operation;

        public PanelConfigurationControls()
        {
            // These calls set the order of the list. Every PanelType a panel can have must be
            // added here, or the lookup on DataContext change finds no item.
            AddLayoutType(PanelType.FullPage, StringResources.PanelTypeFullPage);
            AddLayoutType(PanelType.Halves, StringResources.PanelTypeHalves);
            AddLayoutType(PanelType.Thirds, StringResources.PanelTypeThirds);
            AddLayoutType(PanelType.TwoThirdsBottom, StringResources.PanelTypeTwoThirdsBottom);
            AddLayoutType(PanelType.TwoThirdsTop, StringResources.PanelTypeTwoThirdsTop);
            _layoutTypes.SelectionChanged += (s, e) =>
            {
                var panel = DataContext as TabletPanelViewModel;
                var item = _layoutTypes.SelectedItem as ComboBoxItem;
                // Skips the write-back when the selection already matches the panel. Setting
                // SelectedItem from DataContextChanged therefore never calls SetLayoutType on a
                // panel that already has that layout.
                if (panel != null && item != null && (PanelType)item.Tag != panel.LayoutType)
                    panel.SetLayoutType((PanelType)item.Tag);
            };
            DataContextChanged += (s, e) =>
            {
                var panel = DataContext as TabletPanelViewModel;
                if (panel != null)
                    _layoutTypes.SelectedItem = _layoutTypes.Items.Cast<ComboBoxItem>().First(i => (PanelType)i.Tag == panel.LayoutType);
            };

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom };
            buttons.Children.Add(_layoutTypes);
            // A new panel always starts as a full page. Only the two move buttons bind IsEnabled,
            // to the panel's CanMoveLeft and CanMoveRight through the inherited DataContext.
            buttons.Children.Add(CreateButton(StringResources.AddPanel, p => p.AddPanel(PanelType.FullPage), null));
            buttons.Children.Add(CreateButton(StringResources.MovePanelLeft, p => p.MoveLeft(), "CanMoveLeft"));
            buttons.Children.Add(CreateButton(StringResources.RemovePanelCaption, p => p.Remove(), null));
            buttons.Children.Add(CreateButton(StringResources.MovePanelRight, p => p.MoveRight(), "CanMoveRight"));
            Content = buttons;

            Loaded += (s, e) =>
            {
                // The operation is captured at load, not at construction, and kept in a field.
                // Unloaded then removes the handler from the same object even if the main view
                // model's Operation has changed since.
                _operation = MainViewModel.Instance.Operation;
                if (_operation != null)
                    _operation.PropertyChanged += Operation_PropertyChanged;
                // Sets the state once at load, since no IsConfiguring change may follow to trigger
                // it.
                ShowState();
            };
            Unloaded += (s, e) =>
            {
                if (_operation != null)
                    _operation.PropertyChanged -= Operation_PropertyChanged;
                _operation = null;
            };
        }

        private void AddLayoutType(PanelType panelType, string caption)
        {
            _layoutTypes.Items.Add(new ComboBoxItem { Content = caption, Tag = panelType });
        }

        private Button CreateButton(string text, Action<TabletPanelViewModel> action, string enabledPath)
        {
            var button = new Button { Content = text, MinWidth = 32, Margin = new Thickness(4) };
            // With a null path the button keeps its default enabled state.
            if (enabledPath != null)
                button.SetBinding(IsEnabledProperty, new Binding(enabledPath));
            button.Click += (s, e) =>
            {
                var panel = DataContext as TabletPanelViewModel;
                if (panel != null)
                    action(panel);
            };
            return button;
        }

        private void Operation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsConfiguring matters; other property changes on the operation are ignored.
            if (e.PropertyNameIs(() => _operation.IsConfiguring))
                ShowState();
        }

        /// <summary>
        /// The panel views declare their Normal and Configuring states on their root grid, which
        /// also holds these controls.
        /// </summary>
        private void ShowState()
        {
            var root = Parent as FrameworkElement;
            // Without a parent or a current operation nothing happens. The false argument switches
            // state without running transitions.
            if (root != null && _operation != null)
                VisualStateManager.GoToElementState(root, _operation.IsConfiguring ? "Configuring" : "Normal", false);
        }
    }
}
