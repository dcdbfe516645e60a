/*
 * Wraps any System.Json value and maps its JsonType onto JsonValueType. A null value is how JSON
 * null is represented. The factory methods build primitives from strings, longs, doubles and
 * booleans, and Parse wraps whatever System.Json parses.
 */
using System.Json;

namespace DortaZa
{
    /// <summary>
    /// Wraps any System.Json value; a null value stands for JSON null.
    /// </summary>
    public class JsonValue : IJsonValue
    {
        readonly System.Json.JsonValue _value;

        public JsonValue(System.Json.JsonValue value)
        {
            _value = value;
        }

        public JsonValueType ValueType
        {
            get
            {
                // Checked before the switch, because a null value has no JsonType to read.
                if (_value == null)
                {
                    return JsonValueType.Null;
                }
                switch (_value.JsonType)
                {
                    case JsonType.Boolean:
                        return JsonValueType.Boolean;
                    case JsonType.Number:
                        return JsonValueType.Number;
                    case JsonType.String:
                        return JsonValueType.String;
                    case JsonType.Array:
                        return JsonValueType.Array;
                    // Covers JsonType.Object and any kind not listed above.
                    default:
                        return JsonValueType.Object;
                }
            }
        }

        public System.Json.JsonValue GetJsonValue()
        {
            return _value;
        }

        public static JsonValue CreateStringValue(string value)
        {
            // A null string gives JSON null, not a string primitive.
            return new JsonValue(value == null ? null : new JsonPrimitive(value));
        }

        public static JsonValue CreateNumberValue(long value)
        {
            return new JsonValue(new JsonPrimitive(value));
        }

        public static JsonValue CreateNumberValue(double value)
        {
            return new JsonValue(new JsonPrimitive(value));
        }

        public static JsonValue CreateBooleanValue(bool value)
        {
            return new JsonValue(new JsonPrimitive(value));
        }

        /// <summary>
        /// Parses any JSON text; invalid text throws.
        /// </summary>
        public static JsonValue Parse(string text)
        {
            return new JsonValue(System.Json.JsonValue.Parse(text));
        }
    }
}
