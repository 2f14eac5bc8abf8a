/*
 * Models one field-versus-value condition of a query definition, and AddSimplePredicateDialog is
 * the WPF window that edits it. Setting Field drives most of the state: it clears the operator and
 * value, then looks for a coded-value list in the subtype, the layer's first feature type, the
 * field's own domain or the layer's feature types. After that it rebuilds the operator list and
 * picks a default operator and value. FeatureLayer, and Subtype through the constructor, must be
 * in place before Field is set, because that lookup reads them only at that moment. Setters
 * re-raise the derived Description and IsFullyQualified so bound UI stays current, IDataErrorInfo
 * checks the typed value against the field type, and ExportToQuery writes SQL text or a numbered
 * parameter placeholder into a Query.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Helpers;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.FeatureService;
using ESRI.ArcGIS.Client.Toolkit.DataSources;
using FeatureLayerInfo = ESRI.ArcGIS.Client.FeatureService.FeatureLayerInfo;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// A predicate whose text, completeness and export are recomputed from its parts each time they
    /// are read, instead of being stored.
    /// </summary>
    internal class SimplePredicate : Predicate, IDataErrorInfo
    {
        private Field _field;
        private ExpressionOperator? _fieldOperator;
        /// <summary>
        /// Holds the stored form of the value; for coded-value fields this is the code key, not the
        /// display name that Value returns.
        /// </summary>
        private string _value;
        private DateTime _dateValue;
        private DateValueType _dateValueType;
        private RelativeDateType _relativeDateType;
        private RelativeDateUnit _relativeDateUnit;
        private bool _isInputParameter;
        private string _prompt;
        private string _hint;
        private ObservableCollection<ExpressionOperator> _operators;
        private IDictionary<string, string> _codedValueNames;
        private Field _comparisonField;
        private bool _useComparisonField;
        private string _dataSource;
        private FeatureType _subtype;
        /// <summary>
        /// Starts at today's date at midnight. The Value text this writes is cleared again when
        /// Field is set, and it is restored only for a date field.
        /// </summary>
        public SimplePredicate()
        {
            DateValue = DateTime.Now.Date;
        }

        /// <summary>
        /// A subtype can only be given here; its domains take precedence over the field's own
        /// domain in UpdateFieldDomainValues.
        /// </summary>
        public SimplePredicate(FeatureType subtype)
        {
            Subtype = subtype;
            DateValue = DateTime.Now.Date;
        }

        public override bool IsSimple { get { return true; } }

        public FeatureType Subtype
        {
            get { return _subtype; }
            private set { _subtype = value; }
        }
        public Field Field
        {
            get { return _field; }
            set
            {
                // Assigning the same field again returns early, so the chosen operator and value
                // are not reset.
                if (_field == value) return;
                _field = value;
                UpdateFieldDomainValues();
                NotifyPropertyChanged(() => Field);
            }
        }

        /// <summary>
        /// Resets the operator and value, then rebuilds the coded-value list and the operator list
        /// for the new field. Because FieldOperator is cleared first, UpdateOperators finds no
        /// saved operator and takes the first one in the list.
        /// </summary>
        private void UpdateFieldDomainValues()
        {
            CodedValueNames = null;
            FieldOperator = null;
            Value = null;
            if (Field == null) return;

            // Date fields get the current DateValue as text straight away, so an absolute date
            // condition starts out complete.
            if (IsDateField)
            {
                Value = _dateValue.ToString(CultureInfo.InvariantCulture);
            }
            NotifyPropertyChanged(() => IsDateField);
            NotifyPropertyChanged(() => IsRelativeDateParameter);
            
            IDictionary<string, string> codedValueNames = null;

            Domain domain = null;
            // Subtype domains are consulted first. A subtype Id of int.MinValue with no domain for
            // this field falls back to the domain of the layer's first feature type.
            if (Subtype != null)
            {
                if (Subtype.Domains != null && Subtype.Domains.ContainsKey(Field.Name))
                    domain = Subtype.Domains[Field.Name];
                else if (Subtype.Id.Equals(int.MinValue) && FeatureLayerInfo != null && FeatureLayerInfo.FeatureTypes != null)
                {
                    var subTypes = FeatureLayerInfo.FeatureTypes.FirstOrDefault().Value;
                    domain = subTypes.Domains.ContainsKey(Field.Name) ? subTypes.Domains[Field.Name] : null;
                }
                // A non-coded subtype domain ends the lookup here with no coded values, so the
                // field's own domain is never consulted.
                if (domain != null && !domain.IsCodedValueDomain())
                {
                    UpdateOperators();
                    return;
                }
            }

            // Without a subtype domain, the field's own domain is used only if it is a coded-value
            // domain. Any domain reaching the loop is therefore coded, which the cast relies on.
            domain = (domain==null)? Field.Domain as CodedValueDomain : domain;
            if (domain != null)
            {
                codedValueNames = new Dictionary<string, string>();
                foreach (var codedValueName in ((CodedValueDomain)domain).CodedValues)
                {
                    // Keys are the codes as strings; for example, code 2 named Commercial becomes
                    // "2" -> "Commercial". Dictionary.Add throws if two codes have the same text.
                    codedValueNames.Add(codedValueName.Key.ToString(), codedValueName.Value);
                }
            }
            // For the layer's type-id field, the feature types replace any domain list, and each
            // type's Id text maps to its Name.
            if (IsSubtypeField && FeatureLayerInfo.FeatureTypes != null)
            {
                codedValueNames = new Dictionary<string, string>();
                foreach (var featureType in FeatureLayerInfo.FeatureTypes.Values)
                {
                    codedValueNames.Add(featureType.Id.ToString(), featureType.Name);
                }
            }

            // Coded values are published before the operators are rebuilt, because
            // GetFieldOperators is passed HasCodedValues, which narrows the list to Equal and
            // NotEqual plus the blank tests.
            CodedValueNames = codedValueNames;
            UpdateOperators();
            // With coded values, the first entry's name is assigned, and the Value setter maps it
            // back to its key for storage.
            Value = CodedValueNames == null ? Value : CodedValueNames.FirstOrDefault().Value;
        }

        /// <summary>
        /// Rebuilds the operator list for the current field, coded-value state and date mode. It
        /// keeps the current operator if the new list still contains it and otherwise takes the
        /// first entry. For example, switching a date field from absolute to relative drops Equal,
        /// so a selected Equal becomes GreaterThan.
        /// </summary>
        private void UpdateOperators()
        {
            // Raised here as well because callers such as UseComparisonField change one of the
            // inputs of IsRelativeDateParameter.
            NotifyPropertyChanged(() => IsRelativeDateParameter);
            var savedFieldOperator = FieldOperator;
            Operators = GetFieldOperators(_field, HasCodedValues, IsRelativeDateParameter);
            
            if (Operators != null && Operators.Count > 0)
            {
                if (savedFieldOperator.HasValue && Operators.Contains(savedFieldOperator.Value))
                {
                    FieldOperator = savedFieldOperator.Value;
                }
                else
                {
                    FieldOperator = Operators[0];
                }
            }
            else
            {
                // GetFieldOperators returns null only for a missing field, so this branch runs
                // only when Field is null.
                FieldOperator = null;
            }
        }
        public bool HasCodedValues { get { return CodedValueNames != null; } }

        public ExpressionOperator? FieldOperator
        {
            get { return _fieldOperator; }
            set
            {
                // Nothing else runs when SetProperty reports that the operator is unchanged.
                if (!SetProperty(ref _fieldOperator, value, "FieldOperator")) return;
                // The blank tests take no value, so the value is dropped and the condition stops
                // being an input parameter. For other operators an empty value is refilled with
                // the first coded name, or with the DateValue text for an absolute date, so
                // switching back from IsBlank restores a usable value.
                if (_fieldOperator == ExpressionOperator.IsBlank ||
                    _fieldOperator == ExpressionOperator.IsNotBlank)
                {
                    Value = null;
                    IsInputParameter = false;
                }
                else if (HasCodedValues && Value == null) Value = CodedValueNames.FirstOrDefault().Value;
                else if (Value == null && IsDateField && DateValueType == DateValueType.Absolute) Value = DateValue.ToString(CultureInfo.InvariantCulture);

                NotifyPropertyChanged(() => Description);
                NotifyPropertyChanged(() => IsFullyQualified);
                NotifyPropertyChanged(() => AcceptsValue);
            }
        }
        /// <summary>
        /// True also when no operator is chosen, because a null operator is equal to neither blank
        /// test.
        /// </summary>
        public bool AcceptsValue
        {
            get
            {
                return FieldOperator != ExpressionOperator.IsBlank &&
                       FieldOperator != ExpressionOperator.IsNotBlank;
            }
        }
        public string Value
        {
            get
            {
                // return the coded value name if the stored value is a coded value
                if (String.IsNullOrEmpty(OriginalValue) ||
                    CodedValueNames == null ||
                    !CodedValueNames.ContainsKey(OriginalValue))
                {
                    // Empty values, and text that is not a known code, are returned exactly as
                    // stored.
                    return OriginalValue;
                }

                return CodedValueNames[OriginalValue];
            }
            set
            {
                var valueToSet = value;
                if (CodedValueNames != null)
                {
                    // Display names are matched case-insensitively and replaced by their code key;
                    // for example, "commercial" is stored as "2". Text that matches no name is
                    // kept unchanged, because the default KeyValuePair has a null Key.
                    var keyValuePair = CodedValueNames.FirstOrDefault(codeValue => string.Compare(codeValue.Value, value, true) == 0);
                    valueToSet = keyValuePair.Key != null ? keyValuePair.Key : valueToSet;
                }
                // Description, IsFullyQualified and OriginalValue are re-raised only when the
                // stored text actually changed.
                if (!SetProperty(ref _value, valueToSet, "Value")) return;

                NotifyPropertyChanged(() => Description);
                NotifyPropertyChanged(() => IsFullyQualified);
                NotifyPropertyChanged(() => OriginalValue);
            }
        }

        public string OriginalValue { get { return _value; } }

        /// <summary>
        /// UseComparisonField and IsInputParameter exclude each other. Turning either one on turns
        /// the other off, and turning one off leaves the other alone.
        /// </summary>
        public bool UseComparisonField
        {
            get { return _useComparisonField; }
            set
            {
                if (!SetProperty(ref _useComparisonField, value, "UseComparisonField")) return;
                if (value)
                {
                    IsInputParameter = false;
                }
                // Only date fields need new operators, because comparing with a field switches off
                // relative-date mode and so brings back Equal and NotEqual.
                if (IsDateField) UpdateOperators();
                NotifyPropertyChanged(() => IsFullyQualified);
            }
        }
        public Field ComparisonField 
        {
            get { return _comparisonField; }
            set
            {
                if (SetProperty(ref _comparisonField, value, "ComparisonField"))
                {
                    NotifyPropertyChanged(() => IsFullyQualified);
                }
            }
        }
        public DateTime DateValue
        {
            get { return _dateValue; }
            set
            {
                if (!SetProperty(ref _dateValue, value, "DateValue")) return;
                // Each date change is mirrored into Value as invariant-culture text, so the stored
                // value parses the same on any locale; this happens even for non-date fields.
                Value = _dateValue.ToString(CultureInfo.InvariantCulture);
            }
        }
        public DateValueType DateValueType
        {
            get { return _dateValueType; }
            set
            {
                if (!SetProperty(ref _dateValueType, value, "DateValueType")) return;
                if (IsDateField)
                {
                    NotifyPropertyChanged(() => IsRelativeDateParameter);
                    UpdateOperators();
                    // For a date field, Absolute restores the DateValue text. Relative, and any
                    // change on a non-date field, clear Value, since a relative date expects a
                    // number typed by the user.
                    if (_dateValueType == DateValueType.Absolute)
                    {
                        Value = _dateValue.ToString(CultureInfo.InvariantCulture);
                        return;
                    }
                }
                Value = null;
            }
        }
        public RelativeDateType RelativeDateType
        {
            get { return _relativeDateType; }
            set
            {
                SetProperty(ref _relativeDateType, value, "RelativeDateType");
            }
        }
        public RelativeDateUnit RelativeDateUnit
        {
            get { return _relativeDateUnit; }
            set
            {
                SetProperty(ref _relativeDateUnit, value, "RelativeDateUnit");
            }
        }
        public string DataSource
        {
            get { return _dataSource; }
            set
            {
                SetProperty(ref _dataSource, value, "DataSource");
            }
        }
        public IDictionary<string, string> CodedValueNames
        {
            get { return _codedValueNames; }
            private set
            {
                // HasCodedValues is derived from this dictionary, so it is re-raised even when
                // SetProperty reports no change.
                SetProperty(ref _codedValueNames, value, "CodedValueNames");
                NotifyPropertyChanged(() => HasCodedValues);
            }
        }
        public bool IsInputParameter
        {
            get { return _isInputParameter; }
            set
            {
                // Only turning this on has a side effect: comparison-field mode is switched off.
                if (SetProperty(ref _isInputParameter, value, "IsInputParameter") && value)
                {
                    UseComparisonField = false;
                }
            }
        }
        public bool IsDateField
        {
            get { return Field != null && Field.Type == Field.FieldType.Date; }
        }
        public bool IsRelativeDateParameter
        {
            get
            {
                // Relative-date mode counts only for a date field compared with a typed value, not
                // with another field.
                return Field != null && Field.Type == Field.FieldType.Date && DateValueType == DateValueType.Relative && !UseComparisonField;
            }
        }
        public string Prompt
        {
            get { return _prompt; }
            set
            {
                SetProperty(ref _prompt, value, "Prompt");
            }
        }
        public string Hint
        {
            get { return _hint; }
            set
            {
                SetProperty(ref _hint, value, "Hint");
            }
        }
        public ObservableCollection<ExpressionOperator> Operators
        {
            get { return _operators; }
            private set
            {
                SetProperty(ref _operators, value, "Operators");
            }

        }
        public string Description
        {
            get
            {
                // Null until IsFullyQualified holds, so an incomplete condition has no description
                // text.
                if (!IsFullyQualified) return null;
                // A comparison field's display name stands in for the value, except for the blank
                // tests, which have no right-hand side.
                var comparisonValue = UseComparisonField &&
                                      FieldOperator != ExpressionOperator.IsBlank &&
                                      FieldOperator != ExpressionOperator.IsNotBlank
                    ? ComparisonField.GetDisplayName()
                    : Value;
                if (IsInputParameter)
                {
                    // For a relative date the value is wrapped between the converted
                    // RelativeDateType and the converted RelativeDateUnit, so the number reads as
                    // an amount of time.
                    if (IsRelativeDateParameter && FieldOperator != ExpressionOperator.IsBlank && FieldOperator != ExpressionOperator.IsNotBlank)
                        comparisonValue = string.Format("{0} {1} {2}", RelativeDateTypeToStringConverter.Convert(RelativeDateType), comparisonValue, RelativeDateUnitToStringConverter.Convert(RelativeDateUnit));
                    return string.Format(Resources.Localization.StringResources.ParameterPredicateDescriptionFormat, Field.GetDisplayName(), ExpressionOperatorToString(), comparisonValue);
                }
                if (IsRelativeDateParameter && FieldOperator != ExpressionOperator.IsBlank && FieldOperator != ExpressionOperator.IsNotBlank )
                {
                    return string.Format("{0} {1} {2} {3} {4}", Field.GetDisplayName(), ExpressionOperatorToString(), RelativeDateTypeToStringConverter.Convert(RelativeDateType), comparisonValue, RelativeDateUnitToStringConverter.Convert(RelativeDateUnit));
                }
                // Absolute dates, comparison-field conditions and blank tests all end up in the
                // plain localized format.
                return string.Format(Resources.Localization.StringResources.PredicateDescriptionFormat, Field.GetDisplayName(), ExpressionOperatorToString(), comparisonValue);
            }
        }

        /// <summary>
        /// Chooses the operator wording by field kind: plain for non-date fields, date wording for
        /// absolute dates and for dates compared with a field, and past or future wording for
        /// relative dates. FieldOperator.Value is read without a null check; Description only calls
        /// this after IsFullyQualified has confirmed that an operator is set.
        /// </summary>
        private string ExpressionOperatorToString()
        {
            if (!IsDateField)
            {
                return ExpressionOperatorToStringConverter.Convert(FieldOperator.Value);
            }
            if ( DateValueType == DateValueType.Absolute || !IsRelativeDateParameter)
            {
                return ExpressionOperatorToDateStringConverter.ConvertDate(FieldOperator.Value);
            }
            if (RelativeDateType == RelativeDateType.Past)
            {
                return ExpressionOperatorToRelativeDatePastStringConverter.ConvertRelativeDate(FieldOperator.Value);
            }
            return ExpressionOperatorToRelativeDateFutureStringConverter.ConvertRelativeDate(FieldOperator.Value);
        }
        /// <summary>
        /// Must be assigned before Field, because the subtype-field test and the fallback subtype
        /// domain read its LayerInfo at the moment the field is set.
        /// </summary>
        public FeatureLayer FeatureLayer { get; set; }

        public override void ExportToQuery(Models.Query query)
        {
            // Incomplete conditions add nothing, so the where clause is left as it was.
            if (!IsFullyQualified) return;
            if (IsInputParameter || IsRelativeDateParameter)
            {
                // Input and relative-date conditions become a placeholder numbered by the
                // parameter's index. Blank tests skip this and are written inline.
                if (FieldOperator != ExpressionOperator.IsBlank && FieldOperator != ExpressionOperator.IsNotBlank)
                {
                    // The placeholder is written before the Add, so with two parameters already
                    // present it reads {2} and the new parameter lands at index 2.
                    query.WhereClause += "{" + query.Parameters.Count.ToString(CultureInfo.InvariantCulture) + "}";
                    query.Parameters.Add(ExportToQueryParameter());
                    return;
                }
            }
            // The inline form is the field name, the operator's SQL text from GetSqlString and a
            // space, followed by the right-hand side.
            query.WhereClause += Field.Name + " " + GetSqlString(FieldOperator.Value) + " ";
            if (UseComparisonField)
            {
                // A field-to-field comparison writes the other field's name without quotes.
                query.WhereClause += ComparisonField.Name;
                return;
            }
            var value = Value;
            if (Value != null)
            {
                // The raw stored value, not the display name, is converted to invariant text for
                // the field's type.
                value = QueryAttributeHelper.ConvertAttributeValueToInvariantString(OriginalValue, Field);
            }
            switch (Field.Type)
            {
                case Field.FieldType.Date:
                    DateTime date;
                    QueryDateHelper.TryParseValue(value, out date);
                    // If parsing fails, the date stays DateTime.MinValue and the text is written
                    // as it is.
                    if (date == DateTime.MinValue)
                    {
                        query.WhereClause += value;
                    }
                    else
                    {
						// Dates without coded values are converted to UTC before QueryDateHelper
						// formats them for the data source; an unspecified kind is treated as
						// local time by ConvertTime. Coded dates are formatted unchanged.
						if (!HasCodedValues)
						{
							query.WhereClause += QueryDateHelper.Format(TimeZoneInfo.ConvertTime(date, TimeZoneInfo.Utc), _dataSource);
						}
						else
						{
							query.WhereClause += QueryDateHelper.Format(date, _dataSource);
						}
					}
                    break;
                case Field.FieldType.String:
                    var isUnicode = IsUnicode(value);
                    // Each quote in a string value is doubled, so O'Hara becomes 'O''Hara'. Like
                    // wraps the value in % wildcards, IsUnicode adds the N prefix, and blank tests
                    // write nothing after the operator.
                    if (FieldOperator != ExpressionOperator.IsNotBlank && FieldOperator != ExpressionOperator.IsBlank)
                        query.WhereClause += FieldOperator == ExpressionOperator.Like ?
                            (isUnicode ? "N'%" + value.Replace("'", "''") + "%'" : "'%" + value.Replace("'", "''") + "%'") :
                            (isUnicode ? "N'" + value.Replace("'", "''") + "'" : "'" + value.Replace("'", "''") + "'");
                    break;
                default:
                    // Numbers and other types are appended bare; a null value appends nothing.
                    query.WhereClause += value;
                    break;
            }
        }

        /// <summary>
        /// Null when no layer is set, which switches off the subtype-field test and the fallback
        /// feature-type domain.
        /// </summary>
        private FeatureLayerInfo FeatureLayerInfo
        {
            get
            {
                if (FeatureLayer == null) return null;
                return FeatureLayer.LayerInfo;
            }
        }
        public bool IsSubtypeField
        {
            get { return Field != null && FeatureLayerInfo != null && Field.Name == FeatureLayerInfo.TypeIdField; }
        }

        /// <summary>
        /// Complete means a field and an operator plus one of these: a comparison field in that
        /// mode, a blank test, or a non-empty stored value. Validation errors do not count here;
        /// ValueHasErrors reports them separately.
        /// </summary>
        public bool IsFullyQualified
        {
            get
            {
                if (Field == null || FieldOperator == null) return false;
                if (UseComparisonField) return ComparisonField != null;

                return
                    (FieldOperator == ExpressionOperator.IsBlank || FieldOperator == ExpressionOperator.IsNotBlank) ||
                    !String.IsNullOrEmpty(OriginalValue);
            }
        }

        public SimplePredicate Clone()
        {
            // MemberwiseClone makes a shallow copy, so the copy shares Field, the Operators
            // collection and the coded-value dictionary with the source.
            // ClearPropertyChangedListeners is then called on the copy alone.
            var clone = MemberwiseClone() as SimplePredicate;
            clone.ClearPropertyChangedListeners();
            return clone;
        }

        public bool ValueHasErrors
        {
            get
            {
                // Asks the IDataErrorInfo indexer about "Value"; any message at all counts as an
                // error.
                return this["Value"] != null;
            }
        }

        /// <summary>
        /// Builds the parameter that ExportToQuery places behind a placeholder. Input parameters
        /// carry a default value plus the prompt, hint and date settings. A relative date that is
        /// not an input becomes a DateQueryParameter, and anything else yields null.
        /// </summary>
        QueryParameter ExportToQueryParameter()
        {
            var value = OriginalValue;
            if (IsInputParameter)
            {
                if (Field.Type == Field.FieldType.Date && DateValueType == DateValueType.Absolute)
                {
                    DateTime dateValue;
                    // The stored text is tried with QueryDateHelper first and then with
                    // DateTime.Parse in the current culture. An unspecified kind is taken as local
                    // time before DateTimeFormatConverter.ConvertBack.
                    if (!QueryDateHelper.TryParseValue(value, out dateValue))
                        dateValue = DateTime.Parse(value);
                    if (dateValue.Kind == DateTimeKind.Unspecified)
                    {
                        dateValue = DateTime.SpecifyKind(dateValue, DateTimeKind.Local);
                    }
                    value = DateTimeFormatConverter.ConvertBack(dateValue).ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    value = QueryAttributeHelper.ConvertAttributeValueFromInvariantString(OriginalValue, Field);
                }
                // SubtypeId stays null when there is no subtype or when its Id is int.MinValue.
                return new InputQueryParameter
                {
                    DefaultValue = value,
                    Field = Field.Name,
                    Operator = FieldOperator.HasValue ? GetSqlString(FieldOperator.Value) : null,
                    Prompt = Prompt,
                    HelpTip = Hint,
                    DateValueType = DateValueType,
                    RelativeDateType = RelativeDateType,
                    RelativeDateUnit = RelativeDateUnit,
                    SubtypeId = Subtype!=null && !Subtype.Id.Equals(int.MinValue)? Subtype.Id.ToString():null
                };
            }
            if (!IsRelativeDateParameter)
                return null;
            return new DateQueryParameter
            {
                Field = Field.Name,
                Operator = FieldOperator.HasValue ? GetSqlString(FieldOperator.Value) : null,
                Type = RelativeDateType,
                RelativeValue = QueryAttributeHelper.ConvertAttributeValueFromInvariantString(OriginalValue, Field),
                RelativeUnit = RelativeDateUnit
            };
        }

        /// <summary>
        /// Returns null only for a null field. Coded values allow only Equal and NotEqual;
        /// otherwise the field type decides, and relative dates drop Equal and NotEqual. IsBlank
        /// and IsNotBlank always close the list, so an unlisted type gets just those two and the
        /// list is never empty for a field.
        /// </summary>
        private static ObservableCollection<ExpressionOperator> GetFieldOperators(Field field,
            bool hasCodedValues, bool isRelativeDate)
        {
            if (field == null) return null;


            var ret = new ObservableCollection<ExpressionOperator>();
            if (hasCodedValues)
            {
                ret.Add(ExpressionOperator.Equal);
                ret.Add(ExpressionOperator.NotEqual);
            }
            else
            {
                switch (field.Type)
                {
                    case Field.FieldType.SmallInteger:
                    case Field.FieldType.Integer:
                    case Field.FieldType.Double:
                    case Field.FieldType.Single:
                    case Field.FieldType.OID:
                        ret.Add(ExpressionOperator.Equal);
                        ret.Add(ExpressionOperator.GreaterThan);
                        ret.Add(ExpressionOperator.GreaterThanOrEqual);
                        ret.Add(ExpressionOperator.LessThan);
                        ret.Add(ExpressionOperator.LessThanOrEqual);
                        ret.Add(ExpressionOperator.NotEqual);
                        break;
                    case Field.FieldType.Date:
                        if (!isRelativeDate)
                        {
                            ret.Add(ExpressionOperator.Equal);
                            ret.Add(ExpressionOperator.NotEqual);
                        }
                        ret.Add(ExpressionOperator.GreaterThan);
                        ret.Add(ExpressionOperator.GreaterThanOrEqual);
                        ret.Add(ExpressionOperator.LessThan);
                        ret.Add(ExpressionOperator.LessThanOrEqual);
                        break;
                    case Field.FieldType.GUID:
                    case Field.FieldType.GlobalID:
                        ret.Add(ExpressionOperator.Equal);
                        ret.Add(ExpressionOperator.NotEqual);
                        break;
                    case Field.FieldType.String:
                        ret.Add(ExpressionOperator.Like);
                        ret.Add(ExpressionOperator.Equal);
                        ret.Add(ExpressionOperator.NotEqual);
                        break;
                }
            }
            ret.Add(ExpressionOperator.IsBlank);
            ret.Add(ExpressionOperator.IsNotBlank);
            return ret;
        }

        #region IDataErrorInfo Members

        /// <summary>
        /// There is no object-level error; validation runs per property through the indexer.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// Validates only the Value column, against the stored text. A missing field, coded values
        /// and empty text all pass.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName != "Value") return null;
                if (Field == null || HasCodedValues || string.IsNullOrEmpty(OriginalValue))
                    return null;

                switch (Field.Type)
                {
                    case Field.FieldType.String:
                        // A Length of zero or less means no length limit is checked.
                        if (Field.Length > 0 && OriginalValue.Length > Field.Length)
                        {
                            return string.Format(Resources.Localization.StringResources.StringLengthError, Field.Length);
                        }
                        break;
                    case Field.FieldType.Integer:
                        var integerResult = 0;
                        // Parsing uses the current culture, so "12.5" fails here.
                        if (!Int32.TryParse(OriginalValue, out integerResult))
                        {
                            return Resources.Localization.StringResources.InvalidIntegerError;
                        }
                        break;
                    case Field.FieldType.SmallInteger:
                        short shortIntegerResult = 0;
                        if (!Int16.TryParse(OriginalValue, out shortIntegerResult))
                        {
                            return Resources.Localization.StringResources.InvalidShortIntegerError;
                        }
                        break;
                    case Field.FieldType.Double:
                        double numberResult = 0.0;
                        if (!Double.TryParse(OriginalValue, out numberResult))
                        {
                            return Resources.Localization.StringResources.InvalidNumberError;
                        }
                        break;
                    case Field.FieldType.Date:
                        // Relative dates need a number, so 3 passes and "three" fails, while
                        // absolute dates must parse with QueryDateHelper. numberResult is the
                        // variable declared in the Double case, which C# scopes to the whole
                        // switch.
                        if (DateValueType == DateValueType.Relative)
                        {
                            if (!double.TryParse(OriginalValue, out numberResult))
                                return Resources.Localization.StringResources.InvalidNumberError;
                        }
                        DateTime dateResult;
                        if (DateValueType == DateValueType.Absolute && !QueryDateHelper.TryParseValue(OriginalValue, out dateResult))
                        {
                            return Resources.Localization.StringResources.InvalidDateError;
                        }
                        break;
                    // Other types, including OID, Single and GUID, are not checked.
                    default:
                        break;
                }

                return null;
            }
        }

        #endregion
    }
}

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// Builds one condition (a SimplePredicate, its DataContext) for the query definition dialog,
    /// which shows this window itself and adds the condition once it returns true.
    /// </summary>
    internal partial class AddSimplePredicateDialog
    {
        public AddSimplePredicateDialog()
        {
            InitializeComponent();
        }

        // A condition can be asked for when the query run only where the query allows parameters.
        public bool AllowParameters
        {
            // Collapsed rather than Hidden, so the input-parameter box takes no layout space when
            // parameters are off.
            set { InputParameterBox.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
