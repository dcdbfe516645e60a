/*
 * Holds a System.Json array and always reports Array; GetJsonValue returns the same instance given
 * to the constructor, not a copy.
 */
namespace DortaZa
{
    /// <summary>
    /// Wraps a System.Json array.
    /// </summary>
    public class JsonArray : IJsonValue
    {
        readonly System.Json.JsonArray _value;

        public JsonArray(System.Json.JsonArray value)
        {
            _value = value;
        }

        public JsonValueType ValueType
        {
            get { return JsonValueType.Array; }
        }

        public System.Json.JsonArray GetJsonValue()
        {
            return _value;
        }
    }
}
