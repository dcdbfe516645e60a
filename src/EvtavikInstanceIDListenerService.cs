using Android.App;
using Android.Content;

namespace DortaZa
{
    /// <summary>
    /// Empty service place holder to use for registering push notification token 
    /// refreshing in the application that extends this function
    /// </summary>
	public class EvtavikInstanceIDListenerService : Android.Gms.Iid.InstanceIDListenerService
	{
	}
}
