/*
 * Turns one configured query and its feature layer into a SQL where clause. The query's where
 * clause template holds "{index}" placeholders, one for each entry in the query's parameter list.
 * Each placeholder is replaced by a clause built from that parameter. Input parameters take the
 * user's value from a QueryParameterViewModel, made in the constructor for each of them. Date
 * parameters build their own clause from the widget's detected DataSourceType.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.AppCore.Widgets.Dialogs;
using ESRI.ArcGIS.AppCore.Infrastructure.Helpers;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Geometry;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Query
{
	internal class QueryViewModel : ViewModel
	{
		private QueryWidgetViewModel _widget;
		private bool _limitToCurrentExtent;

		public QueryViewModel(QueryWidgetViewModel widget, ESRI.ArcGIS.AppCore.Widgets.Models.Query query,
			FeatureLayer layer)
		{
			_widget = widget;
			Query = query;
			FeatureLayer = layer;

			InputParameterValues = new List<QueryParameterViewModel>();

			// A view model is made only for InputQueryParameter entries, and GetWhereClause finds
			// each one again by reference to its parameter.
			foreach (var parameter in query.Parameters)
			{
				if (parameter is InputQueryParameter)
				{
					var field = FeatureLayer.FindField(parameter.Field);
					InputParameterValues.Add(
						new QueryParameterViewModel((InputQueryParameter)parameter, field, FeatureLayer));
				}
			}
		}

		public ESRI.ArcGIS.AppCore.Widgets.Models.Query Query { get; private set; }
		public FeatureLayer FeatureLayer { get; private set; }

		public IList<QueryParameterViewModel> InputParameterValues { get; private set; }

		public bool HasInputParameters
		{
			get
			{
				if (Query.Parameters != null)
					return Query.Parameters.Count(parameter => parameter is InputQueryParameter) > 0;

				return false;
			}
		}

		public int ResultCount { get; set; }

		public bool LimitToCurrentExtent
		{
			get { return _limitToCurrentExtent; }
			set { SetProperty(ref _limitToCurrentExtent, value, "LimitToCurrentExtent"); }
		}

		public bool ShowResultsOnMap { get; set; }

		/// <summary>
		/// Gets the where clause for this query.
		/// </summary>
		public string GetWhereClause()
		{
			var result = Query.WhereClause;

			// Example: the template "{0} AND {1}" with input NAME like "ab" at index 0 becomes
			// "NAME like '%ab%' AND {1}" before index 1 is handled. Parameters of other types
			// leave paramValue null, and Replace then removes their placeholder.
			for (var index = 0; index < Query.Parameters.Count; index++)
			{
				string paramValue = null;
				var parameter = Query.Parameters[index];

				if (parameter is InputQueryParameter)
				{
					var paramViewModel = InputParameterValues.FirstOrDefault(
						viewModel => viewModel.Parameter == parameter);

					paramValue = GetInputParameterWhereClause(parameter as InputQueryParameter, paramViewModel);
				}
				else if (parameter is DateQueryParameter)
				{
					paramValue = (parameter as DateQueryParameter).GetWhereClause(_widget.DataSourceType);
				}

				result = result.Replace(String.Concat("{", index, "}"), paramValue);
			}

			return result;
		}

		private static string GetInputParameterWhereClause(InputQueryParameter param,
			QueryParameterViewModel paramValue)
		{
			// Starts the clause as "Field Operator ", and the branches below append the value.
			var whereClause = param.Field + " " + param.Operator + " ";

			var pred = paramValue.Predicate;
			var predValue = pred.OriginalValue;
			// In string values each single quote is doubled, and "like" wraps the value in %
			// signs. Example: O'Neil with "like" gives NAME like '%O''Neil%', or N'%O''Neil%' if
			// the value is unicode.
			if (paramValue.Predicate.Field.Type == Field.FieldType.String)
			{
				//If the value is unicode, we have to append an N in front of 
				// the values for like SQL Server too properly query unicode characters.
				var isUnicode = Predicate.IsUnicode(predValue);
				if (param.Operator == "like")
				{
					whereClause += isUnicode
						? "N'%" + predValue.Replace("'", "''") + "%'"
						: "'%" + predValue.Replace("'", "''") + "%'";
				}
				else
				{
					whereClause += isUnicode
						? "N'" + predValue.Replace("'", "''") + "'"
						: "'" + predValue.Replace("'", "''") + "'";
				}
			}
			else if (paramValue.Predicate.Field.Type == Field.FieldType.Date)
			{
				if (paramValue.Predicate.DateValueType == DateValueType.Absolute)
				{
					DateTime date = DateTime.MinValue;
					QueryDateHelper.TryParseValue(predValue, out date);

					// A MinValue result is taken as a failed parse, and the raw text is appended
					// through FormatLiteral instead.
					if (date == DateTime.MinValue)
						whereClause += FormatLiteral(predValue); //just toss in the value we were passed, as a literal.
					else if (!paramValue.Predicate.HasCodedValues)
						whereClause += QueryDateHelper.Format(
							TimeZoneInfo.ConvertTime(date, TimeZoneInfo.Utc),
							paramValue.DataSource);
					else
						whereClause += QueryDateHelper.Format(date, paramValue.DataSource);
				}
				else if (paramValue.Predicate.DateValueType == DateValueType.Relative)
				{
					// Relative dates replace the whole clause, not just append to it, because the
					// helper writes the field and operator itself.
					whereClause = DateQueryParameter.GetWhereClause(
						param.Field,
						param.Operator,
						paramValue.Predicate.RelativeDateType,
						paramValue.Predicate.Value.ToString(),
						paramValue.Predicate.RelativeDateUnit,
						paramValue.DataSource);
				}
			}
			else
				whereClause += FormatLiteral(predValue);

			return whereClause;
		}

		/// <summary>
		/// Null or empty input is returned unchanged. Text that parses as a number in the invariant
		/// culture is returned trimmed and unquoted, so " 42 " becomes "42". Other text is quoted
		/// with its quotes doubled, so abc becomes 'abc'.
		/// </summary>
		private static string FormatLiteral(string value)
		{
			if (string.IsNullOrEmpty(value))
				return value;

			decimal number;
			if (decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				return value.Trim();

			return "'" + value.Replace("'", "''") + "'";
		}
	}
}
