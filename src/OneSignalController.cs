/*
 * Initializes OneSignal push once and keeps this object across scene loads. Start resets two
 * per-session tags. PostNotification schedules a break-over push to this device's own subscription
 * ID after a given number of seconds; the success or failure text is kept only in extraMessage.
 */
using System;
using System.Collections.Generic;
using OneSignalPush.MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class OneSignalController : MonoBehaviour
{
    public static OneSignalController instance;
    static string oneSignalDebugMessage;
    string extraMessage = string.Empty;
    static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {
        
        

    }


    void Awake()
    {
        instance = this;

    

        // Survives the scene-1 reloads done by GameController.
        DontDestroyOnLoad(gameObject);

        // Enables the automatic permission prompt and opening of launch URLs inside the app.
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID")
            .Settings(new Dictionary<string, bool>() {
             { OneSignal.kOSSettingsAutoPrompt, true },
             { OneSignal.kOSSettingsInAppLaunchURL, true } }).EndInit();

        OneSignal.SetLogLevel(OneSignal.LOG_LEVEL.INFO, OneSignal.LOG_LEVEL.INFO);
        // Notifications arriving while the app is in focus are not shown.
        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.None;



    }

    void Start()
    {
        OneSignal.SendTag("LastSessionVideoAttempts", "0");
        OneSignal.SendTag("LastSessionWatchedVideos", "0");
        var getLastVersion = PlayerPrefs.GetString("CurrentVersion", "0");
    }

   

    /// <summary>
    /// send_after is the current UTC time plus seconds in the "U" full date-time format; e.g. 3600
    /// schedules the push one hour later.
    /// </summary>
    public void PostNotification(int seconds)
    {
        

        var status = OneSignal.GetPermissionSubscriptionState();
        var playerId = status.subscriptionStatus.userId;
        var notificationContent = new Dictionary<string, object>();


        notificationContent["contents"] = new Dictionary<string, string>() {
            {
                "en",
                "Your break time has finished. Come to play!"
            },
            {
                "es",
                "Tu descanso ha terminado. ¡Vuelve a jugar!"

            }
        };
        // The push targets only the subscription ID of this device.
        notificationContent["include_player_ids"] = new List<string>() { playerId };
        notificationContent["send_after"] = System.DateTime.Now.ToUniversalTime().AddSeconds(seconds).ToString("U");

        extraMessage = "Posting test notification now.";

        // Both callbacks only store a message; nothing else reacts to the result.
        OneSignal.PostNotification(notificationContent, (responseSuccess) => {
            extraMessage = "Notification posted successful! Delayed by about " + seconds + " seconds to give you time to press the home button to see a notification vs an in-app alert.\n" + Json.Serialize(responseSuccess);
        },
            (responseFailure) => {
                extraMessage = "Notification failed to post:\n" + Json.Serialize(responseFailure);
            });
    }




}
