/*
 * Builds a style table from a report. Each component type gives one key, and the first component
 * of that type found in GetComponents supplies the captured StiStyle. Later components of the same
 * type are ignored, so the result depends on component order.
 */
using System.Collections.Generic;
using Stimulsoft.Report;
using Stimulsoft.Report.Components;

namespace ZalviMex.StiReportExtensions.Winform
{
    /// <summary>
    /// 从默认模板中解析各种组件的样式
    /// </summary>
    public static class StyleResolver
    {
        /// <summary>
        /// 每个样式名称取第一个同类组件的外观；报表为 null 时没有样式
        /// </summary>
        public static Dictionary<string, FutureComponentStyle> Resolve(StiReport report)
        {
            var styles = new Dictionary<string, FutureComponentStyle>();
            if (report == null)
            {
                return styles;
            }
            foreach (StiComponent component in report.GetComponents())
            {
                // For example, a StiText component gives the key FutureStiText.
                var name = GenerateComponentStyleName(component);
                if (styles.ContainsKey(name))
                {
                    continue;
                }
                var style = new StiStyle { Name = name };
                style.GetStyleFromComponent(component);
                styles.Add(name, new FutureComponentStyle { Name = name, InnerStyle = style });
            }
            return styles;
        }

        /// <summary>
        /// 同一种组件得到同一个样式名称
        /// </summary>
        public static string GenerateComponentStyleName(StiComponent component)
        {
            // Uses the type's short name without its namespace, so same-named classes in different
            // namespaces share a key.
            return "Future" + component.GetType().Name;
        }
    }
}
