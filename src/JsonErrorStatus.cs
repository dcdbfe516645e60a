using Android.Runtime;

namespace DortaZa
{
	/// <summary>
	/// Json error status.
	/// </summary>
	[Preserve(AllMembers = true)]
	public enum JsonErrorStatus
	{
		/// <summary>
		/// Unknown error.
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// The stream did not contain valid JSON or the input string was not valid JSON when using
		/// the Parse method.
		/// </summary>
		InvalidJsonString = 1,
		/// <summary>
		/// A numeric value is outside the range supported for the JSON.NumberValue type.
		/// </summary>
		InvalidJsonNumber = 2,
		/// <summary>
		/// A requested name/value pair is not contained in the JSON object.
		/// </summary>
		JsonValueNotFound = 3,
		/// <summary>
		/// The JSON parser has a limit of 128 levels of nested objects/arrays.
		/// </summary>
		ImplementationLimit = 4
	}
}
