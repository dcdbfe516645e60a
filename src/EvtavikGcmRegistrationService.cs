using System;
using Android.App;
using Android.Content;
using Android.Gms.Gcm;
using Android.Gms.Iid;
using Android.Util;

namespace DortaZa {

    /// <summary>
    /// This function takes care of registering push notification token to the push notification server.
    /// </summary>
    public class EvtavikGcmRegistrationService : Android.App.IntentService {
        /// <summary>
        /// The function fetches the push notification token. If the token differs from the stored one,
        /// it subscribes the token to the topic, stores it and registers it with the server.
        /// Otherwise it lets the application state check whether the token still has to be registered.
        /// </summary>
        /// <param name="intent"></param>
        protected override void OnHandleIntent (Intent intent) {
            // Any failure in this method is swallowed, so a missing or failed token leaves the
            // stored token unchanged and the next run tries again.
            try {
                ApplicationState app_state = ((Application)Application).MainAppState;

                // The first ID is the sender the token is requested for; the second names the
                // topic the token is subscribed to.
                string sender_id = app_state.GcmId1;
                string topic_id = app_state.GcmId2;

                //Make sure all the parameters are in place
                if (string.IsNullOrEmpty (sender_id) || string.IsNullOrEmpty (topic_id))
                {
                    // Both IDs are required, because the topic name is built from the second one.
                    return;
                }

                InstanceID instance_id = InstanceID.GetInstance (Android.App.Application.Context);
                string token = instance_id.GetToken (sender_id, Android.Gms.Gcm.GoogleCloudMessaging.InstanceIdScopeGcm);

                //Check if we need to update the token
                if (PlatformUtils.GetStringPreference(app_state.PNGeneral, app_state.PKGcmToken, "") != token)
                {
                    //New token, re-subscribe
                    GcmPubSub pubSub = GcmPubSub.GetInstance (this);
                    // The subscription is made before the token is stored, so if subscribing
                    // throws, the stored token still differs and the next run subscribes again.
                    pubSub.Subscribe (token, "/topics/" + topic_id, null);
                    PlatformUtils.SetStringPreference(app_state.PNGeneral, app_state.PKGcmToken, token);

                    //Save the new token to the server
                    app_state.InitRegisterGcmTokenToServer ();
                }
                else
                {
                    // The token is unchanged, but the server registration may still be pending, so
                    // the application state decides whether to send it again.
                    app_state.CheckAndRegisterGcmTokenToServerIfRequired ();
                }
            } catch (Exception) {
            }
        }
    }
}
