/*
 * Keeps up to three sample indicator view models in step with an IndicatorDialogViewModel, so the
 * configuration dialog can show what each indicator state will look like. The constructor
 * subscribes to the dialog's PropertyChanged event and then fills the samples once. Every later
 * dialog change reruns the whole refresh. Each sample pairs an IndicatorWidget with its
 * IndicatorWidgetViewModel. The widget receives the data source id and the leading, trailing and
 * description text. The view model receives the resolved color, the icon, a placeholder value and
 * an optional placeholder name.
 */
using System.ComponentModel;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Indicator.Config
{
    internal class IndicatorPreviewViewModel : ViewModel
    {
        private IndicatorWidgetViewModel _state1;
        private IndicatorWidgetViewModel _state2;
        private IndicatorWidgetViewModel _state3;

        public IndicatorPreviewViewModel(IndicatorDialogViewModel dialog)
        {
            Dialog = dialog;
            // Any property change on the dialog triggers a full refresh, whatever the property
            // name, so a new dialog property needs no extra wiring to reach the preview.
            Dialog.PropertyChanged += Dialog_PropertyChanged;

            // This initial fill lets bindings show the dialog's current settings before the user
            // edits anything.
            UpdatePreview();
        }

        public IndicatorDialogViewModel Dialog { get; private set; }

        /// <summary>
        /// Each sample is created lazily on first read and wraps its own new IndicatorWidget, so
        /// the as-casts in UpdatePreview find an IndicatorWidget.
        /// </summary>
        public IndicatorWidgetViewModel State1 { get { return _state1 ?? (_state1 = new IndicatorWidgetViewModel(new IndicatorWidget())); } }
        public IndicatorWidgetViewModel State2 { get { return _state2 ?? (_state2 = new IndicatorWidgetViewModel(new IndicatorWidget())); } }
        public IndicatorWidgetViewModel State3 { get { return _state3 ?? (_state3 = new IndicatorWidgetViewModel(new IndicatorWidget())); } }

        private void Dialog_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdatePreview();
        }

        private void UpdatePreview()
        {
            var state1Widget = State1.Widget as IndicatorWidget;
            var state2Widget = State2.Widget as IndicatorWidget;
            var state3Widget = State3.Widget as IndicatorWidget;

            state1Widget.DataSourceId = Dialog.DataSource.Id;
            state2Widget.DataSourceId = Dialog.DataSource.Id;
            state3Widget.DataSourceId = Dialog.DataSource.Id;

            // The two-state branch fills only State1 and State2, from the Color1/Icon1 and
            // Color2/Icon2 pairs. State3 keeps whatever an earlier three-state pass left in it.
            if (Dialog.IndicatorType == IndicatorType.TwoState)
            {
                // The placeholder name appears only once a name field has been chosen in the
                // dialog; otherwise DisplayName is null.
                State1.DisplayName = (Dialog.NameField != null && Dialog.NameField.Field != null ? StringResources.PreviewDisplayName : null);
                State1.Color = Dialog.Color1;
                State1.Icon = Dialog.Icon1;
                state1Widget.LeadingText = Dialog.LeadingText;
                State1.Value = StringResources.PreviewValue;
                state1Widget.TrailingText = Dialog.TrailingText;
                state1Widget.Description = Dialog.Description;

                State2.DisplayName = (Dialog.NameField != null && Dialog.NameField.Field != null ? StringResources.PreviewDisplayName : null);
                State2.Color = Dialog.Color2;
                State2.Icon = Dialog.Icon2;
                state2Widget.LeadingText = Dialog.LeadingText;
                State2.Value = StringResources.PreviewValue;
                state2Widget.TrailingText = Dialog.TrailingText;
                state2Widget.Description = Dialog.Description;
            }
            else
            {
                // In three-state mode the mapping runs in reverse of the numbered settings. State1
                // shows Color3/Icon3, State2 shows the middle pair, and State3 shows Color1/Icon1.
                State1.DisplayName = (Dialog.NameField != null && Dialog.NameField.Field != null ? StringResources.PreviewDisplayName : null);
                State1.Color = Dialog.Color3;
                State1.Icon = Dialog.Icon3;
                state1Widget.LeadingText = Dialog.LeadingText;
                State1.Value = StringResources.PreviewValue;
                state1Widget.TrailingText = Dialog.TrailingText;
                state1Widget.Description = Dialog.Description;

                State2.DisplayName = (Dialog.NameField != null && Dialog.NameField.Field != null ? StringResources.PreviewDisplayName : null);
                State2.Color = Dialog.Color2;
                State2.Icon = Dialog.Icon2;
                state2Widget.LeadingText = Dialog.LeadingText;
                State2.Value = StringResources.PreviewValue;
                state2Widget.TrailingText = Dialog.TrailingText;
                state2Widget.Description = Dialog.Description;

                State3.DisplayName = (Dialog.NameField != null && Dialog.NameField.Field != null ? StringResources.PreviewDisplayName : null);
                State3.Color = Dialog.Color1;
                State3.Icon = Dialog.Icon1;
                state3Widget.LeadingText = Dialog.LeadingText;
                State3.Value = StringResources.PreviewValue;
                state3Widget.TrailingText = Dialog.TrailingText;
                state3Widget.Description = Dialog.Description;
            }
        }
    }
}
