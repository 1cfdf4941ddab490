/*
 * A name/value parameter that compares by value.
 */
namespace ZalviMex.Models.Reports
{
    /// <summary>
    /// 数据源参数，按值比较
    /// </summary>
    public class DataParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as DataParameter;
            return other != null && other.Name == Name && other.Value == Value;
        }

        public override int GetHashCode()
        {
            // Joins name and value with '=' and clears the sign bit, so the hash is never
            // negative; null hashes like empty.
            return ((Name ?? string.Empty) + "=" + (Value ?? string.Empty)).GetHashCode() & int.MaxValue;
        }
    }
}
