// Stands in for Spring.NET's ContextRegistry, which is not available.
using System;
using System.IO;

namespace Spring.Context.Support
{
    /// <summary>
    /// Gives the process one shared context, read from objects.xml in the application's base
    /// folder on first request.
    /// </summary>
    public static class ContextRegistry
    {
        private static readonly Lazy<IApplicationContext> _context = new Lazy<IApplicationContext>(
            () => new XmlApplicationContext(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "objects.xml")));

        public static IApplicationContext GetContext()
        {
            return _context.Value;
        }
    }
}
