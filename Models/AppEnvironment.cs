/*
 * Static, process-wide state: a work path that starts as the application domain's base directory,
 * plus named string variables held in a concurrent dictionary.
 */
using System;
using System.Collections.Concurrent;

namespace ZalviMex.Models
{
    /// <summary>
    /// 应用程序运行环境：工作目录与按名称保存的环境变量
    /// </summary>
    public static class AppEnvironment
    {
        /// <summary>
        /// Uses the default ordinal comparer, so names are case-sensitive; a null name throws.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> _variables = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// 工作目录，默认为应用程序所在目录
        /// </summary>
        public static string WorkPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// 未设置的变量返回 null
        /// </summary>
        public static string GetVariable(string name)
        {
            string value;
            // A variable that was set to null reads the same as one never set.
            return _variables.TryGetValue(name, out value) ? value : null;
        }

        public static void SetVariable(string name, string value)
        {
            // The indexer adds or overwrites, so setting an existing name replaces its value.
            _variables[name] = value;
        }
    }
}
