/*
 * Chinese display names for alignment and decimal-place options, with reverse maps that turn a
 * chosen display string back into its enum value.
 */
using System.Collections.Generic;
using System.Linq;
using ZalviMex.Models.Settings.TableDesign.Base;

namespace ZalviMex.Models.Settings.TableDesign
{
    /// <summary>
    /// 对齐方式与小数位数的中文名称
    /// </summary>
    public static class Constants
    {
        public static Dictionary<FutureHorizontalAlignment, string> HorAlignmentZhStrMap { get; } = new Dictionary<FutureHorizontalAlignment, string>
        {
            [FutureHorizontalAlignment.Default] = "默认",
            [FutureHorizontalAlignment.Left] = "左对齐",
            [FutureHorizontalAlignment.Right] = "右对齐",
            [FutureHorizontalAlignment.Center] = "居中"
        };

        /// <summary>
        /// Static initializers run in declaration order, so this must stay below
        /// HorAlignmentZhStrMap, or it would invert a null map and throw. ToDictionary also throws
        /// if two alignments share a display name, and later edits to the forward map are not
        /// mirrored here.
        /// </summary>
        public static Dictionary<string, FutureHorizontalAlignment> ZhStrHorAlignmentMap { get; } = HorAlignmentZhStrMap.ToDictionary(x => x.Value, x => x.Key);

        public static Dictionary<DecimalPlaces, string> DecimalPlacesZhStrMap { get; } = new Dictionary<DecimalPlaces, string>
        {
            [DecimalPlaces.Round0] = "取整",
            [DecimalPlaces.Round1] = "一位小数",
            [DecimalPlaces.Round2] = "两位小数",
            [DecimalPlaces.Round3] = "三位小数",
            [DecimalPlaces.Round4] = "四位小数",
            [DecimalPlaces.Round5] = "五位小数",
            [DecimalPlaces.Round6] = "六位小数",
            [DecimalPlaces.Exactly] = "不处理"
        };

        /// <summary>
        /// Follows the same ordering rule and inversion as above, for decimal places.
        /// </summary>
        public static Dictionary<string, DecimalPlaces> ZhStrDecimalPlacesMap { get; } = DecimalPlacesZhStrMap.ToDictionary(x => x.Value, x => x.Key);
    }
}
