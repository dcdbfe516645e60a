namespace DortaZa
{
	/// <summary>
	/// Error on request to WebApi.
	/// </summary>
	public enum WebApiErrors
	{
		/// <summary>
		/// unknown error
		/// </summary>
		WEBAPI_ERROR_UNKNOWN = 10001,
		/// <summary>
		/// WebException
		/// </summary>
		WEBAPI_ERROR_WEBEXCEPTION = 10002,
		/// <summary>
		/// error canceled request.
		/// </summary>
		WEBAPI_ERROR_REQUEST_CANCELED = 10003,
		/// <summary>
		/// error in process response.
		/// </summary>
		WEBAPI_ERROR_PROCESS_RESPONSE = 10004,
		/// <summary>
		/// corrupted data from server.
		/// </summary>
		WEBAPI_ERROR_RESPONSE_DATA_CORRUPTED = 10005,
		/// <summary>
		/// server not found
		/// </summary>
		WEBAPI_SERVER_NOT_FOUND = 10061
	}
}
