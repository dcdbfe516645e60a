namespace DortaZa
{
    /// <summary>
    /// What the JSON wrappers share.
    /// </summary>
    public interface IJsonValue
    {
        /// <summary>
        /// Kind of the wrapped value.
        /// </summary>
        JsonValueType ValueType { get; }
    }
}
