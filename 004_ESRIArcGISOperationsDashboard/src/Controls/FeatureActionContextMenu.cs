/*
 * A WPF context menu that offers feature actions for one Feature of one DataSource. Assigning
 * FeatureActions converts each entry into an internal action view model and makes that list the
 * ItemsSource. The command binding added in the constructor handles ExecuteActionCommand, whose
 * parameter is one of those view models. Both CanExecute and Execute pass the DataSource's inner
 * source and the Feature, wrapped in a one-element array, to that view model. DataSource and
 * Feature must both be set before any item can run.
 */
using ESRI.ArcGIS.AppCore.Widgets.FeatureActions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ESRI.ArcGIS.OperationsDashboard.Controls
{
    /// <summary>
    /// Child elements written inside this menu in XAML set FeatureActions instead of the usual
    /// Items.
    /// </summary>
    [System.Windows.Markup.ContentProperty("FeatureActions")]
    public class FeatureActionContextMenu : ContextMenu
    {
        public static readonly DependencyProperty FeatureActionsProperty =
            DependencyProperty.Register("FeatureActions", typeof(IEnumerable<IFeatureAction>), typeof(FeatureActionContextMenu),
                new PropertyMetadata(null, FeatureActionsPropertyChanged));

        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(DataSource), typeof(FeatureActionContextMenu),
                new PropertyMetadata(null));

        public static readonly DependencyProperty FeatureProperty =
            DependencyProperty.Register("Feature", typeof(ESRI.ArcGIS.Client.Graphic), typeof(FeatureActionContextMenu),
                new PropertyMetadata(null));

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly RoutedUICommand ExecuteActionCommand = new RoutedUICommand("", "ExecuteActionCommand", typeof(FeatureActionContextMenu));

        static FeatureActionContextMenu()
        {
            // Makes the theme look up a style keyed to this class instead of reusing the plain
            // ContextMenu style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FeatureActionContextMenu), new FrameworkPropertyMetadata(typeof(FeatureActionContextMenu)));
        }

        public FeatureActionContextMenu()
        {
            var executeAction = new CommandBinding();
            executeAction.Command = ExecuteActionCommand;
            executeAction.CanExecute += executeActionBinding_CanExecute;
            executeAction.Executed += executeActionBinding_Executed;
            // The binding sits on the menu itself, so ExecuteActionCommand reaches these handlers
            // only when it is raised from an element inside the menu.
            CommandBindings.Add(executeAction);
        }

        void executeActionBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // A missing parameter, DataSource or Feature disables the item at once instead of
            // failing later in Executed.
            if (e.Parameter == null || DataSource == null || Feature == null)
            {
                // Cannot execute.
                e.CanExecute = false;
                return;
            }
            var featureAction = e.Parameter as FeatureActionViewModel;
            e.CanExecute = featureAction.CanExecute(DataSource.InternalDataSource, new ESRI.ArcGIS.Client.Graphic[] { Feature });
        }

        void executeActionBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var featureAction = e.Parameter as FeatureActionViewModel;
            // The single Feature is wrapped in an array because the inner action takes a set of
            // graphics.
            featureAction.Execute(DataSource.InternalDataSource, new ESRI.ArcGIS.Client.Graphic[] { Feature });
        }

        public IEnumerable<IFeatureAction> FeatureActions
        {
            get { return (IEnumerable<IFeatureAction>)GetValue(FeatureActionsProperty); }
            set { SetValue(FeatureActionsProperty, value); }
        }

        /// <summary>
        /// Dependency property callbacks must be static; this one passes the change to the instance
        /// method so subclasses can override it.
        /// </summary>
        private static void FeatureActionsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FeatureActionContextMenu)d).FeatureActionsPropertyChanged(e);
        }

        /// <summary>
        /// The whole item list is rebuilt on each assignment; edits made inside an already assigned
        /// collection are not tracked.
        /// </summary>
        protected virtual void FeatureActionsPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (FeatureActions == null)
            {
                ItemsSource = null;
                return;
            }

            List<FeatureActionViewModel> internalActions = new List<FeatureActionViewModel>();
            foreach (IFeatureAction action in FeatureActions)
            {
                // Built-in FeatureAction wrappers give back their own inner view model, any other
                // implementation is wrapped in a CustomAction view model, and null entries are
                // skipped; for example, a highlight action, a custom action and null produce two
                // items.
                if (action is FeatureAction)
                {
                    internalActions.Add((action as FeatureAction).InternalFeatureAction);
                }
                else if (action != null)
                {
                    internalActions.Add(
                        new AppCore.Widgets.FeatureActions.CustomActionViewModel(
                            new AppCore.Widgets.Models.FeatureActions.CustomAction(action)));
                }
            }
            // A new list is assigned each time, so the menu regenerates all of its items.
            ItemsSource = internalActions;
            // Fire off key events to ensure ContextMenu invokes CanExecute logic.
            CommandManager.InvalidateRequerySuggested();
        }

        public DataSource DataSource
        {
            get { return (DataSource)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public ESRI.ArcGIS.Client.Graphic Feature
        {
            get { return (ESRI.ArcGIS.Client.Graphic)GetValue(FeatureProperty); }
            set { SetValue(FeatureProperty, value); }
        }
    }
}
