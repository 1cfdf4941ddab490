/*
 * Builds a cache key for report data by joining the data source name, the filter id and a sum of
 * the parameters' hash codes with dots.
 */
using ZalviMex.Models.Reports;
using System.Collections.Generic;

namespace ZalviMex.Viewer.Interfaces.Implement.Helpers
{
    public static class ReportDataKeyGenerator
    {
        public static string Generate(string dataSourceName, string filterId, IEnumerable<DataParameter> parameters)
        {
            var parameterSum = 0;

            foreach (var parameter in parameters)
            {
                // Each hash code is added to the running total modulo int.MaxValue; with source
                // "Sales", filter "7" and a total of 42 the key is "Sales.7.42".
                parameterSum = (parameterSum + parameter.GetHashCode()) % int.MaxValue;
            }
            return string.Format("{0}.{1}.{2}", dataSourceName, filterId, parameterSum);
        }
    }
}
