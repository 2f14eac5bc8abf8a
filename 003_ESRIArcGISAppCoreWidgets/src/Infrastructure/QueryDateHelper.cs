using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using ESRI.ArcGIS.Client;
using ESRI.ArcGIS.Client.Tasks;

namespace ESRI.ArcGIS.AppCore.Infrastructure.Helpers
{
    /// <summary>
    /// Writes and reads date literals in the SQL dialect of the database behind a layer.
    /// </summary>
    internal static class QueryDateHelper
    {
        public const string FileGdbDataSourceName = "FileGDB";
        public const string PersonalGdbDataSourceName = "PersonalGDB";
        public const string SqlServerDataSourceName = "SQLServer";
        public const string IBMDb2DataSourceName = "DB2";
        public const string PostgresDataSourceName = "PostgreSQL";

        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        private static readonly string[] DataSources =
        {
            FileGdbDataSourceName, SqlServerDataSourceName, PostgresDataSourceName, IBMDb2DataSourceName, PersonalGdbDataSourceName
        };

        // An unknown or null data source gets the standardized "date '...'" form.
        public static string Format(DateTime date, string dataSource)
        {
            switch (dataSource)
            {
                case PersonalGdbDataSourceName:
                    return "#" + date.ToString("MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#";
                case SqlServerDataSourceName:
                    return "'" + date.ToString(DateFormat, CultureInfo.InvariantCulture) + "'";
                case IBMDb2DataSourceName:
                    return "TO_DATE('" + date.ToString(DateFormat, CultureInfo.InvariantCulture) + "','YYYY-MM-DD HH24:MI:SS')";
                case PostgresDataSourceName:
                    return "TIMESTAMP '" + date.ToString(DateFormat, CultureInfo.InvariantCulture) + "'";
                default:
                    return "date '" + date.ToString(DateFormat, CultureInfo.InvariantCulture) + "'";
            }
        }

        // Throws ArgumentException when the expression holds no date.
        public static DateTime Parse(string expression, string dataSource)
        {
            var text = expression;
            int start = text.IndexOfAny(new[] { '\'', '#' });
            if (start >= 0)
            {
                int end = text.IndexOf(text[start], start + 1);
                text = end > start ? text.Substring(start + 1, end - start - 1) : text.Substring(start + 1);
            }
            DateTime date;
            if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                throw new ArgumentException("Invalid date expression: " + expression);
            return date;
        }

        // Reads a condition's date value: the invariant text it is stored as, else text typed in
        // the user's culture. False, with DateTime.MinValue, when neither reads.
        public static bool TryParseValue(string value, out DateTime date)
        {
            return DateTime.TryParseExact(value, "G", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                || DateTime.TryParse(value, out date);
        }

        // Finds the dialect by asking the layer a date query in each form; the first the server
        // accepts wins. Null when none is accepted.
        public static async Task<string> GetDataSource(string url, Field dateField)
        {
            foreach (var dataSource in DataSources)
            {
                var query = new Query
                {
                    Where = dateField.Name + " < " + Format(DateTime.UtcNow, dataSource),
                    ReturnGeometry = false
                };
                try
                {
                    await new QueryTask(url).ExecuteTaskAsync(query, CancellationToken.None);
                    return dataSource;
                }
                catch (Exception)
                {
                }
            }
            return null;
        }
    }
}
