namespace DortaZa
{
	/// <summary>
	/// Flow strategy for events.
	/// </summary>
	public enum EventFlowStrategy
	{
		/// <summary>
		/// Only use local events
		/// </summary>
		LocalOnly = 0,
		/// <summary>
		/// Only use global events
		/// </summary>
		GlobalOnly = 1,
		/// <summary>
		/// Use both events. Block(s) with local event will be generated too.
		/// </summary>
		Both = 2,
		/// <summary>
		/// Use global events only if there is no local event handler for specific event.
		/// </summary>
		GlobalIfNoLocalHandlerExit = 3
	}
}
