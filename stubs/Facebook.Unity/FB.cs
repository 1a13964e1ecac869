// Stand-in for the Facebook SDK's sign-in (Facebook.Unity): logging in signs in the one player that FacebookUser.json beside the program names; no account, no network.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Facebook.Unity
{
    public static class FB
    {
        // The signed-in player's fields as the Graph API's "me" gives them ("id", "first_name").
        public static Dictionary<string, object> Me { get; private set; }

        // Answers on the next frame, as the SDK answers later than the call.
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<bool> result)
        {
            MEC.Timing.RunCoroutine(Answer(result));
        }

        static IEnumerator<float> Answer(Action<bool> result)
        {
            yield return MEC.Timing.WaitForOneFrame;
            Me = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "FacebookUser.json")));
            result(true);
        }

        // Shares a post with the title and description; answers on the next frame, true when shared.
        public static void ShareLink(string contentTitle, string contentDescription, Action<bool> callback)
        {
            MEC.Timing.RunCoroutine(Shared(contentTitle, contentDescription, callback));
        }

        static IEnumerator<float> Shared(string contentTitle, string contentDescription, Action<bool> callback)
        {
            yield return MEC.Timing.WaitForOneFrame;
            UnityEngine.Debug.Log("[FB] Shared \"" + contentTitle + "\": " + contentDescription);
            callback(true);
        }

        public static void LogOut()
        {
            Me = null;
        }
    }
}
