/*
 * Turns one input query parameter into a view model around a SimplePredicate built from the
 * parameter, its field and its layer. The predicate is seeded with the parameter's default value.
 * For date fields with absolute values, a numeric default is first converted to a date. DateValue
 * and Predicate.Value stay in step both ways. Writing DateValue formats the date into the
 * predicate with the change handler detached. A Value change made elsewhere is parsed back into
 * the date's backing field and announced.
 */
namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Query
{
    using AppCore.Infrastructure;
    using AppCore.Infrastructure.Framework;
    using AppCore.Widgets.Dialogs;
    using AppCore.Widgets.Models;
    using ESRI.ArcGIS.Client;
    using ESRI.ArcGIS.Client.FeatureService;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;

    class QueryParameterViewModel : ESRI.ArcGIS.AppCore.Infrastructure.Framework.ViewModel
    {
        #region Private Members
        private readonly InputQueryParameter _parameter;
        private DateTime _dateValue;
        private bool _isHidden;
        #endregion

        #region Constructors
        public QueryParameterViewModel(InputQueryParameter parameter, Field field, FeatureLayer layer)
        {
            _parameter = parameter;
            // At this point Predicate is still null, so the setter only stores the current time
            // and skips syncing into the predicate.
            DateValue = DateTime.Now;
            // GetSubtype runs before the initializer, so it sees only the constructor arguments.
            Predicate = new SimplePredicate(GetSubtype(parameter.SubtypeId, field, layer))
            {
                FeatureLayer = layer,
                Field = field,
                FieldOperator = Dialogs.Predicate.GetExpressionOperatorFromString(parameter.Operator),
                DateValueType = parameter.DateValueType,
                RelativeDateType = parameter.RelativeDateType,
                RelativeDateUnit = parameter.RelativeDateUnit
            };
            // handle numeric default dates
            if (field.Type == Field.FieldType.Date && parameter.DateValueType == DateValueType.Absolute)
            {
                // The handler is attached here, and the DateValue setter re-attaches it after each
                // write.
                Predicate.PropertyChanged += Predicate_PropertyChanged;
                // MinValue marks "no usable numeric default" for the check below.
                var dateVal = DateTime.MinValue;
                try
                {
                    // Parsing with the invariant culture reads "1.5" with a dot on every machine.
                    // Non-numeric or null text throws, the empty catch swallows the exception, and
                    // dateVal stays MinValue.
                    var temp = double.Parse(parameter.DefaultValue, System.Globalization.CultureInfo.InvariantCulture);
                    dateVal = ESRI.ArcGIS.AppCore.Infrastructure.Common.DateTimeFormatConverter.Convert(temp);
                }
                catch {}
                if (dateVal != DateTime.MinValue)
                {
                    // Coded-value predicates take the date as text; the others take it through
                    // DateValue.
                    if (Predicate.HasCodedValues)
                        Predicate.Value = dateVal.ToString();
                    else
                        Predicate.DateValue = dateVal;
                    // Returning here keeps the raw numeric default below from overwriting the
                    // converted date.
                    return;
                }
            }
            // This covers non-date fields, relative dates and defaults that failed to convert; for
            // example, "abc" stays the value as-is.
            Predicate.Value = parameter.DefaultValue;
        }

        private FeatureType GetSubtype(string subtypeId, Field field, FeatureLayer layer)
        {
            // Without layer info or with no feature types, there is no subtype to apply.
            if (layer.LayerInfo == null || layer.LayerInfo.FeatureTypes == null || layer.LayerInfo.FeatureTypes.Count < 1)
                return null;
            if (string.IsNullOrEmpty(subtypeId))
            {
                // Count is at least 1 here, so the first dictionary entry exists. Only that entry
                // is checked, and it is used only if it has a domain for this field.
                var subtype = layer.LayerInfo.FeatureTypes.FirstOrDefault().Value;
                return subtype.Domains.ContainsKey(field.Name) ? subtype : null;
            }
            // The id text is converted to each subtype Id's own type first, because a boxed int 1
            // never equals the string "1". Text that cannot be converted, such as "a" against an
            // integer Id, throws. No match yields null.
            return layer.LayerInfo.FeatureTypes.Values.FirstOrDefault(subtype => subtype.Id.Equals(Convert.ChangeType(subtypeId, subtype.Id.GetType())));
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the Input Query Parameter Model
        /// </summary>
        public InputQueryParameter Parameter { get { return _parameter; } }

        /// <summary>
        /// Gets the query predicate
        /// </summary>
        public SimplePredicate Predicate { get; private set; }

        /// <summary>
        /// Gets or sets the query data source
        /// </summary>
        public string DataSource { get { return Predicate.DataSource; } set { Predicate.DataSource = value; } }

        /// <summary>
        /// Gets or sets the date value for the parameter
        /// </summary>
        public DateTime DateValue
        {
            get { return _dateValue; }
            set
            {
                if (SetProperty(ref _dateValue, value) && Predicate != null)
                {
                    // Detaching stops the handler from re-parsing the value just written and
                    // raising DateValue again.
                    Predicate.PropertyChanged -= Predicate_PropertyChanged;
                    // Any single quotes in the formatted date are removed before it is stored as
                    // the predicate value.
                    Predicate.Value = ESRI.ArcGIS.AppCore.Infrastructure.Helpers.QueryDateHelper.Format(_dateValue, DataSource).Replace("'", string.Empty);
                    Predicate.PropertyChanged += Predicate_PropertyChanged;
                }
            }
        }

        void Predicate_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to Value affect the date; other predicate properties are ignored.
            if (!e.PropertyNameIs(() => Predicate.Value)) 
                return;
            // The backing field is written directly, bypassing the setter, so the value is not
            // formatted back into the predicate. The parse result is not checked.
            ESRI.ArcGIS.AppCore.Infrastructure.Helpers.QueryDateHelper.TryParseValue(Predicate.Value, out _dateValue);
            // The notification is raised by hand because the setter was skipped.
            NotifyPropertyChanged(() => DateValue);
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether this instance is hidden
        /// </summary>
        public bool IsHidden
        {
            get { return _isHidden; }
            set { SetProperty(ref _isHidden, value); }
        }
        #endregion
    }
}
