using Android.Content;

namespace DortaZa
{
    /// <summary>
    /// Called when the user cancels a <see cref="SimpleAlertDialog"/>.
    /// </summary>
    public delegate void OnDialogDismissed();

    /// <summary>
    /// Called with the indicator's action id when the user cancels a <see cref="ProgressIndicator"/>.
    /// </summary>
    public delegate void OnProgressIndicatorCanceled(int actionId);

    /// <summary>
    /// Called when an <see cref="OptionalProgressIndicator"/> closes other than by its Cancel.
    /// </summary>
    public delegate void OnProgressKilled();

    /// <summary>
    /// Receives the event intent that an <see cref="EventReceiver"/> got.
    /// </summary>
    public delegate void EventCallback(Intent intent);

    /// <summary>
    /// Reports how far a download has come, in percent.
    /// </summary>
    public delegate void FileTransferProgressIndicator(string transferId, int percentage);
}
