/*
 * An exception carrying a message plus an untyped EzData payload for callers.
 */
using System;

namespace ZalviMex.Designer.Interfaces.Services
{
    public class EzException : Exception
    {
        public EzException(string message) : base(message) { }

        public object EzData { get; set; }
    }
}
