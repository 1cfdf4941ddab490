/*
 * Routes all JSON serialization through one settings object, built once in the static constructor
 * and shared by every call. Reference loops are skipped, private parameterless constructors may be
 * used, and DomainModelSerializablePropertiesResolver chooses the properties. A null object, or
 * null or empty text, yields null instead of throwing.
 */
using System;
using Newtonsoft.Json;

namespace ZalviMex.Infrastructure.Helpers
{
    public static class DomainModelSerializer
    {
        static DomainModelSerializer()
        {
            JsSettings = new JsonSerializerSettings()
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor, ContractResolver = new DomainModelSerializablePropertiesResolver()
            };
        }

        public static String Serialize(Object obj)
        {
            if (obj != null)
                return JsonConvert.SerializeObject(obj, JsSettings);
            return null;
        }

        public static T Deserialize<T>(String json) where T : class
        {
            if (!String.IsNullOrEmpty(json))
                return JsonConvert.DeserializeObject<T>(json, JsSettings);
            return null;
        }

        public static Object Deserialize(String json, Type type)
        {
            if (!String.IsNullOrEmpty(json))
                return JsonConvert.DeserializeObject(json, type, JsSettings);
            return null;
        }

        private static JsonSerializerSettings JsSettings;
    }
}
