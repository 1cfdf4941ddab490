// Stands in for Spring.NET's IListableObjectFactory, which is not available.
using System;
using System.Collections.Generic;

namespace Spring.Objects.Factory
{
    /// <summary>
    /// Look-ups by type over the objects a factory defines.
    /// </summary>
    public interface IListableObjectFactory
    {
        /// <summary>
        /// Throws unless exactly one defined object is assignable to T.
        /// </summary>
        T GetObject<T>();

        /// <summary>
        /// Keyed by object id; empty when nothing is assignable to the type.
        /// </summary>
        IDictionary<string, object> GetObjectsOfType(Type type);

        IDictionary<string, T> GetObjects<T>();
    }
}
