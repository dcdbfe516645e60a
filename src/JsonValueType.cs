using Android.Runtime;

namespace DortaZa
{
	/// <summary>
	/// Json value type.
	/// </summary>
	[Preserve(AllMembers = true)]
	public enum JsonValueType
	{
		/// <summary>
		/// Json value is null.
		/// </summary>
		Null = 0,
		/// <summary>
		/// Json value is boolean.
		/// </summary>
		Boolean = 1,
		/// <summary>
		/// Json value is number.
		/// </summary>
		Number = 2,
		/// <summary>
		/// Json value is string.
		/// </summary>
		String = 3,
		/// <summary>
		/// Json value is array.
		/// </summary>
		Array = 4,
		/// <summary>
		/// Json value is object.
		/// </summary>
		Object = 5
	}
}
