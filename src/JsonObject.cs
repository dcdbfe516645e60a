/*
 * Wraps a System.Json object, either a new empty one or one passed in. Add unwraps each IJsonValue
 * through the JsonConversions extension before storing it, and Stringify returns the underlying
 * object's JSON text.
 */
using JsonConversions;

namespace DortaZa
{
    /// <summary>
    /// Wraps a System.Json object.
    /// </summary>
    public class JsonObject : IJsonValue
    {
        readonly System.Json.JsonObject _value;

        public JsonObject()
        {
            _value = new System.Json.JsonObject();
        }

        public JsonObject(System.Json.JsonObject value)
        {
            _value = value;
        }

        public JsonValueType ValueType
        {
            get { return JsonValueType.Object; }
        }

        public void Add(string name, IJsonValue value)
        {
            _value.Add(name, value.UnwrapJson());
        }

        /// <summary>
        /// The object as JSON text.
        /// </summary>
        public string Stringify()
        {
            return _value.ToString();
        }

        public System.Json.JsonObject GetJsonValue()
        {
            return _value;
        }
    }
}
