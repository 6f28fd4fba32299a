/*
 * Drives whole battles through the Play helper and checks what a player would see and keep. Each
 * test boots and enters country 0, reads the board with Board.Read, lets Board.Solve find the
 * shortest drags toward a goal, and plays them with Board.PlayMoves. Play.Wait then advances game
 * time so delayed effects can finish before the result dialog, banner, music and saved profile are
 * checked. These delayed effects are coins flying to the counter, the bomb and the clock. Later
 * steps in a test rely on the hearts, coins and records that earlier steps left, so their order
 * matters.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
    /// <summary>
    /// Exactly one of the four banners must be shown; Single throws when none or several are, which
    /// fails the test at that point.
    /// </summary>
    static string Banner
    {
        get { return new[] { "text_time_up", "text_game_over", "text_mission_clear", "text_complete" }.Single(n => Play.Shown("BattleResult/Container/" + n)); }
    }

    static string Music { get { return Play.Find("UIRoot/Camera").GetComponent<AudioSource>().clip.name; } }

    [Fact]
    public void ClearingEveryTargetPassesTheCountry()
    {
        Play.Boot(4);
        Play.EnterBattle(0);
        Board b = Board.Read();
        Assert.True(b.targets.Count == 3 && b.coins.Count == 3 && b.traps.Count == 1);
        // Cells are keyed as row * 100 + col, the same key traps use, so seven distinct keys mean
        // no two of the three targets, three coins and one trap share a cell.
        Assert.Equal(7, b.targets.Concat(b.coins).Select(c => c[0] * 100 + c[1]).Concat(b.traps).Distinct().Count());
        Assert.Equal("Element0", Play.Sprite(string.Format("Slot_{0}_{1}/Symbol", b.targets[0][0], b.targets[0][1])));
        Assert.Equal("-", Play.Text("LabelBestValue"));

        // The search is breadth-first, so this is a shortest drag list that puts a coin of the
        // right value on all three targets without passing the trap.
        var moves = b.Solve(s => b.Matched(s) == 3);
        Board.PlayMoves(moves);
        Assert.Equal(moves.Count.ToString(), Play.Text("LabelCurrentValue"));
        Assert.True(Play.Shown("ReplaceEffect(Clone)"));
        // The dialog waits for the coins to reach the counter.
        Assert.False(Play.ResultShown);
        Play.Wait(1.5f);
        Assert.True(Play.ResultShown);
        Assert.Equal(BattleResult.MissionClear, Play.Result);
        Assert.Equal(Play.Tr("BattleResultMissionClear"), Play.Text("UIDialogBattleEnd(Clone)/LabelTitle"));
        Assert.Equal("text_mission_clear", Banner);
        Assert.Equal("mission_clear", Music);
        Assert.Equal(string.Format(Play.Tr("ui_tips_14"), moves.Count), Play.Text("LabelBestRecord"));
        // Coins go from 100 to 106 here, and one matched target gives 102 in
        // TimeRunningOutEndsTheBattle, so the expected values amount to 2 per matched coin; a
        // clear costs no heart.
        Assert.True(Play.Profile.normalPassed == 0 && Play.Profile.coin == 106 && Play.Profile.heart == 3);
        Assert.Equal(moves.Count, Play.Profile.normalRecords["0"]);
        Assert.True(Play.Profile.allRecords["0"].Single().isComplete);

        // A replay that clears again is Complete and keeps the best steps.
        Play.Click("BtnAgain");
        Play.Wait(0.5f);
        b = Board.Read();
        // The count is one child per slot plus three others, so objects left over from the
        // previous board would break it.
        Assert.Equal(b.rows * b.cols + 3, Play.Find("BattleFieldRoot").transform.childCount);
        Board.PlayMoves(b.Solve(s => b.Matched(s) == 3));
        Play.Wait(1.5f);
        // The country is already passed, so a second clear reports Complete rather than
        // MissionClear, and allRecords gains a second entry.
        Assert.Equal(BattleResult.Complete, Play.Result);
        Assert.Equal("text_complete", Banner);
        Assert.True(Play.Profile.normalRecords["0"] <= moves.Count && Play.Profile.allRecords["0"].Count == 2);

        // Home again: the next country is open on the map.
        Play.Click("UIDialogBattleEnd(Clone)/BtnExit");
        Play.Wait(0.5f);
        Assert.Equal(GameStateEnum.Home, Game.GetInstance().currentStateType);
        Assert.Equal("Element1", Play.Sprite("MapNode1/Symbol"));
        Assert.Equal("icon_lock_dim", Play.Sprite("MapNode2/Symbol"));
        Assert.True(Play.Shown("MapNode1/Frame"));
    }

    [Fact]
    public void CoinOnATrapSetsOffTheBombAndCostsAHeart()
    {
        Play.Boot(5);
        Play.EnterBattle(0);
        Board b = Board.Read();
        // With OnTrap as the goal and _throughTraps set, Solve returns the shortest drags that
        // land any coin on the trap. The result and the lost heart (3 to 2) are set at once.
        Board.PlayMoves(b.Solve(s => b.OnTrap(s), true));
        Assert.Equal(BattleResult.TriggerBomb, Play.Result);
        Assert.Equal(2, Play.Profile.heart);
        Play.Wait(0.3f);
        // At 0.3 s the bomb symbol is scaled above 1 by its punch, at 0.7 s the explosion exists,
        // and the dialog waits a further second.
        Assert.True(Play.Find("Bomb(Clone)/Symbol").transform.localScale.x > 1f);
        Play.Wait(0.4f);
        Assert.True(Play.Shown("Bomb(Clone)/Explosion/ExpAnimator(Clone)"));
        Assert.False(Play.ResultShown);
        Play.Wait(1f);
        Assert.True(Play.ResultShown);
        Assert.Equal(Play.Tr("BattleResultTriggerBomb"), Play.Text("UIDialogBattleEnd(Clone)/LabelTitle"));
        Assert.Equal("text_game_over", Banner);
        Assert.Equal("game_over", Music);
        Assert.Equal("btn_heart_d", Play.Sprite("UIWinEmbattle(Clone)/HeartRef/Heart2"));
        Assert.Equal(100, Play.Profile.coin);
    }

    [Fact]
    public void TimeRunningOutEndsTheBattle()
    {
        Play.Boot(6);
        Play.EnterBattle(0);
        Play.Wait(10f);
        Assert.Equal("49s", Play.Text("TimeCounter/LabelTime"));
        Assert.Equal(new Color(0.3647059f, 0.6117647f, 0.9254902f), Play.Find("TimeCounter/Foreground").GetComponent<UISprite>().color);
        Play.Wait(40f);
        Assert.Equal(new Color(0.92941177f, 0.16078432f, 0.27450982f), Play.Find("TimeCounter/Foreground").GetComponent<UISprite>().color);
        // None matched: the dialog opens at once.
        Play.Wait(10.5f);
        Assert.True(Play.ResultShown);
        Assert.Equal(BattleResult.TimeIsUp, Play.Result);
        Assert.Equal("text_time_up", Banner);
        Assert.Equal(Play.Tr("BattleResultTimeIsUp"), Play.Text("UIDialogBattleEnd(Clone)/LabelTitle"));
        Assert.True(Play.Profile.heart == 2 && Play.Profile.coin == 100);

        // Some matched: their coins are paid and fly before the dialog opens.
        Play.Click("BtnAgain");
        Play.Wait(0.5f);
        Board b = Board.Read();
        Board.PlayMoves(b.Solve(s => b.Matched(s) == 1));
        // The coins of the matched target are paid and fly first, so 59 s is too early and 1.5 s
        // more brings the dialog.
        Play.Wait(59f);
        Assert.False(Play.ResultShown);
        Play.Wait(1.5f);
        Assert.True(Play.ResultShown);
        Assert.Equal(BattleResult.TimeIsUp, Play.Result);
        // A second timeout costs another heart (2 to 1), and the one match pays 2 coins (100 to
        // 102).
        Assert.True(Play.Profile.heart == 1 && Play.Profile.coin == 102);
        Assert.False(Play.Profile.allRecords["0"].Last().isComplete);
    }

    [Fact]
    public void ResultDialogAgainAndNext()
    {
        Play.BootWith(Play.SmallConfig, 7);
        Play.EnterBattle(0);
        Play.Wait(20.5f);
        Assert.True(Play.ResultShown);
        // A country not passed has no next one open yet.
        Play.Click("BtnNext");
        Assert.Equal(Play.Tr("ui_tips_02"), Play.Tip);
        Play.Click("BtnAgain");
        Play.Wait(0.5f);
        Assert.False(Play.ResultShown);
        Assert.True(Game.GetInstance().currentStateType == GameStateEnum.Embattle && Battle.GetInstance().currentCountry.order == 0);
        Assert.Equal("19s", Play.Text("TimeCounter/LabelTime"));
        Board b = Board.Read();
        Board.PlayMoves(b.Solve(s => b.Matched(s) == b.targets.Count));
        Play.Wait(1.5f);

        // With no hearts, Next offers an ad; declined, the dialog stays on this country.
        DataMngr.GetInstance().ChangePlayerHeart(-9);
        // ChangePlayerHeart clamps at 0, so -9 empties the hearts; closing the ad offer leaves
        // currentCountry at order 0.
        Play.Click("BtnNext");
        Play.Click("UIMsgBox(Clone)/BtnExit");
        Play.Click("BtnNext");
        Assert.Equal(Play.Tr("ui_tips_06"), Play.Message);
        Play.Click("UIMsgBox(Clone)/BtnExit");
        Assert.Equal(0, Battle.GetInstance().currentCountry.order);
        DataMngr.GetInstance().ChangePlayerHeart(2);

        // Next opens the next country's info; passing the last one raises the heart limit.
        Play.Click("BtnNext");
        Assert.False(Play.ResultShown);
        Assert.Equal("2.", Play.Text("UIDialogCountryInfo(Clone)/LabelTitle"));
        Play.Click("UIDialogCountryInfo(Clone)/BtnEnter");
        Play.Wait(0.5f);
        b = Board.Read();
        Assert.Equal(4, b.targets.Count);
        Board.PlayMoves(b.Solve(s => b.Matched(s) == b.targets.Count));
        Play.Wait(1.5f);
        Assert.Equal(BattleResult.MissionClear, Play.Result);
        Assert.Equal(Play.Tr("mission_clear_tips0"), Play.Message);
        // Order 1 is the last country in SmallConfig, so passing it raises maxHearts to 5.
        Assert.Equal(5, Play.Profile.maxHearts);
        Play.Click("UIMsgBox(Clone)/Container/layer_btn/btn01");
        Play.Click("BtnNext");
        Assert.Equal(Play.Tr("ui_tips_09"), Play.Tip);

        // Leaving a battle asks first and costs a heart.
        Play.Click("BtnAgain");
        Play.Wait(0.5f);
        Play.Click("UIWinEmbattle(Clone)/BtnExit");
        Assert.Equal(Play.Tr("ui_tips_03"), Play.Message);
        Play.Click("UIMsgBox(Clone)/Container/layer_btn/btn01");
        Play.Wait(0.5f);
        Assert.Equal(GameStateEnum.Home, Game.GetInstance().currentStateType);
        // Starting from two hearts, the exit leaves one. With a maximum of 5 the fifth slot shows,
        // and BtnAds shows because hearts are below the maximum.
        Assert.Equal(1, Play.Profile.heart);
        Assert.True(Play.Shown("UIWinHome(Clone)/HeartRef/Heart4") && Play.Shown("BtnAds"));
    }
}
