namespace ESRI.ArcGIS.AppCore.Widgets.Dialogs
{
    /// <summary>
    /// Defines the operators of a query expression
    /// </summary>
    internal enum ExpressionOperator
    {
        /// <summary>
        /// The order here differs from ComparisonOperator, so the numeric values of the two enums
        /// do not line up.
        /// </summary>
        Equal,
        NotEqual,
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual,
        /// <summary>
        /// IsBlank and IsNotBlank take no value to compare against.
        /// </summary>
        Like,
        IsBlank,
        IsNotBlank
    }

    /// <summary>
    /// Defines the logical operators joining query expressions
    /// </summary>
    internal enum LogicalOperator
    {
        And,
        Or
    }

    /// <summary>
    /// Defines the token types of a parsed query
    /// </summary>
    internal enum QueryTokenType
    {
        /// <summary>
        /// Eof is 0, so it is the default value of a token type.
        /// </summary>
        Eof,
        OpenParenthesis,
        CloseParenthesis,
        Parameter,
        LogicalOperator,
        StringLiteral
    }
}
