/*
 * Parameter kinds for saved queries, stored as data contracts with a "type" string that names the
 * kind. InputQueryParameter holds what the user is asked for. DateQueryParameter turns a relative
 * amount of time into an absolute UTC date and builds a where-clause predicate from it, leaving
 * the date's text form to QueryDateHelper and the data source.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using ESRI.ArcGIS.AppCore.Infrastructure.Helpers;
using ESRI.ArcGIS.AppCore.Widgets.Models;

namespace ESRI.ArcGIS.AppCore.Widgets
{
    /// <summary>
    /// A predicate of a saved query whose value is filled in when the query runs; the where clause
    /// holds "{i}" in its place.
    /// </summary>
    [DataContract]
    [KnownType(typeof(InputQueryParameter))]
    [KnownType(typeof(DateQueryParameter))]
    internal abstract class QueryParameter
    {
        // The json "type" names the kind of parameter.
        [DataMember(Name = "type")]
        private string Kind { get; set; }

        /// <summary>
        /// Each subclass passes a kind that matches its DataContract name. When data is read, the
        /// serializer does not run constructors, so Kind then comes from the data.
        /// </summary>
        protected QueryParameter(string kind)
        {
            Kind = kind;
        }

        [DataMember(Name = "field")]
        public string Field { get; set; }

        [DataMember(Name = "operator")]
        public string Operator { get; set; }
    }

    /// <summary>
    /// A value the user is prompted for.
    /// </summary>
    [DataContract(Name = "inputParameter")]
    internal class InputQueryParameter : QueryParameter
    {
        public InputQueryParameter()
            : base("inputParameter")
        {
        }

        [DataMember(Name = "defaultValue")]
        public string DefaultValue { get; set; }

        [DataMember(Name = "prompt")]
        public string Prompt { get; set; }

        [DataMember(Name = "helpTip")]
        public string HelpTip { get; set; }

        [DataMember(Name = "dateValueType")]
        public DateValueType DateValueType { get; set; }

        [DataMember(Name = "relativeDateType")]
        public RelativeDateType RelativeDateType { get; set; }

        [DataMember(Name = "relativeDateUnit")]
        public RelativeDateUnit RelativeDateUnit { get; set; }

        [DataMember(Name = "subtypeId")]
        public string SubtypeId { get; set; }
    }

    /// <summary>
    /// A date relative to the time the query runs, e.g. the past 3 days.
    /// </summary>
    [DataContract(Name = "dateParameter")]
    internal class DateQueryParameter : QueryParameter
    {
        public DateQueryParameter()
            : base("dateParameter")
        {
        }

        /// <summary>
        /// Saved as "relativeType", which keeps it apart from the base class's "type" member.
        /// </summary>
        [DataMember(Name = "relativeType")]
        public RelativeDateType Type { get; set; }

        [DataMember(Name = "relativeValue")]
        public string RelativeValue { get; set; }

        [DataMember(Name = "relativeUnit")]
        public RelativeDateUnit RelativeUnit { get; set; }

        public string GetWhereClause(string dataSource)
        {
            // Uses this parameter's own field, operator and relative settings with the given data
            // source.
            return GetWhereClause(Field, Operator, Type, RelativeValue, RelativeUnit, dataSource);
        }

        public static string GetWhereClause(string field, string op, RelativeDateType type, string value,
            RelativeDateUnit unit, string dataSource)
        {
            // Parsed with the invariant culture, so "1.5" works on any machine, while "1,5" throws
            // FormatException and null throws as well.
            var amount = double.Parse(value, CultureInfo.InvariantCulture);
            // Past makes the amount negative: "3" past days gives now minus 3 days. Any other type
            // counts forward from now.
            if (type == RelativeDateType.Past)
                amount = -amount;
            var now = DateTime.UtcNow;
            DateTime date;
            switch (unit)
            {
                case RelativeDateUnit.Minutes:
                    date = now.AddMinutes(amount);
                    break;
                case RelativeDateUnit.Hours:
                    date = now.AddHours(amount);
                    break;
                case RelativeDateUnit.Days:
                    date = now.AddDays(amount);
                    break;
                case RelativeDateUnit.Weeks:
                    // Each week counts as 7 days, so 2 weeks adds 14 days.
                    date = now.AddDays(amount * 7);
                    break;
                case RelativeDateUnit.Months:
                    // Months and years take whole numbers only. The cast drops the fraction, so
                    // 1.5 counts as 1 and -1.5 counts as -1.
                    date = now.AddMonths((int)amount);
                    break;
                // Covers Years and any unit not listed above.
                default:
                    date = now.AddYears((int)amount);
                    break;
            }
            // Field, operator and formatted date are joined by single spaces.
            return field + " " + op + " " + QueryDateHelper.Format(date, dataSource);
        }
    }
}
