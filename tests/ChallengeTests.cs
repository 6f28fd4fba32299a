/*
 * These tests cover the challenge, a survive-mode battle bought with coins. The entry dialog's
 * slider sets the price and time limit, and drags that remove no run bring new pieces onto the
 * board. RemoveOnce reads the board each time and asks Board.MoveThat for a run-making drag,
 * playing a drag that makes none until one exists. The tests check where removed pieces go: coins
 * at full hearts, heart experience below. They also check that a full board ends in GameOver. The
 * last test calls DataMngr's run finding and board generators directly on hand-made grids.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ChallengeTests
{
    static void OpenChallenge()
    {
        Play.Click("BtnChallenge");
        Assert.True(Play.Shown("UIDialogChallengeInfo(Clone)"));
    }

    static string Price { get { return Play.Text("UIDialogChallengeInfo(Clone)/LabelCoin"); } }
    static string Limit { get { return Play.Text("SliderConsume/Thumb/LabelTime"); } }

    /// <summary>
    /// The value is set in code, and the 0.1 s wait lets the dialog update its labels before they
    /// are read.
    /// </summary>
    static void Slide(float _value)
    {
        Play.Find("SliderConsume").GetComponent<UISlider>().value = _value;
        Play.Wait(0.1f);
    }

    [Fact]
    public void EntryIsPaidOrRefused()
    {
        Play.Boot(8);
        OpenChallenge();
        Assert.Equal("100", Price);
        Assert.Equal("90s", Limit);
        Slide(0.5f);
        Assert.True(Price == "300" && Limit == "270s");
        Slide(1f);
        Assert.True(Price == "1000" && Limit == Play.Tr("ui_tips_18"));
        // The price of 1000 exceeds the 100 coins held, so entry is refused, nothing is paid, and
        // the game stays Home.
        Play.Click("UIDialogChallengeInfo(Clone)/BtnEnter");
        Assert.Equal(Play.Tr("ui_tips_07"), Play.Tip);
        Assert.True(Play.Profile.coin == 100 && Game.GetInstance().currentStateType == GameStateEnum.Home);
        Play.Click("UIDialogChallengeInfo(Clone)/BtnExit");
        Assert.False(Play.Shown("UIDialogChallengeInfo(Clone)"));

        // Each opening starts again at the cheapest price.
        OpenChallenge();
        Assert.Equal("100", Price);
        Play.Click("UIDialogChallengeInfo(Clone)/BtnEnter");
        Play.Wait(0.5f);
        Assert.Equal(0, Play.Profile.coin);
        Assert.True(Battle.GetInstance().battleMode is BattleModeSurvive && Game.GetInstance().currentStateType == GameStateEnum.Embattle);
        Board b = Board.Read();
        CountryData order1 = DataMngr.GetInstance().allCountryData[1];
        // The board takes its size from country order 1 and starts with 14 pieces and no run among
        // them.
        Assert.True(b.rows == order1.maxRow && b.cols == order1.maxCol && b.coins.Count == 14);
        Assert.Empty(DataMngr.GetInstance().CheckMatch(b.Grid(b.coins)));
        Assert.StartsWith("Element", Play.Sprite("NextCoin/NextCoin1"));
        Assert.StartsWith("Element", Play.Sprite("NextCoin/NextCoin2"));
        Assert.False(Play.Shown("StepsRef"));

        // The chosen time running out ends it, with Exit alone.
        Play.Wait(90f);
        Assert.True(Play.ResultShown);
        Assert.Equal(BattleResult.TimeIsUp, Play.Result);
        Assert.True(!Play.Shown("BtnAgain") && !Play.Shown("BtnNext") && Play.Shown("UIDialogBattleEnd(Clone)/BtnExit"));
        Play.Click("UIDialogBattleEnd(Clone)/BtnExit");
        Assert.Equal(GameStateEnum.Home, Game.GetInstance().currentStateType);
    }

    // Plays until a drag removes a run; a drag that removes none brings two pieces in.
    static int RemoveOnce()
    {
        for (int i = 0; i < 40; i++)
        {
            Board b = Board.Read();
            var move = b.MoveThat(true);
            // A run-making drag is preferred. .Value throws if MoveThat finds neither kind of
            // drag.
            var swipe = (move ?? b.MoveThat(false)).Value;
            Board.Swipe(swipe.Key, swipe.Value);
            // The piece count is compared across the drag, before the 1.5 s wait that lets removal
            // and rewards finish.
            int removed = b.coins.Count - Board.Read().coins.Count;
            Play.Wait(1.5f);
            if (move != null) return removed;
        }
        return 0;
    }

    [Fact]
    public void RemovedRunsPayCoinsOrHeartExperience()
    {
        Play.Boot(9);
        OpenChallenge();
        Play.Click("UIDialogChallengeInfo(Clone)/BtnEnter");
        Play.Wait(0.5f);
        // Hearts at the maximum: each removed piece pays a coin.
        int removed = RemoveOnce();
        // A run has at least three pieces. The coin total can equal removed only if the balance
        // was 0 after paying the entry.
        Assert.True(removed >= 3);
        Assert.Equal(removed, Play.Profile.coin);
        Assert.Equal(removed.ToString(), Play.Text("UIWinEmbattle(Clone)/CoinRef/LabelCoin"));
        Assert.False(Play.Shown("UIInputBlock(Clone)"));

        // Hearts below the maximum: each piece is heart experience, shown as n/30.
        DataMngr.GetInstance().ChangePlayerHeart(-1);
        int coins = Play.Profile.coin;
        int xp = RemoveOnce();
        Assert.Equal(coins, Play.Profile.coin);
        Assert.Equal(string.Format("{0}/30", xp), Play.Text("LabelHeartEXPTips"));
        Assert.Equal(xp / 30f, UIManager.GetInstance().uiWinEmbattle.heartXpBar.value, 3);

        // A full bar gives a heart; at the maximum again, the other pieces pay coins.
        GlobalMngr.GetInstance().restoreHeartEXP = xp + 1;
        removed = RemoveOnce();
        Assert.Equal(3, Play.Profile.heart);
        Assert.Equal(coins + removed - 1, Play.Profile.coin);
        Assert.Equal("icon_heart", Play.Sprite("UIWinEmbattle(Clone)/HeartRef/Heart2"));
    }

    [Fact]
    public void FullBoardEndsTheChallenge()
    {
        Play.Boot(10);
        OpenChallenge();
        Play.Click("UIDialogChallengeInfo(Clone)/BtnEnter");
        Play.Wait(0.5f);
        // Drags that make no run come first so pieces keep arriving. The loop ends when the dialog
        // shows or after 60 drags.
        for (int i = 0; i < 60 && !Play.ResultShown; i++)
        {
            Board b = Board.Read();
            var move = b.MoveThat(false) ?? b.MoveThat(true);
            Board.Swipe(move.Value.Key, move.Value.Value);
            Play.Wait(1f);
        }
        Assert.True(Play.ResultShown);
        Assert.Equal(BattleResult.GameOver, Play.Result);
        Assert.Equal(42, Board.Read().coins.Count);
        Assert.Equal(Play.Tr("BattleResultGameOver"), Play.Text("UIDialogBattleEnd(Clone)/LabelTitle"));
        Assert.True(!Play.Shown("BtnAgain") && !Play.Shown("BtnNext"));
    }

    [Fact]
    public void RunFindingAndBoardFilling()
    {
        Play.Boot();
        DataMngr data = DataMngr.GetInstance();
        int[,] g =
        {
            { 0, 0, 0, 1, 4 },
            { 2, 3, 7, 1, 4 },
            { 2, -1, 6, 1, 5 },
            { 2, -1, 6, 1, 5 },
            { 3, -1, 6, 6, 6 },
        };
        // Runs of three or more in a row or a column; empty cells never make one.
        var runs = data.CheckMatch(g);
        // Row 0 has three 0s, column 3 has four 1s, column 0 rows 1–3 have 2, and column 2 rows
        // 2–4 and row 4 cols 2–4 have 6. Cell 4_2 lies in two runs but is one key.
        Assert.Equal(new[] { "0_0", "0_1", "0_2", "0_3", "1_0", "1_3", "2_0", "2_2", "2_3", "3_0", "3_2", "3_3", "4_2", "4_3", "4_4" }.OrderBy(k => k),
            runs.Keys.OrderBy(k => k));
        Assert.Empty(data.CheckMatch(new int[,] { { 1, 1, -1 }, { -1, -1, -1 }, { 1, 2, 1 } }));

        // Filling puts pieces only in empty cells, at most as many as there are.
        int[,] f = { { 1, -1, 2 }, { -1, 3, -1 } };
        List<CoordinateData> placed = data.GenSquareBullets(f, 2);
        Assert.Equal(2, placed.Count);
        Assert.All(placed, p => Assert.True(f[p.row, p.col] == p.type && p.type >= 0 && !(p.row == 0 && p.col == 0)));
        // f has three empty cells: two were filled above, one is left for the request of 5, and
        // none remain, giving null.
        Assert.Single(data.GenSquareBullets(f, 5));
        Assert.Null(data.GenSquareBullets(f, 2));
        Assert.Equal(new[] { 1, 2, 3 }, new[] { f[0, 0], f[0, 2], f[1, 1] });

        int[,] start = data.GenDataForBattleSurvive(6, 7, 14);
        Assert.Equal(14, start.Cast<int>().Count(v => v != -1));
        Assert.Empty(data.CheckMatch(start));
        // Cells not rolled yet make no run, so type 0 can open a board too.
        Assert.Contains(0, Enumerable.Range(0, 60).Select(i => data.GenDataForBattleChase(3, 3)[0, 0]));
        Assert.Contains(0, Enumerable.Range(0, 200).Select(i => data.GenDataForBattleSurvive(3, 3, 9)[0, 0]));
    }
}
