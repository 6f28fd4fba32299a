using UnityEngine;
using Xunit;

public class AdsTests
{
    const string Confirm = "UIMsgBox(Clone)/Container/layer_btn/btn01";

    [Fact]
    public void HomeAdButtonWinsBackAHeart()
    {
        Play.Boot();
        DataMngr.GetInstance().ChangePlayerHeart(-1);
        Play.Wait(0.1f);
        Assert.Equal("btn_heart_d", Play.Sprite("UIWinHome(Clone)/HeartRef/Heart2"));
        Play.Click("BtnAds");
        Assert.Equal(Play.Tr("ui_tips_11"), Play.Message);
        Play.Click(Confirm);
        // Five hearts fly to the hearts; the last one adds a heart.
        Assert.Equal(2, Play.Profile.heart);
        Assert.Equal("icon_heart_gage", Play.Sprite("UIWinHome(Clone)/UISprite"));
        Assert.False(Play.Shown("UIInputBlock(Clone)"));
        Play.Wait(1.2f);
        Assert.Equal(3, Play.Profile.heart);
        Assert.Equal("icon_heart", Play.Sprite("UIWinHome(Clone)/HeartRef/Heart2"));
        Assert.False(Play.Shown("BtnAds"));
        Assert.False(Play.Shown("UIWinHome(Clone)/UISprite"));

        // A skipped view gives nothing; with no ad ready the tip says so.
        DataMngr.GetInstance().ChangePlayerHeart(-1);
        Play.Wait(0.1f);
        Vungle.standInCompleted = false;
        Play.Click("BtnAds");
        Play.Click(Confirm);
        Assert.Equal(Play.Tr("ui_tips_22"), Play.Message);
        Play.Click(Confirm);
        Play.Wait(1.2f);
        Assert.Equal(2, Play.Profile.heart);
        Vungle.standInAvailable = false;
        Play.Click("BtnAds");
        Play.Click(Confirm);
        Assert.Equal(Play.Tr("ui_tips_17"), Play.Tip);
        // The Unity Ads path hands its result to its own caller.
        Vungle.standInAvailable = true;
        bool viewed = true;
        MyAds.myAds.ShowRewardedAd(r => viewed = r);
        Assert.False(viewed);

        // Hearts stay between 0 and the maximum.
        DataMngr.GetInstance().ChangePlayerHeart(5);
        Assert.Equal(3, Play.Profile.heart);
        DataMngr.GetInstance().ChangePlayerHeart(-9);
        Assert.Equal(0, Play.Profile.heart);
    }

    [Fact]
    public void NoHeartsOffersTheAdOrTheChallenge()
    {
        Play.Boot(5);
        DataMngr.GetInstance().ChangePlayerHeart(-3);
        Play.OpenCountry(0);
        Play.Click("UIDialogCountryInfo(Clone)/BtnEnter");
        Assert.Equal(Play.Tr("ui_tips_06"), Play.Message);
        Assert.Equal(Play.Tr("btn_ads"), Play.Text("layer_btn/btn01/label_content"));
        Assert.Equal(Play.Tr("btn_skiptochallenge"), Play.Text("layer_btn/btn02/label_content"));
        Assert.Equal(GameStateEnum.Home, Game.GetInstance().currentStateType);
        // A completed ad adds a heart and the battle starts.
        Play.Click(Confirm);
        Play.Wait(0.5f);
        Assert.Equal(1, Play.Profile.heart);
        Assert.Equal(GameStateEnum.Embattle, Game.GetInstance().currentStateType);
        Assert.Equal("icon_heart", Play.Sprite("UIWinEmbattle(Clone)/HeartRef/Heart0"));

        // Out of hearts again at the result dialog: the challenge opens over the home map.
        Board b = Board.Read();
        Board.PlayMoves(b.Solve(s => b.OnTrap(s), true));
        Play.Wait(2f);
        Assert.Equal(0, Play.Profile.heart);
        Play.Click("BtnAgain");
        Assert.Equal(Play.Tr("ui_tips_06"), Play.Message);
        Play.Click("UIMsgBox(Clone)/Container/layer_btn/btn02");
        Play.Wait(0.5f);
        Assert.Equal(GameStateEnum.Home, Game.GetInstance().currentStateType);
        Assert.True(Play.Shown("UIDialogChallengeInfo(Clone)") && Play.Shown("UIWinHome(Clone)"));
        Assert.False(Play.ResultShown);
    }
}
