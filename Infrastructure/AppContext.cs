/*
 * Wraps the Spring.NET application context taken from ContextRegistry and exposes one shared
 * instance, created by the static constructor, for typed lookups. Get<T> returns a single object
 * or null, and the GetAll overloads return every registered object of a type.
 */
using Spring.Context;
using Spring.Context.Support;
using Spring.Objects.Factory;
using Spring.Objects.Factory.Support;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviMex.Infrastructure
{
    public class AppContext
    {
        public static AppContext CURRENT { get; private set; }

        static AppContext()
        {
            CURRENT = new AppContext();
        }

        public AppContext()
        {
            _innerContext = ContextRegistry.GetContext();
        }

        public T Get<T>() where T : class
        {
            // Any exception from the container is swallowed, so a null result does not say why the
            // lookup failed.
            T result = default(T);
            try
            {
                result = _innerContext.GetObject<T>();
            }
            catch { }
            return result;
        }

        public object[] GetAll(Type t)
        {
            return (from r in _innerContext.GetObjectsOfType(t) select r.Value).ToArray();
        }

        public IEnumerable<T> GetAll<T>() where T : class
        {
            return (from r in _innerContext.GetObjects<T>() select r.Value).ToList();
        }

        public IEnumerable<object> Get(Type t)
        {
            // Returns the same array as GetAll(Type), typed as a sequence.
            return this.GetAll(t);
        }

        private IApplicationContext _innerContext;
    }
}
