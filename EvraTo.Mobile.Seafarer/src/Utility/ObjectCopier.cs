using Newtonsoft.Json;

namespace EvraTo.Mobile.Seafarer.Utility
{
    public static class ObjectCopier
    {

        public static T CloneJson<T>(this T source)
        {
            if (source == null) { return default(T); }

            // Don't serialize a null object, simply return the default for that object
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings()
            {
                ObjectCreationHandling = ObjectCreationHandling.Replace
            };

            // The JSON round trip copies only serialized members. Replace keeps lists that are
            // filled in constructors from gaining duplicate items when deserialized.
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source), jsonSerializerSettings);
        }
    }
}
