/*
 * Offers two rewarded-video paths behind one callback: PlayAds goes through the Vungle SDK and
 * ShowRewardedAd through Unity Ads, and both report true only for a fully watched ad. Awake
 * publishes the instance in the static myAds field and subscribes to the Vungle events, and
 * OnDestroy removes them. Both paths store their callback in the shared adsCallBack field, so a
 * second request made before the first finishes replaces the first callback.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class MyAds : MonoBehaviour {
    public static MyAds myAds;


    Action<bool> adsCallBack;

    void Awake()
    {
        myAds = this;
        //配置Vungle
        Vungle.init("VUNGLE_APP_ID", string.Empty, string.Empty);
        //Attach event handlers.
        Vungle.onAdStartedEvent += onAdStartedEvent;
        Vungle.onAdFinishedEvent += onAdFinishedEvent;
        Vungle.adPlayableEvent += adPlayableEvent;
    }


    void OnDestroy()
    {
        //Remove event handlers
        Vungle.onAdStartedEvent -= onAdStartedEvent;
        Vungle.onAdFinishedEvent -= onAdFinishedEvent;
        Vungle.adPlayableEvent -= adPlayableEvent;
    }

    public void PlayAds(Action<bool> _callback)
    {
        adsCallBack = _callback;
        // With no ad ready, only a tip is shown and the callback is never called.
        if (Vungle.isAdvertAvailable())
        {
            // Blocks input while the ad plays; onAdFinishedEvent hides the block again.
            UIManager.GetInstance().uiInputBlock.ShowSelf();
            Vungle.playAd();
        }
        else
        {
            UIManager.GetInstance().uiTips.ShowWithKey("ui_tips_17");
        }
    }

    public void ShowRewardedAd(Action<bool> _callback)
    {
        adsCallBack = _callback;
        if (Advertisement.IsReady("rewardedVideo"))
        {

            var options = new ShowOptions {resultCallback = HandleShowResult};
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            UIManager.GetInstance().uiTips.ShowWithKey("ui_tips_17");
        }
    }

    void HandleShowResult(ShowResult result)
    {
		UIManager.GetInstance().uiInputBlock.HideSelf();
        // Finished maps to true; Skipped and Failed both map to false.
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                adsCallBack(true);
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                adsCallBack(false);
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                adsCallBack(false);
                break;
        }
    }
    
    private void onAdStartedEvent()
    {
        Debug.Log("onAdStartedEvent");
    }

    private void onAdFinishedEvent(AdFinishedEventArgs arg)
    {
		UIManager.GetInstance().uiInputBlock.HideSelf();
        // IsCompletedView becomes the reward flag, so a partly watched ad reports false.
        adsCallBack(arg.IsCompletedView);
        Debug.Log("onAdFinishedEvent. watched: " + arg.TimeWatched + ", length: " + arg.TotalDuration + ", isCompletedView: " + arg.IsCompletedView);
    }

    private void adPlayableEvent(bool playable)
    {
        Debug.Log("adPlayableEvent: " + playable);
    }
}
