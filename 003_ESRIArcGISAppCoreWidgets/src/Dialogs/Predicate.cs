using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using ESRI.ArcGIS.AppCore.Infrastructure;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Infrastructure.Helpers;
using ESRI.ArcGIS.AppCore.Widgets.Models;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.FeatureService;
using ESRI.ArcGIS.Client.Geometry;
using DateValueType = ESRI.ArcGIS.AppCore.Widgets.Models.DateValueType;

namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{    
    #region Predicate classes

    /// <summary>
    /// Base class for query predicates.
    /// </summary>
    internal abstract class Predicate : Observable
    {
        // properties
        private LogicalOperator? _predicateConnector;
        
        /// <summary>
        /// Gets or sets the logical connector of this predicate.
        /// </summary>
        public LogicalOperator? PredicateConnector
        {
            get { return _predicateConnector; }
            set { SetProperty(ref _predicateConnector, value); }
        }

        /// <summary>
        /// Gets whether this predicate tests a single criteria.
        /// </summary>
        public abstract bool IsSimple { get; }

        /// <summary>
        /// Exports this predicate to the specified query.
        /// </summary>
        /// <param name="query">The query to which to export this predicate.</param>
        public abstract void ExportToQuery(Models.Query query);

        /// <summary>
        /// Returns a text value for the specified comparison operator.
        /// </summary>
        /// <param name="expressionOperator">The expression operator for which to return a text value.</param>
        /// <returns>A text representation of the specified comparison operator.</returns>
        public static string GetSqlString(ExpressionOperator expressionOperator)
        {
            // Operators that are not listed here give null rather than an exception, so a caller
            // building SQL text must handle a missing result.
            switch (expressionOperator)
            {
                case ExpressionOperator.Like:
                    return "like";
                case ExpressionOperator.Equal:
                    return "=";
                case ExpressionOperator.GreaterThan:
                    return ">";
                case ExpressionOperator.GreaterThanOrEqual:
                    return ">=";
                case ExpressionOperator.LessThan:
                    return "<";
                case ExpressionOperator.LessThanOrEqual:
                    return "<=";
                case ExpressionOperator.NotEqual:
                    return "<>";
                case ExpressionOperator.IsBlank:
                    return "IS NULL";
                case ExpressionOperator.IsNotBlank:
                    return "IS NOT NULL";
            }

            // unexpected value
            return null;
        }

        /// <summary>
        /// Returns a comparison expression from a text value.
        /// </summary>
        /// <param name="text">The text from which to return the comparison expression.</param>
        /// <returns>A comparison expression based on the specified text.</returns>
        internal static ExpressionOperator GetExpressionOperatorFromString(string text)
        {
            // Text operators are compared without regard to case, and the underscore forms come
            // from the rewrite in the public Parse. Symbol operators must match exactly.
            if (String.IsNullOrWhiteSpace(text))
            {
                throw new QueryParseException("Null or empty expression operator");
            }

            if (text == "=")
            {
                return ExpressionOperator.Equal;
            }

            if (text == ">")
            {
                return ExpressionOperator.GreaterThan;
            }

            if (text == ">=")
            {
                return ExpressionOperator.GreaterThanOrEqual;
            }

            if (text == "<")
            {
                return ExpressionOperator.LessThan;
            }

            if (text == "<=")
            {
                return ExpressionOperator.LessThanOrEqual;
            }

            if (text == "<>")
            {
                return ExpressionOperator.NotEqual;
            }

            if (text.ToLower() == "like")
            {
                return ExpressionOperator.Like;
            }

            if (String.Compare(text, "is null", true) == 0 || String.Compare(text, "is_null", true) == 0)
            {
                return ExpressionOperator.IsBlank;
            }

            if (String.Compare(text, "is not null", true) == 0 || String.Compare(text, "is_not_null", true) == 0)
            {
                return ExpressionOperator.IsNotBlank;
            }

            // unexpected value
            throw new QueryParseException("Invalid expression operator (" + text + ")");
        }

        /// <summary>
        /// Returns a text value for the specified logical operator.
        /// </summary>
        /// <param name="logicalOperator">The logical operator for which to return a text value.</param>
        /// <returns>A text representation of the specified logical operator.</returns>
        public static string GetSqlString(LogicalOperator logicalOperator)
        {
            switch (logicalOperator)
            {
                case LogicalOperator.And:
                    return "and";
                case LogicalOperator.Or:
                    return "or";
            }

            // unexpected value
            return null;
        }

        /// <summary>
        /// Parses a text string representing a where clause and produces a predicate for the text.
        /// </summary>
        /// <param name="whereClause">The string from which to parse the predicate.</param>
        /// <param name="parameters">The input query parameter values.</param>
        /// <param name="featureLayer">The feature layer for which to parse the predicate.</param>
        public static CompoundPredicate Parse(string whereClause, IList<QueryParameter> parameters,
            FeatureLayer featureLayer)
        {
            // The layer is required because every field name is resolved against its field list. A
            // null whereClause is not checked here and fails in Replace.
            if (featureLayer == null)
            {
                throw new ArgumentNullException();
            }

            CompoundPredicate resultPredicate = new CompoundPredicate();
            int currentIndex = 0;
            // Spaces inside "IS NULL" and "IS NOT NULL" are rewritten to underscores, because the
            // tokenizer splits words on separators and would otherwise cut each operator into
            // several tokens. Only the upper-case spellings are rewritten, so a lower-case "is
            // null" still reaches the tokenizer as separate words.
            string text = whereClause.Replace("IS NULL", "IS_NULL").Replace("IS NOT NULL", "IS_NOT_NULL");

            Parse(resultPredicate, text, ref currentIndex, parameters, featureLayer);

            return resultPredicate;
        }

        /// <summary>
        /// Recursive worker. All levels share one cursor through currentIndex, so a nested call
        /// leaves it just past the matching ')' for the caller to continue from.
        /// </summary>
        private static void Parse(CompoundPredicate resultPredicate, string whereClause, ref int currentIndex,
            IList<QueryParameter> parameters, FeatureLayer featureLayer)
        {
            
            // Holds the "and" or "or" read since the last predicate. Each new predicate or group
            // takes it as its connector and then clears it, so the first entry of any group has a
            // null connector.
            LogicalOperator? lastOperator = null;

            for (QueryToken token = GetNextToken(whereClause, ref currentIndex);
                token.TokenType != QueryTokenType.Eof; token = GetNextToken(whereClause, ref currentIndex))
            {
                FeatureType subType = null;
                switch (token.TokenType)
                {
                    case QueryTokenType.OpenParenthesis:
                        // parse a nested compound query
                        CompoundPredicate compoundPredicate = new CompoundPredicate { PredicateConnector = lastOperator };
                        // The connector read before the parenthesis belongs to the nested group as
                        // a whole, so it is cleared here and the first predicate inside the group
                        // starts with no connector.
                        lastOperator = null;
                        Parse(compoundPredicate, whereClause, ref currentIndex, parameters, featureLayer);
                        resultPredicate.Predicates.Add(compoundPredicate);
                        break;
                    // A closing parenthesis ends only the current recursion level. The caller
                    // keeps reading from the shared index, so an extra ')' at the top level
                    // silently stops parsing and drops the rest of the clause.
                    case QueryTokenType.CloseParenthesis:
                        // we are done
                        return;
                    case QueryTokenType.Parameter:
                        // The number inside the braces indexes straight into the parameter list. A
                        // placeholder with no matching entry throws from the list rather than as a
                        // parse error.
                        QueryParameter queryParameter = parameters[token.ParameterIndex];
                        Field field = FindField(featureLayer, queryParameter.Field);

                        // When the first predicate of this group tests the layer's type id field
                        // and is joined by "and", the feature type it selects is looked up. The
                        // later comparison is then built against that subtype. The test checks
                        // only the first predicate, so a type id test further along the group
                        // never sets a subtype.
                        if (resultPredicate != null && resultPredicate.Predicates.Count > 0)
                        {
                            SimplePredicate subtypePredicate = resultPredicate.Predicates[0] as SimplePredicate;
                            if (subtypePredicate != null && subtypePredicate.Field.Name == featureLayer.LayerInfo.TypeIdField && lastOperator == LogicalOperator.And)
                            {
                                subType =
                                    featureLayer.LayerInfo.FeatureTypes.Values.FirstOrDefault(
                                        featuretype =>
                                            featuretype.Id.Equals(
                                                subtypePredicate.Field.ConvertValue(subtypePredicate.OriginalValue)));
                            }
                        }

                        SimplePredicate simplePredicate = ParseQueryParameter(queryParameter, field, featureLayer, subType);
                        simplePredicate.PredicateConnector = lastOperator;
                        resultPredicate.Predicates.Add(simplePredicate);

                        lastOperator = null;
                        break;
                    case QueryTokenType.LogicalOperator:
                        lastOperator = token.Operator;
                        break;
                    case QueryTokenType.StringLiteral:
                        // get comparison operator
                        field = FindField(featureLayer, token.StringLiteral);
                        // A bare word or quoted name is taken as the field, and the token after it
                        // must be the comparison operator. "IS_NULL" and "IS_NOT_NULL" arrive here
                        // as single words because of the rewrite in the public Parse.
                        QueryToken nextToken = GetNextToken(whereClause, ref currentIndex);
                        string operation = nextToken.StringLiteral;
                        if (nextToken.TokenType != QueryTokenType.StringLiteral)
                        {
                            throw new QueryParseException("Expected comparison operator.");
                        }

                        if (resultPredicate != null && resultPredicate.Predicates.Count > 0)
                        {
                            SimplePredicate subtypePredicate = resultPredicate.Predicates[0] as SimplePredicate;
                            if (subtypePredicate != null && subtypePredicate.Field.Name == featureLayer.LayerInfo.TypeIdField && lastOperator == LogicalOperator.And)
                            {
                                subType =
                                    featureLayer.LayerInfo.FeatureTypes.Values.FirstOrDefault(
                                        featuretype =>
                                            featuretype.Id.Equals(
                                                subtypePredicate.Field.ConvertValue(subtypePredicate.OriginalValue)));
                            }
                        }

                        simplePredicate = ParseExpression(whereClause, operation, ref currentIndex,
                            field, featureLayer, subType);
                        simplePredicate.PredicateConnector = lastOperator;
                        resultPredicate.Predicates.Add(simplePredicate);

                        lastOperator = null;
                        break;
                }
            }
        }

        // returns a comparison expression object from a string
        private static SimplePredicate ParseExpression(string whereClause, string operation, ref int currentIndex, Field field,
            FeatureLayer featureLayer, FeatureType subType)
        {
            // get the operator from the text representation
            SimplePredicate simplePredicate = new SimplePredicate(subType)
            {
                FeatureLayer = featureLayer,
                Field = field,
                FieldOperator = GetExpressionOperatorFromString(operation),
                IsInputParameter = false
            };

            // check for an Is Null or Is Not Null field operator, which doesn't have expression parameters
            if (simplePredicate.FieldOperator == ExpressionOperator.IsBlank 
                || simplePredicate.FieldOperator == ExpressionOperator.IsNotBlank)
            {
                // there is nothing more to parse
                return simplePredicate;
            }

            // determine of we are looking at a date expression
            if (field.Type == Field.FieldType.Date)
            {
                // Date values are read straight from the raw text instead of through the
                // tokenizer, because some date literals contain spaces or parentheses that the
                // tokenizer would split.
                ParseDateExpression(simplePredicate, whereClause, ref currentIndex, featureLayer);
            }
            else
            {
                // get the value of the expression
                QueryToken valueToken = GetNextToken(whereClause, ref currentIndex);
                // The value token must be a word or a quoted literal. An opening parenthesis or a
                // placeholder in that position is rejected.
                if (valueToken.TokenType != QueryTokenType.StringLiteral)
                {
                    throw new QueryParseException("Expected expression.");
                }

                // fix the value to be in the correct format
                string value = QueryAttributeHelper.ConvertAttributeValueFromInvariantString(valueToken.StringLiteral, field);
                if (field.Type == Field.FieldType.String)
                {
                    // Surrounding single quotes are removed from string values. For "like", the
                    // surrounding % wildcards are removed as well, so 'abc' with % on both sides
                    // becomes abc. A % at only one end is kept.
                    TrimLeadingAndTrailingChars(ref value, '\'');
                    if (simplePredicate.FieldOperator == ExpressionOperator.Like)
                    {
                        TrimLeadingAndTrailingChars(ref value, '%');
                    }
                }

                // determine if we have another field or a value
                Field comparisonField = TryFindField(featureLayer, value);
                simplePredicate.Value = (comparisonField != null) ? null : value;
                simplePredicate.ComparisonField = comparisonField;
                simplePredicate.UseComparisonField = comparisonField != null;
            }

            return simplePredicate;
        }

        // Parse query parameter input into simple predicate
        private static SimplePredicate ParseQueryParameter(QueryParameter queryParameter, Field field,
            FeatureLayer featureLayer, FeatureType subType)
        {
            // create the simple predicate and set common properties
            SimplePredicate simplePredicate = new SimplePredicate(subType)
            {
                Field = field,
                FeatureLayer = featureLayer,
                FieldOperator = GetExpressionOperatorFromString(queryParameter.Operator),
            };

            // determine type of query parameter
            if (queryParameter is InputQueryParameter)
            {
                ParseInputParameter(simplePredicate, queryParameter as InputQueryParameter, field, featureLayer);
            }
            else if (queryParameter is DateQueryParameter)
            {
                ParseDateParameter(simplePredicate, queryParameter as DateQueryParameter);
            }
            return simplePredicate;
        }

        // parse simple predicate based on date parameter
        // handle any type of parameter/operator combination that is allowed
        // as opposed to only the ones that the UI ever creates!
        private static void ParseDateParameter(SimplePredicate simplePredicate, DateQueryParameter dateParameter)
        {
            // Date parameters always yield a relative date. The relative value is stored as the
            // predicate value without any conversion.
            simplePredicate.DateValueType = DateValueType.Relative;
            simplePredicate.RelativeDateType = dateParameter.Type;
            simplePredicate.RelativeDateUnit = dateParameter.RelativeUnit;
            simplePredicate.Value = dateParameter.RelativeValue;
        }

        // parse simple predicate based on input parameter
        // handle any type of parameter/operator combination that is allowed
        // as opposed to only the ones that the UI ever creates!
        private static void ParseInputParameter(SimplePredicate simplePredicate, 
            InputQueryParameter inputParameter, Field field, FeatureLayer featureLayer)
        {
            simplePredicate.IsInputParameter = true;
            simplePredicate.Prompt = inputParameter.Prompt;
            simplePredicate.Hint = inputParameter.HelpTip;
            simplePredicate.DateValueType = inputParameter.DateValueType;
            simplePredicate.RelativeDateType = inputParameter.RelativeDateType;
            simplePredicate.RelativeDateUnit = inputParameter.RelativeDateUnit;
            
            // For a fixed date, the default value is first read as a number in the invariant
            // culture and then converted. Any failure, for example a text date, falls back to the
            // general invariant-string conversion.
            if (field.Type == Field.FieldType.Date && inputParameter.DateValueType == DateValueType.Absolute)
            {
                // the local date must be converted to a numeric value based on the current time zone
                // dates are stored as doubles in a fixed locale within the authoring file
                try
                {
                    double value = Double.Parse(inputParameter.DefaultValue, CultureInfo.InvariantCulture);
                    simplePredicate.Value = DateTimeFormatConverter.Convert(value).ToString(CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    // the input parameter wasn't a numeric value, try to parse from a string
                    simplePredicate.Value = QueryAttributeHelper.ConvertAttributeValueFromInvariantString(
                        inputParameter.DefaultValue, field);
                }
            }
            else
            {
                simplePredicate.Value =
                    QueryAttributeHelper.ConvertAttributeValueFromInvariantString(inputParameter.DefaultValue, field);
            }
        }

        // parses the expression of a date - that is, converts the text value of a date difference to the appropriate .NET format
        private static void ParseDateExpression(SimplePredicate simplePredicate, string whereClause, ref int currentIndex, FeatureLayer featureLayer)
        {
            // find the type of delimiter for the given date by scanning past any leading spaces
            if (whereClause == null)
            {
                throw new QueryParseException("Expected date expression.");
            }

            while (currentIndex < whereClause.Length && Char.IsWhiteSpace(whereClause[currentIndex]))
            {
                currentIndex++;
            }

            if (currentIndex >= whereClause.Length)
            {
                throw new QueryParseException("Expected date expression.");
            }

            // figure out the format of the date literal and normalize to invariant format
            switch (whereClause[currentIndex])
            {
                case '#': // Oracle Personal Geodatabase or File Geodatabase
                    int startIndex = currentIndex + 1;
                    if (startIndex >= whereClause.Length)
                    {
                        throw new QueryParseException("Date expression missing matching #.");
                    }
                    int endIndex = whereClause.IndexOf('#', startIndex);
                    if (endIndex < 0)
                    {
                        throw new QueryParseException("Date expression missing matching #.");
                    }
                    
                    // The substring keeps both delimiters. For example, #1/2/2000# at index 10
                    // with the closing '#' at 19 takes 10 characters starting at 10. Because of
                    // this it is always at least two characters long.
                    string expression = whereClause.Substring(currentIndex, (endIndex - currentIndex) + 1);
                    if (expression.Length < 1)
                    {
                        throw new QueryParseException("Empty date expression.");
                    }
                    simplePredicate.Value = DateExpressionToString(expression, QueryDateHelper.PersonalGdbDataSourceName);
                    currentIndex = endIndex + 1;
                    break;
                case '\'':
                    // SQL Server, Oracle, DB2, or Informix
                    startIndex = currentIndex + 1;
                    if (startIndex >= whereClause.Length)
                    {
                        throw new QueryParseException("Date expression missing closing quote.");
                    }
                    
                    endIndex = whereClause.IndexOf('\'', startIndex);
                    if (endIndex < 0)
                    {
                        throw new QueryParseException("Date expression missing closing quote.");
                    }
                    
                    expression = whereClause.Substring(currentIndex, (endIndex - currentIndex) + 1);
                    if (expression.Length < 1)
                    {
                        throw new QueryParseException("Empty date expression.");
                    }
                    simplePredicate.Value = DateExpressionToString(expression, QueryDateHelper.SqlServerDataSourceName);
                    currentIndex = endIndex + 1;
                    break;
                default:
                    // File Geodatabase
                    if (String.Compare(whereClause, currentIndex, "date '", 0, "date '".Length) == 0)
                    {
                        startIndex = currentIndex + "date '".Length;
                        if (startIndex >= whereClause.Length)
                        {
                            throw new QueryParseException("Invalid date expression.");
                        }
                        
                        endIndex = whereClause.IndexOf('\'', startIndex);
                        if (endIndex < 0)
                        {
                            throw new QueryParseException("Date expression missing matching quote.");
                        }
                        
                        expression = whereClause.Substring(currentIndex, (endIndex - currentIndex) + 1);
                        simplePredicate.Value = DateExpressionToString(expression, QueryDateHelper.FileGdbDataSourceName);
                        currentIndex = endIndex + 1;
                        break;
                    }

                    // IBM DB2
                    if (String.Compare(whereClause, currentIndex, "TO_DATE(", 0, "TO_DATE(".Length) == 0)
                    {
                        startIndex = currentIndex + "TO_DATE(".Length;
                        if (startIndex >= whereClause.Length)
                        {
                            throw new QueryParseException("Invalid date expression.");
                        }
                        
                        // The literal ends at the first ')' after TO_DATE(, so a nested
                        // parenthesis inside the arguments would cut the literal short.
                        endIndex = whereClause.IndexOf(')', startIndex);
                        if (endIndex < 0)
                        {
                            throw new QueryParseException("Date expression missing closing parenthesis.");
                        }
                        
                        expression = whereClause.Substring(currentIndex, (endIndex - currentIndex) + 1);
                        simplePredicate.Value = DateExpressionToString(expression, QueryDateHelper.IBMDb2DataSourceName);
                        currentIndex = endIndex + 1;
                        break;
                    }
                    // Postgres
                    if (String.Compare(whereClause, currentIndex, "TIMESTAMP '", 0, "TIMESTAMP '".Length) == 0)
                    {
                        startIndex = currentIndex + "TIMESTAMP '".Length;
                        if (startIndex >= whereClause.Length)
                        {
                            throw new QueryParseException("Invalid date expression.");
                        }
                        
                        endIndex = whereClause.IndexOf('\'', startIndex);
                        if (endIndex < 0)
                        {
                            throw new QueryParseException("Date expression missing matching quote.");
                        }
                        
                        expression = whereClause.Substring(currentIndex, (endIndex - currentIndex) + 1);
                        simplePredicate.Value = DateExpressionToString(expression, QueryDateHelper.PostgresDataSourceName);
                        currentIndex = endIndex + 1;
                        break;
                    }

                    // check to see if the other expression is a date difference comparison to another field
                    QueryToken token = GetNextToken(whereClause, ref currentIndex);
                    if (token.TokenType == QueryTokenType.StringLiteral)
                    {
                        Field field = TryFindField(featureLayer, token.StringLiteral);
                        if (field != null)
                        {
                            simplePredicate.ComparisonField = field;
                            simplePredicate.UseComparisonField = true;
                            break;
                        }
                    }
                    throw new QueryParseException("Invalid date expression");
            }
        }

        // returns a field from a field name
        private static Field FindField(FeatureLayer featureLayer, string fieldName)
        {
            // Field names are matched exactly and with case. A name that differs only in case is
            // reported as an invalid field.
            Field field = featureLayer.LayerInfo.Fields.FirstOrDefault(f => f.FieldName == fieldName);
            if (field == null)
            {
                throw new QueryParseException("Invalid field name.");
            }

            return field;
        }

        // returns null if field not found
        private static Field TryFindField(FeatureLayer featureLayer, string fieldName)
        {
            // Calls the throwing lookup and turns its parse error into a null return, so that
            // callers can check for a field name without handling the exception.
            try
            {
                return FindField(featureLayer, fieldName);
            }
            catch (QueryParseException)
            {
                return null;
            }
        }

        // return the next token from a query string - an expression should already have been converted into a parameter
        // token at this point
        private static QueryToken GetNextToken(string whereClause, ref int index)
        {
            QueryToken token = new QueryToken { TokenType = QueryTokenType.Eof };
            if (whereClause == null)
            {
                return token;
            }

            // scan past initial white space
            while (index < whereClause.Length && Char.IsWhiteSpace(whereClause[index]))
            {
                index++;
            }

            // see if we are done parsing the whereClause
            if (index >= whereClause.Length)
            {
                return token;
            }

            // check for a possible local data source prefix
            if (whereClause[index] == 'N' && whereClause.Length > index + 1 && whereClause[index + 1] == '\'')
            {
                index++;
            }

            switch (whereClause[index])
            {
                case '(':
                    token.TokenType = QueryTokenType.OpenParenthesis;
                    index++;
                    break;
                case ')':
                    token.TokenType = QueryTokenType.CloseParenthesis;
                    index++;
                    break;
                case '{':
                    // we have an input parameter
                    const char closeBrace = '}';
                    int startIndex = index + 1;
                    int endIndex = whereClause.IndexOf(closeBrace, startIndex);
                    if (endIndex < 0)
                    {
                        throw new QueryParseException("Expected closing brace.");
                    }
                    
                    // The text between the braces must be an integer. Anything else throws a
                    // format exception from Int32.Parse, not a QueryParseException.
                    int parameterIndex = Int32.Parse(whereClause.Substring(startIndex, endIndex - startIndex));
                    token.TokenType = QueryTokenType.Parameter;
                    token.ParameterIndex = parameterIndex;
                    
                    index = endIndex + 1;
                    break;
                case '\'':
                    //string delimiter with quote
                    // find the next literal that terminates the text
                    const char singleQuote = '\'';
                    int nextIndex;
                    for (nextIndex = index + 1; nextIndex < whereClause.Length; nextIndex++)
                    {
                        if (nextIndex >= whereClause.Length)
                        {
                            break;
                        }

                        if (whereClause[nextIndex] == singleQuote)
                        {
                            // Two quotes in a row stand for one quote inside the literal. The loop
                            // steps over both and keeps scanning, and after the literal is cut out
                            // each doubled pair is reduced to a single quote.
                            if (nextIndex + 1 < whereClause.Length && whereClause[nextIndex + 1] == singleQuote)
                            {
                                // have two quotes in a row - escape quote
                                nextIndex++;
                                continue;
                            }
                            break;
                        }
                    }

                    if (nextIndex >= whereClause.Length)
                    {
                        throw new QueryParseException("Missing matching quote.");
                    }

                    // get the value
                    string stringData = whereClause.Substring(index, nextIndex - index + 1);
                    if (!String.IsNullOrEmpty(stringData))
                    {
                        stringData = stringData.Replace("''", "'");
                    }
                    token.TokenType = QueryTokenType.StringLiteral;
                    token.StringLiteral = stringData;
                    index = nextIndex + 1;
                    break;
                case '"':
                    // double quote delimiter
                    // find the next literal that terminates the text
                    const char doubleQuote = '"';
                    for (nextIndex = index + 1; nextIndex < whereClause.Length; nextIndex++)
                    {
                        // The scan also stops on the character right after a backslash. A
                        // double-quoted name that contains a backslash therefore ends early.
                        if (whereClause[nextIndex] == doubleQuote || whereClause[nextIndex - 1] == '\\')
                        {
                            break;
                        }
                    }

                    if (nextIndex >= whereClause.Length)
                    {
                        throw new QueryParseException("Missing matching double-quote.");
                    }

                    // get the value
                    stringData = whereClause.Substring(index, nextIndex - index + 1);
                    token.TokenType = QueryTokenType.StringLiteral;
                    token.StringLiteral = stringData;
                    index = nextIndex + 1;
                    break;
                default:
                    // A word runs until the first separator or parenthesis. Operators such as ">="
                    // that are written with no space around them stay joined to the neighbouring
                    // word.
                    for (nextIndex = index + 1; nextIndex < whereClause.Length; nextIndex++)
                    {
                        if (!IsStringLiteralChar(whereClause[nextIndex]))
                        {
                            break;
                        }
                    }

                    stringData = whereClause.Substring(index, nextIndex - index);
                    index = nextIndex;

                    // "and" and "or" are matched without regard to case and become connectors.
                    // Every other word is returned as a literal for the caller to interpret.
                    string keyword = stringData.ToLower();
                    switch (keyword)
                    {
                        case "and":
                            token.TokenType = QueryTokenType.LogicalOperator;
                            token.Operator = LogicalOperator.And;
                            break;
                        case "or":
                            token.TokenType = QueryTokenType.LogicalOperator;
                            token.Operator = LogicalOperator.Or;
                            break;
                        default:
                            // return as a potential string literal
                            token.TokenType = QueryTokenType.StringLiteral;
                            token.StringLiteral = stringData;
                            break;
                    }
                    break;
            }

            return token;
        }

        // converts a text expression to a formatted date with the given data source specific formatting
        private static string DateExpressionToString(string expression, string dataSource)
        {
            try
            {
                DateTime date = QueryDateHelper.Parse(expression, dataSource);
                // A date with no kind is treated as UTC before it is converted to local time. Its
                // invariant-culture text therefore shows the local wall-clock time.
                if (date.Kind == DateTimeKind.Unspecified)
                {
                    // handle case where date has non-specific (unspecified) time zone
                    date = DateTime.SpecifyKind(date, DateTimeKind.Utc);
                }
                date = TimeZoneInfo.ConvertTime(date, TimeZoneInfo.Local);
                return date.ToString(CultureInfo.InvariantCulture);
            }
            catch (ArgumentException)
            {
                // invalid date, just return the expression
                return expression;
            }
        }

        // removes leading and trailing characters from the string
        private static void TrimLeadingAndTrailingChars(ref string text, char c)
        {
            // Strings shorter than two characters are returned unchanged, so a lone quote is never
            // stripped down to an empty string.
            if (text == null || text.Length < 2)
            {
                return;
            }
            if (text[0] == c && text[text.Length - 1] == c)
            {
                text = text.Substring(1, text.Length - 2);
            }
            
            // When any character lies above 0xff, every N' in the string is turned into a plain
            // quote, not only a prefix at the start.
            if (Predicate.IsUnicode(text))
            {
                text = text.Replace("N'", "'");
            }
        }

        // returns true if this character is valid for string literals
        private static bool IsStringLiteralChar(char c)
        {
            // Char.IsSeparator does not count tab or newline as separators, so those characters
            // stay part of a word.
            return !Char.IsSeparator(c) && c != '(' && c != ')';
        }

        internal static bool IsUnicode(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            // Tests each character for a code above 0xff, that is, outside the Latin-1 range.
            return text.ToCharArray().Any(ch => ch > 0xff);
        }
    }

    #endregion
}
