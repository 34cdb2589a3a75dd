using fendaLia.CowsAndMore.Bl.BlUtils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace fendaLia.CowsAndMore.Bl.DataAnalysis
{
    /// <summary>
    /// The statistics that are added for numbered properties.
    /// </summary>
    [Flags]
    public enum StatisticFunction
    {
        None    = 0,
        Count   = 1 << 0,
        Sum     = 1 << 1,
        Min     = 1 << 2,
        Max     = 1 << 3,
        Mean    = 1 << 4,
        All     = Count | Sum | Min | Max | Mean,
    }

    /// <summary>
    /// Adds statistics over numbered properties: for each group "Prefix[n]Postfix" the keys "Prefix[Function]Postfix".
    /// </summary>
    public static class IndexedPropertyStatistic
    {
        public static void Calculate(IDictionary<string, string> properties, StatisticFunction functions)
        {
            var groups = new Dictionary<string, Tuple<string, string, List<double>>>();
            foreach (var property in properties)
            {
                var groupKey = PropertyUtils.GetNormalizedKey(property.Key, PropertyUtils.PropertyKinds.IndexedNumber);
                if (groupKey == null)
                {
                    continue;
                }

                if (!groups.TryGetValue(groupKey, out var group))
                {
                    string keyPrefix = null;
                    string keyIndex = null;
                    string keyPostfix = null;
                    PropertyUtils.TrySplitKey(property.Key, ref keyPrefix, ref keyIndex, ref keyPostfix);
                    group = Tuple.Create(keyPrefix, keyPostfix, new List<double>());
                    groups.Add(groupKey, group);
                }

                var value = StringUtils.HasContent(property.Value) ? NumberUtils.GetDouble(property.Value) : double.NaN;
                if (!double.IsNaN(value))
                {
                    group.Item3.Add(value);
                }
            }

            foreach (var group in groups.Values)
            {
                var values = group.Item3;
                Set(properties, group, functions, StatisticFunction.Count, values.Count);
                if (values.Count == 0)
                {
                    continue;
                }
                Set(properties, group, functions, StatisticFunction.Sum, values.Sum());
                Set(properties, group, functions, StatisticFunction.Min, values.Min());
                Set(properties, group, functions, StatisticFunction.Max, values.Max());
                Set(properties, group, functions, StatisticFunction.Mean, values.Average());
            }
        }

        private static void Set(IDictionary<string, string> properties, Tuple<string, string, List<double>> group, StatisticFunction functions, StatisticFunction function, double value)
        {
            if (functions.HasFlag(function))
            {
                PropertyUtils.Set(properties, PropertyUtils.JoinKey(group.Item1, function.ToString(), group.Item2), value.ToString("0.##", CultureInfo.InvariantCulture));
            }
        }
    }
}
