namespace DortaZa
{
    /// <summary>
    /// The app's own state, handed to <see cref="Application.MainAppState"/>: the push ids, where
    /// the push token is stored, and the calls that reach the app's server.
    /// </summary>
    public abstract class ApplicationState
    {
        /// <summary>
        /// The push sender id that the token is requested for.
        /// </summary>
        public string GcmId1 { get; set; }

        /// <summary>
        /// The id that names the topic the token is subscribed to.
        /// </summary>
        public string GcmId2 { get; set; }

        /// <summary>
        /// Name of the preference that holds the push token.
        /// </summary>
        public string PNGeneral { get; set; }

        /// <summary>
        /// Key of the push token in that preference.
        /// </summary>
        public string PKGcmToken { get; set; }

        /// <summary>
        /// Sends a new push token to the app's server.
        /// </summary>
        public abstract void InitRegisterGcmTokenToServer();

        /// <summary>
        /// Sends the stored push token to the app's server if it has not been registered yet.
        /// </summary>
        public abstract void CheckAndRegisterGcmTokenToServerIfRequired();
    }
}
