/*
 * Edits a popup's title and description for the feature details configuration dialog, writing each
 * change straight into the dialog's PopupInfo. The description mode is read from the existing
 * Description string: null means attribute list, empty means none, a braced name found in the data
 * source means single field, and anything else is custom text. Setting DescriptionOption,
 * DisplayField or CustomDescription rewrites Description in that same encoding. Every property
 * change this view model raises then makes the dialog call UpdatePopupInfo. The converter below
 * turns each option into a localized label.
 */
using ESRI.ArcGIS.AppCore.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.FeatureDetails.Config
{
    internal class TitleAndDescriptionViewModel : ViewModel
    {
        private readonly FeatureDetailsDialogViewModel _dialog;
        /// <summary>
        /// Static, so a control set through SetWebControl on one instance is the one ResetEditor
        /// refreshes on every instance.
        /// </summary>
        private static WebControl _webControl;
        private FieldInfoViewModel _displayField;
        private string _customDescription;
        private DescriptionOption _descriptionOption;

        public TitleAndDescriptionViewModel(FeatureDetailsDialogViewModel dialog)
        {
            _dialog = dialog;
            // Default selection for single-field mode; an empty field list makes this indexer
            // throw.
            _displayField = _dialog.FieldList.Fields[0];
            DescriptionOptions = new[] { DescriptionOption.AttributeList, DescriptionOption.SingleField, DescriptionOption.Custom, DescriptionOption.None };
            // Null and empty must be told apart first, because they encode attribute list and
            // none.
            if (_dialog.PopupInfo.Description == null)
            {
                DescriptionOption = DescriptionOption.AttributeList;
            }
            else if (_dialog.PopupInfo.Description == "")
            {
                DescriptionOption = DescriptionOption.None;
            }
            else if (ContainsSingleField(_dialog.PopupInfo.Description))
            {
                // If the name exists in the data source but not in Fields, this yields null, and
                // the SingleField branch of the setter then writes an empty Description.
                _displayField = FindField(_dialog.PopupInfo.Description);
                DescriptionOption = DescriptionOption.SingleField;
            }
            else
            {
                _customDescription = _dialog.PopupInfo.Description;
                DescriptionOption = DescriptionOption.Custom;
            }

            // Subscribed only after the initial mode is set, so building the view model does not
            // call UpdatePopupInfo.
            PropertyChanged += TitleAndDescriptionViewModel_PropertyChanged;
        }

        public DescriptionOption[] DescriptionOptions { get; private set; }

        public DescriptionOption DescriptionOption
        {
            get { return _descriptionOption; }
            set
            {
                SetProperty(ref _descriptionOption, value, "DescriptionOption");

                // Maps the chosen mode back to Description; for example, SingleField with field
                // NAME writes "{NAME}".
                switch (_descriptionOption)
                {
                    case DescriptionOption.AttributeList:
                        _dialog.PopupInfo.Description = null;
                        break;
                    case DescriptionOption.SingleField:
                        if (_displayField != null)
                        {
                            _dialog.PopupInfo.Description = "{" + _displayField.Field.Name + "}";
                        } else
                        {
                            _dialog.PopupInfo.Description = "";
                        }
                        break;
                    case DescriptionOption.Custom:
                        // Choosing Custom before any text is typed writes "", which the
                        // constructor would later read back as None.
                        _dialog.PopupInfo.Description = _customDescription ?? "";
                        break;
                    case DescriptionOption.None:
                        _dialog.PopupInfo.Description = "";
                        break;
                }
            }
        }

        private FieldInfoViewModel FindField(string description)
        {
            // Strips the first and last characters, so "{NAME}" becomes "NAME"; the name match
            // below is case-sensitive.
            string fieldname = description.Substring(1, description.Length - 2);
            foreach (var field in Fields)
            {
                if (field.Field.Name == fieldname)
                {
                    return field;
                }
            }

            return null;
        }

        private bool ContainsSingleField(string text)
        {
            // Both braces must be present and the inner text must resolve to a field of the data
            // source; otherwise the text is treated as custom.
            return text.StartsWith("{") && text.EndsWith("}") && _dialog.DataSource.FindField(text.Substring(1, text.Length - 2)) != null;
        }

        public string Title
        {
            get
            {
                return _dialog.PopupInfo.Title;
            }
            set
            {
                _dialog.PopupInfo.Title = value;
                NotifyPropertyChanged(() => Title);
            }
        }

        public bool IsTitleFocused { get; private set; }

        public void InjectField(FieldInfoViewModel field)
        {
            // Appends the field using the localized placeholder format, then flags the title box
            // for focus.
            Title += string.Format(StringResources.FieldInjectText, field.Field.Name);
            IsTitleFocused = true;
            NotifyPropertyChanged(() => IsTitleFocused);
        }

        public ObservableCollection<FieldInfoViewModel> Fields
        {
            get
            {
                return _dialog.FieldList.Fields;
            }
        }

        public FieldInfoViewModel DisplayField
        {
            get
            {
                return _displayField;
            }
            set
            {
                SetProperty(ref _displayField, value, "DisplayField");

                // Clearing the selection leaves Description unchanged.
                if (_displayField != null)
                {
                    _dialog.PopupInfo.Description = "{" + _displayField.Field.Name + "}";
                }
            }
        }

        public string CustomDescription
        {
            get
            {
                return _customDescription;
            }
            set
            {
                // Edits made outside Custom mode are dropped and the stored text keeps its old
                // value.
                if (DescriptionOption != DescriptionOption.Custom)
                {
                    return;
                }

                SetProperty(ref _customDescription, value, "CustomDescription");

                // Null text leaves Description as it was.
                if (_customDescription != null)
                {
                    _dialog.PopupInfo.Description = _customDescription;
                }
            }
        }

        /// <summary>
        /// Sets visibility on each field's FieldInfo directly; nothing here raises a change
        /// notification.
        /// </summary>
        public void ShowAllFields()
        {
            foreach (var field in Fields)
            {
                field.FieldInfo.Visible = true;
            }
        }

        public void HideAllFields()
        {
            foreach (var field in Fields)
            {
                field.FieldInfo.Visible = false;
            }
        }

        /// <summary>
        /// Fires for every property this view model raises, IsTitleFocused included, so any edit
        /// pushes the popup into the dialog.
        /// </summary>
        private void TitleAndDescriptionViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _dialog.UpdatePopupInfo();
        }

        public void ResetEditor()
        {
            // Does nothing until SetWebControl has supplied a control.
            if (_webControl != null)
            {
                _webControl.RefreshCommand.Execute(null);
            }
        }

        public void SetWebControl(WebControl webControl)
        {
            _webControl = webControl;
        }
    }

    /// <summary>
    /// Returns itself from ProvideValue so XAML can use it inline as a markup extension.
    /// </summary>
    internal class DescriptionOptionToStringConverter : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((DescriptionOption)value)
            {
                case DescriptionOption.AttributeList:
                    return StringResources.FieldList;
                case DescriptionOption.Custom:
                    return StringResources.Custom;
                case DescriptionOption.None:
                    return StringResources.None;
                case DescriptionOption.SingleField:
                    return StringResources.SingleField;
                default:
                    // Values outside the four known options show no label.
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Display-only; the selection is bound through the option value, not the label.
            throw new NotSupportedException();
        }
    }
}
