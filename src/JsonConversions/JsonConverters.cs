/*
 * Extension methods convert between System.Json values and the DortaZa wrapper types in both
 * directions. Wrapping picks a wrapper by JsonType: objects and arrays get their own wrappers, and
 * every other kind gets the general value wrapper.
 */
using System;
using System.Json;

namespace JsonConversions
{
    [Android.Runtime.Preserve(AllMembers = true)]
    static class JsonConverters
    {


        public static DortaZa.IJsonValue WrapJson(this JsonValue v)
        {
            if (v == null)
            {
                // A missing value becomes the wrapper library's null value rather than a C# null.
                return DortaZa.JsonExtensions.Null();
            }
            switch (v.JsonType)
            {
                case JsonType.Object:
                    return new DortaZa.JsonObject((JsonObject)v);
                case JsonType.Array:
                    return new DortaZa.JsonArray((JsonArray)v);
                default:
                    return new DortaZa.JsonValue(v);
            }
        }
        public static JsonValue UnwrapJson(this DortaZa.IJsonValue v)
        {
            if (v == null)
            {
                // A null wrapper is swapped for the library's null value and sent through the same
                // type checks.
                return UnwrapJson(DortaZa.JsonExtensions.Null());
            }
            if (v is DortaZa.JsonValue)
            {
                return ((DortaZa.JsonValue)v).GetJsonValue();
            }
            if (v is DortaZa.JsonArray)
            {
                return ((DortaZa.JsonArray)v).GetJsonValue();
            }
            if (v is DortaZa.JsonObject)
            {
                return ((DortaZa.JsonObject)v).GetJsonValue();
            }
            // Any other IJsonValue implementation is rejected.
            throw new ArgumentException();
        }
    }
}
