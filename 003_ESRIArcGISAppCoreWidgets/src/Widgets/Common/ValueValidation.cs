using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Resources.Localization;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Common
{
    /// <summary>
    /// A number typed as text in a dialog. Text that parses updates Value and runs the owner's
    /// validator, which may report a further error through SetError.
    /// </summary>
    internal abstract class ValueValidation<T> : ViewModel, IDataErrorInfo
    {
        private readonly Action _validator;
        private T _value;
        private string _valueString;
        private string _parseError;
        private string _error;

        protected ValueValidation(T value, ViewModel owner, Action validator)
        {
            _value = value;
            _valueString = Format(value);
            _validator = validator;
        }

        public T Value
        {
            get { return _value; }
            private set { SetProperty(ref _value, value, "Value"); }
        }

        public string ValueString
        {
            get { return _valueString; }
            set
            {
                _valueString = value;
                T parsed;
                _parseError = Parse(value, out parsed);
                if (_parseError == null)
                {
                    Value = parsed;
                    if (_validator != null)
                        _validator();
                }
                OnPropertyChanged("ValueString");
                OnPropertyChanged("IsValid");
            }
        }

        public bool IsValid { get { return Error == null; } }

        public void SetError(string error)
        {
            _error = error;
            OnPropertyChanged("IsValid");
        }

        public new void NotifyPropertyChanged<TProperty>(Expression<Func<TProperty>> property)
        {
            base.NotifyPropertyChanged(property);
        }

        public string Error { get { return _parseError ?? _error; } }

        public string this[string columnName] { get { return columnName == "ValueString" ? Error : null; } }

        protected abstract string Parse(string text, out T value);

        protected abstract string Format(T value);
    }

    internal class IntegerValidation : ValueValidation<int>
    {
        public IntegerValidation(int value, ViewModel owner, Action validator = null)
            : base(value, owner, validator)
        {
            AllowZero = true;
        }

        public bool AllowZero { get; set; }

        // Negative counts, and zero unless allowed, are rejected.
        protected override string Parse(string text, out int value)
        {
            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out value) || value < 0 || (value == 0 && !AllowZero))
                return StringResources.InvalidIntegerError;
            return null;
        }

        protected override string Format(int value)
        {
            return value.ToString(CultureInfo.CurrentCulture);
        }
    }

    internal class DoubleValidation : ValueValidation<double>
    {
        public DoubleValidation(double value, ViewModel owner, Action validator = null)
            : base(value, owner, validator)
        {
        }

        protected override string Parse(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out value)
                ? null
                : StringResources.InvalidNumberError;
        }

        protected override string Format(double value)
        {
            return value.ToString(CultureInfo.CurrentCulture);
        }
    }
}
