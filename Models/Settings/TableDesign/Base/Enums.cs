/*
 * Enums for table design settings: a text alignment whose zero value is Default, a decimal-place
 * choice, and a [Flags] user role where Designer (1) and Viewer (2) are separate bits, so a value
 * of 3 holds both.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Dynamic;

namespace ZalviMex.Models.Settings.TableDesign.Base
{
    /// <inheritdoc cref="StiTextHorAlignment"/>
    public enum FutureHorizontalAlignment
    {
        /// <summary>默认</summary>
        Default = 0,
        /// <summary>左对齐</summary>
        Left = 1,
        /// <summary>右对齐</summary>
        Right = 2,
        /// <summary>居中</summary>
        Center = 3
    }


    /// <summary>
    /// Round0 to Round6 each have the value of their suffix, and Exactly takes 7 after them.
    /// </summary>
    public enum DecimalPlaces
    {
        /// <summary>取整</summary>
        [Description("取整")]
        Round0 = 0,
        Round1 = 1,
        Round2 = 2,
        Round3 = 3,
        Round4 = 4,
        Round5 = 5,
        Round6 = 6,
        /// <summary>不处理</summary>
        Exactly = 7
    }


    /// <summary>用户角色</summary>
    [Flags]
    public enum UserRoleEnum
    {
        /// <summary>设计权限</summary>
        Designer = 1,
        /// <summary>预览权限</summary>
        Viewer = 2,
    }
}
