/*
 * Declares what an input control must offer: setting its initial focus and checking its content,
 * which yields a list of strings.
 */
using System;
using System.Collections.Generic;

namespace ZalviMex.SharedUI.Winform.Controls
{
    public interface IFutureInputControl
    {
        /// <summary>
        /// 设置默认的聚焦位置
        /// </summary>
        void SetDefaultFocus();

        /// <summary>
        /// 验证页面内容是否符合要求
        /// </summary>
        List<String> ValidateContent();
    }
}
