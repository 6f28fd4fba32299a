/*
 * Plays the home screen through Play, starting each test from a fresh boot with new singletons and
 * a new profile. The tests check the new profile's values, how swipes and drags turn the country
 * ring, the rules the country dialog applies to normal and hard mode, and the MissionStatus that
 * DataMngr derives from normalPassed and hardPassed. The tests set profile fields directly to
 * reach later progress without playing battles.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HomeTests
{
    [Fact]
    public void BootShowsHomeWindowAndNewProfile()
    {
        Play.Boot();
        Assert.Equal(GameStateEnum.Home, Game.GetInstance().currentStateType);
        // A fresh profile starts with 100 coins, and the label shows the value as plain text.
        Assert.Equal("100", Play.Text("UIWinHome(Clone)/CoinRef/LabelCoin"));
        // Three full hearts match maxHearts 3; Heart3 and BtnAds stay hidden here, while
        // ProfileTests shows Heart4 and BtnAds once maxHearts is 5.
        for (int i = 0; i < 3; i++) Assert.Equal("icon_heart", Play.Sprite("HeartRef/Heart" + i));
        Assert.False(Play.Shown("UIWinHome(Clone)/HeartRef/Heart3"));
        Assert.False(Play.Shown("BtnAds"));
        // Only the first country shows its element sprite; every later node, however many the data
        // holds, shows the lock sprite.
        Assert.Equal("Element0", Play.Sprite("MapNode0/Symbol"));
        for (int i = 1; i < DataMngr.GetInstance().allCountryData.Count; i++) Assert.Equal("icon_lock_dim", Play.Sprite("MapNode" + i + "/Symbol"));
        // The frame marks the focused node, which is node 0 after boot.
        Assert.True(Play.Shown("MapNode0/Frame"));
        Assert.Equal("bg_season", Play.Find("UIRoot/Camera").GetComponent<AudioSource>().clip.name);
        Assert.True(Play.Profile.coin == 100 && Play.Profile.heart == 3 && Play.Profile.maxHearts == 3);
        Assert.True(Play.Profile.normalPassed == -1 && Play.Profile.hardPassed == -1 && Play.Profile.allRecords.Count == 0);
        // firstTime is true for a new prefs file; ProfileTests shows it false after a reboot with
        // the same file.
        Assert.True(DataMngr.GetInstance().firstTime);

        // Coin observers are told the new total.
        int told = -1;
        Game.GetInstance().observerCoin += c => told = c;
        // Observers receive the new total, not the change: 100 + 5 = 105.
        Game.GetInstance().ChangeCoin(5);
        Play.Wait(0.1f);
        Assert.Equal(105, told);
    }

    [Fact]
    public void SwipeAndSlowDragTurnTheRing()
    {
        Play.Boot();
        // last is the index of the final country, used to check wrapping from node 0 backwards.
        int last = DataMngr.GetInstance().allCountryData.Count - 1;
        // A quick swipe left focuses the next country, right the previous one, wrapping at the ends.
        Play.Drag("DragTrigger", -200, 0, 0.2f);
        Play.Wait(0.5f);
        Assert.True(Play.Shown("MapNode1/Frame"));
        Assert.Equal(22.5f, Play.Find("UIWinHome(Clone)/Circle").transform.localEulerAngles.z, 1);
        Play.Drag("DragTrigger", 200, 0, 0.2f);
        // Two right swipes go 1 to 0, then wrap to last. With the eight default countries that
        // ProfileTests counts, last is 7 and the ring sits at 22.5 × 7 = 157.5 degrees.
        Play.Drag("DragTrigger", 200, 0, 0.2f);
        Play.Wait(0.5f);
        Assert.True(Play.Shown("MapNode" + last + "/Frame"));
        Assert.False(Play.Shown("MapNode0/Frame"));
        Assert.Equal(22.5f * last, Play.Find("UIWinHome(Clone)/Circle").transform.localEulerAngles.z, 1);
        // One left swipe wraps from last back to node 0, so the slow drag below starts at 0
        // degrees.
        Play.Drag("DragTrigger", -200, 0, 0.2f);
        Play.Wait(0.5f);
        // A slow drag turns the ring with the finger and settles on the node nearest the top.
        Play.Drag("DragTrigger", -300, 0, 1f);
        Play.Wait(0.5f);
        Assert.True(Play.Shown("MapNode2/Frame"));
        Assert.Equal(45f, Play.Find("UIWinHome(Clone)/Circle").transform.localEulerAngles.z, 1);
        // The focused node is drawn larger than the others.
        Assert.True(Play.Find("MapNode2").transform.localScale.x > Play.Find("MapNode0").transform.localScale.x);
        // After settling on node 2, the camera background equals GetSeasonColor(1).
        Assert.Equal(GlobalMngr.GetInstance().GetSeasonColor(1), SeasonsMngr.instance.GetComponent<Camera>().backgroundColor);
    }

    [Fact]
    public void CountryDialogRules()
    {
        Play.Boot();
        // A locked country only shows a tip, which hides itself.
        Play.Click("MapNode2");
        Play.Wait(0.5f);
        Play.Click("MapNode2");
        Assert.Equal(Play.Tr("ui_tips_02"), Play.Tip);
        Assert.False(Play.Shown("UIDialogCountryInfo(Clone)"));
        // After 1.5 s the tips window has hidden itself.
        Play.Wait(1.5f);
        Assert.Null(Play.Tip);

        Play.OpenCountry(0);
        // Country order 0 is titled "1.".
        Assert.Equal("1.", Play.Text("UIDialogCountryInfo(Clone)/LabelTitle"));
        Assert.True(Play.Find("ToggleNormal").GetComponent<UIToggle>().value);
        // The mission line is ui_tips_16 filled with values that change with the mode; in hard
        // mode its first value, 18, matches the target count of the hard battle checked below.
        Assert.Equal(string.Format(Play.Tr("ui_tips_16"), 3, 1, 60), Play.Text("LabelMissionInfo"));
        // The mask shows with the dialog and goes when the dialog closes.
        Assert.True(Play.Shown("ui_mask(Clone)"));
        // Hard mode is refused before easy mode is passed.
        Play.Click("ToggleHard");
        // Selecting hard updates the mission line at once, even though entering is refused.
        Assert.Equal(string.Format(Play.Tr("ui_tips_16"), 18, 3, 240), Play.Text("LabelMissionInfo"));
        Play.Click("UIDialogCountryInfo(Clone)/BtnEnter");
        Assert.Equal(Play.Tr("ui_tips_01"), Play.Tip);
        Assert.Equal(GameStateEnum.Home, Game.GetInstance().currentStateType);
        Play.Click("UIDialogCountryInfo(Clone)/BtnExit");
        Assert.False(Play.Shown("UIDialogCountryInfo(Clone)"));
        Assert.False(Play.Shown("ui_mask(Clone)"));

        // Once easy mode is passed, a country not open in hard mode refuses hard with ui_tips_10,
        // and an open one has hard preselected and starts a hard battle.
        Play.Profile.normalPassed = DataMngr.GetInstance().allCountryData.Count - 1;
        Play.OpenCountry(3);
        Assert.True(Play.Find("ToggleNormal").GetComponent<UIToggle>().value);
        Play.Click("ToggleHard");
        Play.Click("UIDialogCountryInfo(Clone)/BtnEnter");
        // Country 3 opens with normal preselected, and entering in hard mode gives ui_tips_10
        // instead of ui_tips_01.
        Assert.Equal(Play.Tr("ui_tips_10"), Play.Tip);
        Play.Click("UIDialogCountryInfo(Clone)/BtnExit");
        // Waiting lets the tip hide before the next dialog opens.
        Play.Wait(1.5f);
        Play.OpenCountry(0);
        Assert.True(Play.Find("ToggleHard").GetComponent<UIToggle>().value);
        Play.Click("UIDialogCountryInfo(Clone)/BtnEnter");
        Play.Wait(0.5f);
        Assert.Equal(GameStateEnum.Embattle, Game.GetInstance().currentStateType);
        // The battle runs for order 0 in hard mode and its board holds 18 targets; both the dialog
        // and the home window are gone.
        Assert.True(Battle.GetInstance().currentCountry.order == 0 && Battle.GetInstance().isHardMode);
        Assert.Equal(18, Board.Read().targets.Count);
        Assert.False(Play.Shown("UIDialogCountryInfo(Clone)"));
        Assert.False(Play.Shown("UIWinHome(Clone)"));
    }

    [Fact]
    public void MissionStatusBeforeAndAfterEasyMode()
    {
        Play.Boot();
        DataMngr data = DataMngr.GetInstance();
        int last = data.allCountryData.Count - 1;
        // With normalPassed 1, countries 0 and 1 count as passed, country 2 is being played and
        // country 3 is locked.
        Play.Profile.normalPassed = 1;
        Assert.Equal(new[] { MissionStatus.PassedNormal, MissionStatus.PassedNormal, MissionStatus.Passing, MissionStatus.Lock },
            new[] { data.GetMissionStatus(0), data.GetMissionStatus(1), data.GetMissionStatus(2), data.GetMissionStatus(3) });
        // After the last country, the hard progress decides.
        Play.Profile.normalPassed = last;
        // With every normal country passed, hardPassed 0 gives PassedHard for 0, Passing for 1 and
        // Lock for last.
        Play.Profile.hardPassed = 0;
        Assert.Equal(new[] { MissionStatus.PassedHard, MissionStatus.Passing, MissionStatus.Lock },
            new[] { data.GetMissionStatus(0), data.GetMissionStatus(1), data.GetMissionStatus(last) });
    }
}
