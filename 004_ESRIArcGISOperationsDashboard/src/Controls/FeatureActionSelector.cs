/*
 * Shows a single-choice combo of feature actions and keeps it in step with two dependency
 * properties: FeatureActions supplies the choices and SelectedFeatureAction holds the chosen one.
 * Outside design mode, the template step creates a FeatureActionComboViewModel and listens to its
 * PropertyChanged; on first Loaded the control adds a FeatureActionComboView bound to it and
 * replays both properties. The control guards each direction separately. While pushing into the
 * view model it detaches its PropertyChanged handler. While writing the view model's choice back
 * to SelectedFeatureAction it sets a flag so the property callback does not push it in again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Widgets.Common;
using Models = ESRI.ArcGIS.AppCore.Widgets.Models;

namespace ESRI.ArcGIS.OperationsDashboard.Controls
{
    /// <summary>
    /// Represents a control that allows user to select FeatureActions IDs 
    /// </summary>
    [ContentProperty("FeatureActions")]
    public class FeatureActionSelector : UserControl
    {
        #region Fields

        /// <summary>
        /// Stays null until Initialize runs, and both Apply methods do nothing while it is null.
        /// </summary>
        private FeatureActionComboViewModel _featureActionCombo;
        /// <summary>
        /// True only while the handler writes the combo's choice into SelectedFeatureAction.
        /// </summary>
        private bool _ignoreSelectedFeatureActionPropertyChanged;

        #endregion

        #region Override Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var isDesign = DesignerProperties.GetIsInDesignMode(this);
            if (!isDesign)
                Initialize();
        }

        #endregion

        #region Private Methods

        private void Initialize()
        {
            _featureActionCombo = new FeatureActionComboViewModel(null);

            // This subscription is the only path from the combo's choice to SelectedFeatureAction.
            _featureActionCombo.PropertyChanged += _internalFeatureActions_PropertyChanged;

            Loaded += FeatureActionSelector_Loaded;
        }

        private void FeatureActionSelector_Loaded(object sender, RoutedEventArgs e)
        {
            // Detached on the first call so a later Loaded does not add a second view.
            Loaded -= FeatureActionSelector_Loaded;
            
            var items = new FeatureActionComboView { DataContext = _featureActionCombo };
            AddChild(items);

            // Replays values that were skipped while the view model was null, with choices set
            // before the selection.
            ApplyFeatureActions();
            ApplySelectedFeatureAction();
        }

        private void _internalFeatureActions_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to the combo's selection. An entry whose Wrapper is null maps to a null
            // SelectedFeatureAction; any other entry is mapped back through FacadeFactory.
            if (e.PropertyNameIs(() => _featureActionCombo.SelectedFeatureAction))
            {
                // Keeps SelectedFeatureActionPropertyChanged from sending this value straight back
                // to the combo.
                _ignoreSelectedFeatureActionPropertyChanged = true;
                if (_featureActionCombo.SelectedFeatureAction.Wrapper == null)
                    SelectedFeatureAction = null;
                else
                    SelectedFeatureAction = FacadeFactory.Instance.FindFeatureAction(_featureActionCombo.SelectedFeatureAction.Wrapper);
                _ignoreSelectedFeatureActionPropertyChanged = false;
            }
        }

        #endregion 

        #region FeatureActions [DependencyProperty]

        public IEnumerable<IFeatureAction> FeatureActions
        {
            get { return (IEnumerable<IFeatureAction>)GetValue(FeatureActionsProperty); }
            set { SetValue(FeatureActionsProperty, value); }
        }
        public static readonly DependencyProperty FeatureActionsProperty =
            DependencyProperty.Register("FeatureActions", typeof(IEnumerable<IFeatureAction>), typeof(FeatureActionSelector),
                new PropertyMetadata(null, FeatureActionsPropertyChanged));
        public static void FeatureActionsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FeatureActionSelector)d).FeatureActionsPropertyChanged(e);
        }
        protected virtual void FeatureActionsPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            ApplyFeatureActions();
        }

        #endregion

        #region SelectedFeatureAction [DependencyProperty]

        public IFeatureAction SelectedFeatureAction
        {
            get { return (IFeatureAction)GetValue(SelectedFeatureActionProperty); }
            set { SetValue(SelectedFeatureActionProperty, value); }
        }
        public static readonly DependencyProperty SelectedFeatureActionProperty =
            DependencyProperty.Register("SelectedFeatureAction", typeof(IFeatureAction), typeof(FeatureActionSelector),
                new PropertyMetadata(null, (d, e) => ((FeatureActionSelector)d).SelectedFeatureActionPropertyChanged(e)));
        protected virtual void SelectedFeatureActionPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            ApplySelectedFeatureAction();
        }

        #endregion

        #region Private Methods

        private void ApplyFeatureActions()
        {
            if (_featureActionCombo == null)
                return;

            // Any selection change the combo raises while loading the list is not copied into
            // SelectedFeatureAction.
            _featureActionCombo.PropertyChanged -= _internalFeatureActions_PropertyChanged;

            var list = new List<Models.FeatureActions.FeatureAction>();

            if (FeatureActions != null)
            {
                foreach (var action in FeatureActions)
                {
                    // A dashboard FeatureAction is unwrapped to its model action, and any other
                    // implementation is wrapped in a CustomAction. A null FeatureActions passes an
                    // empty list.
                    if (action is ESRI.ArcGIS.OperationsDashboard.FeatureAction)
                        list.Add(((ESRI.ArcGIS.OperationsDashboard.FeatureAction)action).InternalFeatureAction.Action);
                    else
                        list.Add(new Models.FeatureActions.CustomAction(action));
                }
            }

            _featureActionCombo.SetFeatureActions(list);

            _featureActionCombo.PropertyChanged += _internalFeatureActions_PropertyChanged;
        }

        private void ApplySelectedFeatureAction()
        {
            // Skips a value that came from the combo through the handler.
            if (_ignoreSelectedFeatureActionPropertyChanged || _featureActionCombo == null)
                return;

            // Detached so setting the combo's selection here does not fire the handler and
            // reassign the property.
            _featureActionCombo.PropertyChanged -= _internalFeatureActions_PropertyChanged;

            // Stays null when SelectedFeatureAction is null, so null is passed to
            // SelectFeatureAction.
            Models.FeatureActions.FeatureAction action = null;

            if (SelectedFeatureAction != null)
            {
                if (SelectedFeatureAction is ESRI.ArcGIS.OperationsDashboard.FeatureAction)
                    action = ((ESRI.ArcGIS.OperationsDashboard.FeatureAction)SelectedFeatureAction).InternalFeatureAction.Action;
                else
                    action = new Models.FeatureActions.CustomAction(SelectedFeatureAction);
            }

            _featureActionCombo.SelectFeatureAction(action);

            // Reattached only after the selection is applied, so later user choices update
            // SelectedFeatureAction again.
            _featureActionCombo.PropertyChanged += _internalFeatureActions_PropertyChanged;
        }

        #endregion
    }
}
