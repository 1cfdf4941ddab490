/*
 * Produces random sample values for a fixed set of types. Create checks the requested Type and
 * hands off to one private generator, and every generator draws from a single shared Random. Any
 * other type, including nullable forms such as int?, raises ZalviMexException.
 */
using System;
using ZalviMex.Models;

namespace ZalviMex.Designer.Interfaces.Implement.Helper
{
    /// <summary>
    /// 数据结构定义的随机数据生成器
    /// </summary>
    public static class RandomDataGenerator
    {
        static Random random = new Random();
        /// <summary>
        /// Lowest character code for CreateString; with the exclusive upper bound 123, each
        /// character falls between 'a' and 'z'.
        /// </summary>
        const int START_CHAR = 97;

        public static T Create<T>()
        {
            return (T)Create(typeof(T));
        }

        public static object Create(Type dataType)
        {
            object result = null;
            if (dataType == typeof(string))
            {
                result = CreateString(50);
            }
            else if (dataType == typeof(bool))
            {
                result = CreateBoolean();
            }
            else if (dataType == typeof(DateTime))
            {
                result = CreateDateTime();
            }
            else if (dataType == typeof(int))
            {
                result = CreateInt();
            }
            else if (dataType == typeof(decimal))
            {
                result = CreateDecimal();
            }
            else
            {
                throw new ZalviMexException($"不支持的数据类型：{dataType.ToString()}！");
            }

            return result;
        }

        private static string CreateString(int length)
        {
            char[] chars = new char[length];
            for (int i = 0; i < length; i++)
            {
                chars[i] = (char)random.Next(START_CHAR, 123);
            }
            return new string(chars);
        }

        private static bool CreateBoolean()
        {
            // Even results are 50 of the 100 possible values, so true and false are equally
            // likely.
            return random.Next(0, 100) % 2 == 0;
        }

        private static DateTime CreateDateTime()
        {
            // The upper bound is exclusive, so the offset runs from 50 days back to 50 days ahead
            // and keeps the current time of day.
            return DateTime.Now.AddDays(random.Next(-50, 51));
        }

        private static int CreateInt()
        {
            // Never zero or negative; because the upper bound is exclusive, the largest value is
            // int.MaxValue - 1.
            return random.Next(1, int.MaxValue);
        }

        private static decimal CreateDecimal()
        {
            // The sum is a double with a random fraction, for example 1234 + 0.5 gives 1234.5,
            // before it is converted to decimal.
            return (decimal)(random.Next(0, int.MaxValue) + random.NextDouble());
        }
    }
}
