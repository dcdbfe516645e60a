namespace DortaZa
{
	/// <summary>
	/// Request method.
	/// </summary>
	public enum WebApiRequestMethod
	{
		/// <summary>
		/// get
		/// </summary>
		Get = 0,
		/// <summary>
		/// post
		/// </summary>
		Post = 1
	}
}
