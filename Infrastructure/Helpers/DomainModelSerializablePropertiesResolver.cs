/*
 * A Json.NET contract resolver that lists every writable instance property, public or not, and
 * marks each one as readable and writable. Fields and get-only properties are left out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;

namespace ZalviMex.Infrastructure.Helpers
{
    public class DomainModelSerializablePropertiesResolver : DefaultContractResolver
    {
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            // CanWrite drops properties without any setter, including computed ones, so they never
            // appear in the JSON.
            IEnumerable<PropertyInfo> props = type.GetProperties(BindingFlags.Instance |
                    BindingFlags.Public | BindingFlags.NonPublic).Where(x => x.CanWrite);
            List<JsonProperty> result = new List<JsonProperty>();
            foreach (PropertyInfo p in props)
            {
                JsonProperty prop = base.CreateProperty(p, memberSerialization);
                // Forcing both flags overrides whatever the base contract decided for non-public
                // accessors.
                prop.Readable = true;
                prop.Writable = true;
                result.Add(prop);
            }
            return result;
        }
    }
}
