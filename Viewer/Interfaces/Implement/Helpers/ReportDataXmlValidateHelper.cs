/*
 * Checks report XML data against a DataTable's schema in the background and saves any problems to
 * a text file. ValidateAndLog copies the caller's stream, Validate walks every row element named
 * after the table and tests each column's attribute for presence and type, and LogValidateResult
 * writes the messages. Files go into a per-day folder and are named by a key built from the data
 * source name, filter ID and parameters.
 */
using ZalviMex.Models.Reports;
using Stimulsoft.Report.Dictionary;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
namespace ZalviMex.Viewer.Interfaces.Implement.Helpers
{
    /// <summary>
    /// XML数据校验帮助类
    /// </summary>
    public static class ReportDataXmlValidateHelper
    {
        /// <summary>
        /// 校验器
        /// </summary>
        private static Dictionary<Type, Func<string, bool>> VALIDATORS = new Dictionary<Type, Func<string, bool>>()
        {
            { typeof(string), attributeValue =>{
                // String columns accept any value, so for them only the presence of the attribute
                // is checked.
                return true;
            }},
            { typeof(int), ValidateInteger },
            { typeof(decimal), ValidateDecimal },
            { typeof(bool), ValidateBool },
            { typeof(DateTime), ValidateDateTime }
        };

        /// <summary>
        /// 异步验证并将结果写入文件
        /// </summary>
        /// <param name="data">待校验的数据</param>
        /// <param name="table">数据表结构定义</param>
        /// <param name="dataSourceName">数据源名称</param>
        /// <param name="filterId">数据源ID</param>
        /// <param name="parameters">数据源参数集合</param>
        /// <returns>异步任务</returns>
        public static async Task ValidateAndLog(MemoryStream data, 
                                            DataTable table, 
                                            string dataSourceName, 
                                            string filterId, 
                                            IEnumerable<DataParameter> parameters)
        {
            await TaskEx.Run(async () =>
            {
                // 创建数据副本用于后台验证，避免原始流被关闭
                byte[] dataBytes = data.ToArray();
                // ToArray copies the whole buffer whatever the current Position is. The copy is
                // wrapped as read-only, so the caller can keep using or disposing the original.
                var validateData = new MemoryStream(dataBytes, 0, dataBytes.Length, false);

                var messages = Validate(validateData, table);
                // Logging runs only after validation has finished, and it writes nothing when the
                // list is empty.
                await LogValidateResult(dataSourceName, filterId, parameters, messages);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// 根据数据表结构验证待校验的XML的数据结构
        /// </summary>
        /// <param name="data">含有XML数据的MemoryStream对象</param>
        /// <param name="table">数据表结构定义</param>
        /// <returns>返回验证的错误信息列表</returns>
        private static List<string> Validate(MemoryStream data, DataTable table)
        {
            // Rewinds so parsing starts at the first byte, whatever position the stream was left
            // at.
            data.Seek(0, System.IO.SeekOrigin.Begin);
            var xr = XmlReader.Create(data);
            // If no element with the table's name is found, an empty list is returned and no file
            // is written.
            if (!xr.ReadToDescendant(table.TableName))
            {
                //表示连数据集节点都没有
                return new List<string>(0);
            }
            // One-based row number used in messages, counted once per matching element.
            var index = 1;
            string attributeValue;
            var messages = new List<string>();
            Func<string, bool> validator;
            do
            {
                foreach (DataColumn c in table.Columns)
                {
                    // GetAttribute returns null only when the attribute is absent. An empty value
                    // still goes to the validator, so an int column with "" is reported.
                    attributeValue = xr.GetAttribute(c.ColumnName);
                    if (attributeValue == null)
                    {
                        //如果属性不存在，且列允许为空
                        if (c.AllowDBNull)
                        {
                            //可以忽略
                            continue;
                        }
                        else
                        {
                            messages.Add($"第{index}行数据：必须提供{c.ColumnName}属性");
                            continue;
                        }
                    }
                    // Column types without a validator, such as long or double, are never
                    // type-checked.
                    if (!VALIDATORS.ContainsKey(c.DataType))
                    {
                        continue;
                    }
                    validator = VALIDATORS[c.DataType];
                    if (!validator(attributeValue))
                    {
                        // For example, "abc" in a decimal column named Amount on the third element
                        // yields a row 3 message for Amount.
                        messages.Add($"第{index}行数据：属性[{c.ColumnName}]的值“{attributeValue}”不能转成类型->{c.DataType}");
                    }
                }
                index++;
            }
            while (xr.ReadToNextSibling(table.TableName));
            return messages;
        }

        /// <summary>
        /// 验证布尔类型
        /// </summary>
        /// <param name="attributeValue">属性值</param>
        /// <returns>返回验证结果。可以转换时返回true，否则返回false</returns>
        private static bool ValidateBool(string attributeValue)
        {
            // Accepts "true" or "false" in any letter case, but not "1" or "0".
            return bool.TryParse(attributeValue, out _);
        }

        /// <summary>
        /// 验证日期和时间
        /// </summary>
        /// <param name="attributeValue">属性值</param>
        /// <returns>返回验证结果。可以转换时返回true，否则返回false</returns>
        private static bool ValidateDateTime(string attributeValue)
        {
            // Parsing uses the current culture, so the same text can pass on one machine and fail
            // on another.
            return DateTime.TryParse(attributeValue, out _);
        }

        /// <summary>
        /// 验证数值类型
        /// </summary>
        /// <param name="attributeValue">属性值</param>
        /// <returns>返回验证结果。可以转换时返回true，否则返回false</returns>
        private static bool ValidateDecimal(string attributeValue)
        {
            // The default number style allows a sign, a decimal point and thousands separators,
            // but not an exponent.
            return decimal.TryParse(attributeValue, out _);
        }

        /// <summary>
        /// 验证整数类型
        /// </summary>
        /// <param name="attributeValue">属性值</param>
        /// <returns>返回验证结果。可以转换时返回true，否则返回false</returns>
        private static bool ValidateInteger(string attributeValue)
        {
            // Fails for decimals such as "1.5" and for values outside the Int32 range, such as
            // "3000000000".
            return int.TryParse(attributeValue, out _);
        }

        /// <summary>
        /// 异步记录验证结果到指定目录
        /// </summary>
        /// <param name="dataSourceName">数据源名</param>
        /// <param name="filterId">过滤器ID</param>
        /// <param name="parameters">参数集合</param>
        /// <param name="messages">消息列表</param>
        private static async Task LogValidateResult(string dataSourceName, 
                                                   string filterId, 
                                                   IEnumerable<DataParameter> parameters, 
                                                   List<string> messages)
        {
            if (messages == null || messages.Count == 0)
            {
                return;
            }

            // Folder name is the eight-digit year, month and day under the application base
            // directory.
            var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DataValidate", DateTime.Today.ToString("yyyyMMdd"));
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            var key = ReportDataKeyGenerator.Generate(dataSourceName, filterId, parameters);
            var fullFileName = Path.Combine(dir, $"{key}.txt");

            // FileMode.Create truncates an existing file, so the same key on the same day
            // overwrites the earlier result.
            using (var sw = new StreamWriter(new FileStream(fullFileName, FileMode.Create, FileAccess.Write)))
            {
                // Messages are separated by newlines, with no trailing newline.
                await sw.WriteAsync(string.Join(Environment.NewLine, messages));
            }
        }
    }


}
