namespace DortaZa.Utils
{
    /// <summary>
    /// Called with the alert's action id when the user cancels an <see cref="DortaZa.Alert"/>.
    /// </summary>
    public delegate void OnAlertDismissed(int actionId);

    /// <summary>
    /// Called with the built dialog before an <see cref="DortaZa.Alert"/> shows it.
    /// </summary>
    public delegate void OnAlertPrepared(Android.Support.V7.App.AlertDialog dialog, int actionId);
}
