/*
 * A business exception that carries only a message and no inner exception.
 */
using System;

namespace ZalviMex.Models
{
    /// <summary>
    /// 业务异常，消息直接展示给用户
    /// </summary>
    public class ZalviMexException : Exception
    {
        public ZalviMexException(string message) : base(message)
        {
        }
    }
}
