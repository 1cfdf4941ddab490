// Stands in for Spring.NET's DefaultListableObjectFactory, which is not available.
using Spring.Objects.Factory;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Spring.Objects.Factory.Support
{
    /// <summary>
    /// Holds object definitions (a type and the properties to set to other objects by id) and
    /// makes each object once, as a singleton, when it is first asked for.
    /// </summary>
    public class DefaultListableObjectFactory : IListableObjectFactory
    {
        private readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        private readonly Dictionary<string, IDictionary<string, string>> _references = new Dictionary<string, IDictionary<string, string>>();
        private readonly Dictionary<string, object> _singletons = new Dictionary<string, object>();
        private readonly object _lock = new object();

        /// <summary>
        /// propertyReferences maps a property name to the id of the object it is set to.
        /// </summary>
        public void RegisterObjectDefinition(string id, Type type, IDictionary<string, string> propertyReferences)
        {
            if (_types.ContainsKey(id))
            {
                throw new InvalidOperationException(string.Format("Object '{0}' is defined twice.", id));
            }
            _types.Add(id, type);
            _references.Add(id, propertyReferences);
        }

        public T GetObject<T>()
        {
            var ids = IdsOfType(typeof(T));
            if (ids.Count != 1)
            {
                throw new InvalidOperationException(string.Format("{0} objects of type {1} are defined; one was expected.", ids.Count, typeof(T)));
            }
            return (T)GetObject(ids[0]);
        }

        public IDictionary<string, object> GetObjectsOfType(Type type)
        {
            return IdsOfType(type).ToDictionary(id => id, id => GetObject(id));
        }

        public IDictionary<string, T> GetObjects<T>()
        {
            return IdsOfType(typeof(T)).ToDictionary(id => id, id => (T)GetObject(id));
        }

        private List<string> IdsOfType(Type type)
        {
            return _types.Where(x => type.IsAssignableFrom(x.Value)).Select(x => x.Key).ToList();
        }

        /// <summary>
        /// The new object is registered before its properties are set, so objects that refer to
        /// each other get each other's one instance.
        /// </summary>
        private object GetObject(string id)
        {
            lock (_lock)
            {
                object instance;
                if (_singletons.TryGetValue(id, out instance))
                {
                    return instance;
                }
                if (!_types.ContainsKey(id))
                {
                    throw new InvalidOperationException(string.Format("No object '{0}' is defined.", id));
                }
                instance = Activator.CreateInstance(_types[id]);
                _singletons.Add(id, instance);
                foreach (var reference in _references[id])
                {
                    var property = _types[id].GetProperty(reference.Key);
                    if (property == null)
                    {
                        throw new InvalidOperationException(string.Format("{0} has no property {1}.", _types[id], reference.Key));
                    }
                    property.SetValue(instance, GetObject(reference.Value));
                }
                return instance;
            }
        }
    }
}
