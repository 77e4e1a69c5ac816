// Stand-ins for the game's outside services, each only with the members the game calls:
// - OneSignal, the push service (OneSignal, OneSignalPush.MiniJSON): tags kept in a table and logged,
//   notifications checked, recorded and logged with their send time.
// - Unity Ads (UnityEngine.Advertisements): ready, and the video reports Finished, unless a test sets
//   otherwise.
// - I2 Localization (I2.Loc): terms from a table that the host loads.
// - UI Extensions' VerticalScrollSnap (UnityEngine.UI.Extensions): keeps the current screen.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;

public static class OneSignal
{
    public const string kOSSettingsAutoPrompt = "kOSSettingsAutoPrompt";
    public const string kOSSettingsInAppLaunchURL = "kOSSettingsInAppLaunchURL";

    public enum LOG_LEVEL
    {
        NONE,
        INFO
    }

    public enum OSInFocusDisplayOption
    {
        None,
        InAppAlert,
        Notification
    }

    public delegate void OnPostNotificationSuccess(Dictionary<string, object> response);

    public delegate void OnPostNotificationFailure(Dictionary<string, object> response);

    public static OSInFocusDisplayOption inFocusDisplayType;

    public static readonly Dictionary<string, string> tags = new Dictionary<string, string>();

    public static readonly List<Dictionary<string, object>> notifications = new List<Dictionary<string, object>>();

    /// <summary>This device's id, as the push service would hand it out.</summary>
    static readonly string userId = Guid.NewGuid().ToString();

    public class Builder
    {
        public Builder Settings(Dictionary<string, bool> settings) => this;

        public void EndInit()
        {
        }
    }

    public static Builder StartInit(string appId) => new Builder();

    public static void SetLogLevel(LOG_LEVEL logLevel, LOG_LEVEL visualLevel)
    {
    }

    public static void SendTag(string key, string value)
    {
        tags[key] = value;
        Debug.Log("OneSignal tag " + key + "=" + value);
    }

    public static OSPermissionSubscriptionState GetPermissionSubscriptionState()
        => new OSPermissionSubscriptionState { subscriptionStatus = new OSSubscriptionState { userId = userId } };

    public static void PostNotification(Dictionary<string, object> data, OnPostNotificationSuccess onSuccess, OnPostNotificationFailure onFailure)
    {
        bool hasRecipients = data.TryGetValue("include_player_ids", out object ids) && ids is List<string> list && list.Count > 0
            && list.TrueForAll(id => !string.IsNullOrEmpty(id));
        bool hasContents = data.TryGetValue("contents", out object contents) && contents is Dictionary<string, string> texts && texts.Count > 0;
        if (!hasRecipients || !hasContents)
        {
            onFailure?.Invoke(new Dictionary<string, object> { ["errors"] = hasRecipients ? "no contents" : "no recipients" });
            return;
        }
        notifications.Add(data);
        data.TryGetValue("send_after", out object sendAfter);
        Debug.Log("OneSignal notification scheduled for " + sendAfter);
        onSuccess?.Invoke(new Dictionary<string, object> { ["id"] = Guid.NewGuid().ToString(), ["recipients"] = ((List<string>)ids).Count });
    }
}

public class OSSubscriptionState
{
    public string userId;
}

public class OSPermissionSubscriptionState
{
    public OSSubscriptionState subscriptionStatus;
}

public class OSNotificationOpenedResult
{
}

namespace OneSignalPush.MiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj) => JsonSerializer.Serialize(obj);
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>Set only by a test.</summary>
        public static bool ready = true;

        public static ShowResult result = ShowResult.Finished;

        public static bool IsReady() => ready;

        public static void Show(ShowOptions options) => options.resultCallback?.Invoke(result);
    }
}

namespace I2.Loc
{
    public static class ScriptLocalization
    {
        public static readonly Dictionary<string, string> terms = new Dictionary<string, string>();

        /// <summary>An unknown term reads as itself.</summary>
        public static string Get(string term) => terms.TryGetValue(term, out string text) ? text : term;
    }

    /// <summary>Sets the Text on its object to the term's translation.</summary>
    public class Localize : MonoBehaviour
    {
        public string term;

        public void SetTerm(string primary)
        {
            term = primary;
            Text text = GetComponent<Text>();
            if (text)
                text.text = ScriptLocalization.Get(primary);
        }
    }
}

namespace UnityEngine.UI.Extensions
{
    public class VerticalScrollSnap : MonoBehaviour
    {
        public int StartingScreen;
        public int CurrentPage;

        public void GoToScreen(int screenIndex) => CurrentPage = screenIndex;
    }
}
