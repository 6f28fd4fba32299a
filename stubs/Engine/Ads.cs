// Stand-in for the Vungle and Unity Ads SDKs: no ad service is reached. An ad is ready and plays to
// the end at once, raising the started and finished events; the stand-in settings below let a test
// or the host's --ad option make it skipped or unavailable.
using System;

public class AdFinishedEventArgs
{
    public bool IsCompletedView;
    public double TimeWatched;
    public double TotalDuration;
}

public static class Vungle
{
    public static bool standInAvailable = true;
    public static bool standInCompleted = true;

    public static event Action onAdStartedEvent;
    public static event Action<AdFinishedEventArgs> onAdFinishedEvent;
    public static event Action<bool> adPlayableEvent;

    public static void init(string _androidAppId, string _iosAppId, string _winAppId)
    {
        if (adPlayableEvent != null) adPlayableEvent(standInAvailable);
    }

    public static bool isAdvertAvailable() { return standInAvailable; }

    public static void playAd()
    {
        if (onAdStartedEvent != null) onAdStartedEvent();
        AdFinishedEventArgs args = new AdFinishedEventArgs { TotalDuration = 15, TimeWatched = standInCompleted ? 15 : 3, IsCompletedView = standInCompleted };
        if (onAdFinishedEvent != null) onAdFinishedEvent(args);
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string _placementId) { return Vungle.standInAvailable; }

        public static void Show(string _placementId, ShowOptions _options)
        {
            if (_options != null && _options.resultCallback != null)
            {
                _options.resultCallback(Vungle.standInCompleted ? ShowResult.Finished : ShowResult.Skipped);
            }
        }
    }
}
