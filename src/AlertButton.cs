namespace DortaZa
{
	/// <summary>
	/// Enum AlertButton
	/// </summary>
	public enum AlertButton
	{
		/// <summary>
		/// type button positive
		/// </summary>
		Positive = 0,
		/// <summary>
		/// type button negative
		/// </summary>
		Negative = 1,
		/// <summary>
		/// type button neutral
		/// </summary>
		Neutral = 2
	}
}
