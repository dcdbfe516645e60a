using JsonConversions;

namespace DortaZa
{
    /// <summary>
    /// Reads members and scalar values out of the JSON wrappers; each reader gives null where the
    /// value is missing or of another kind.
    /// </summary>
    public static class JsonExtensions
    {
        public static IJsonValue Null()
        {
            return new JsonValue(null);
        }

        /// <summary>
        /// The member of an object, or null where the value is no object or has no such member.
        /// </summary>
        public static IJsonValue Get(this IJsonValue value, string name)
        {
            var obj = value == null ? null : value.UnwrapJson() as System.Json.JsonObject;
            if (obj == null || !obj.ContainsKey(name))
            {
                return null;
            }
            return obj[name].WrapJson();
        }

        public static long? AsInteger(this IJsonValue value)
        {
            if (value == null || value.ValueType != JsonValueType.Number)
            {
                return null;
            }
            return (long)value.UnwrapJson();
        }

        public static double? AsNumber(this IJsonValue value)
        {
            if (value == null || value.ValueType != JsonValueType.Number)
            {
                return null;
            }
            return (double)value.UnwrapJson();
        }

        public static bool? AsBool(this IJsonValue value)
        {
            if (value == null || value.ValueType != JsonValueType.Boolean)
            {
                return null;
            }
            return (bool)value.UnwrapJson();
        }

        public static string AsString(this IJsonValue value)
        {
            if (value == null || value.ValueType != JsonValueType.String)
            {
                return null;
            }
            return (string)value.UnwrapJson();
        }
    }
}
