/*
 * Plays the tutorial opened from BtnHelp by reading the hint on screen. FingerDir turns the finger
 * sprite's name into a MoveDir, FingerLine turns the mark's position into the row or column to
 * move, and Coins gives a text form of the coin layout for comparing boards. One test follows
 * every hint to the end; the other checks that wrong moves are ignored and how the exit buttons
 * behave.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    // The move the finger shows: its direction, and the line under the highlighted strip.
    static MoveDir FingerDir
    {
        // For example, "Swipe_Right" becomes "right", which parses as MoveDir.right.
        get { return (MoveDir)System.Enum.Parse(typeof(MoveDir), Play.Sprite("UIDialogTutorial(Clone)/Finger").Substring("Swipe_".Length).ToLower()); }
    }

    static int FingerLine
    {
        get
        {
            // The mark's position in the board's local space gives the line to move.
            Vector3 p = Battle.GetInstance().squareRoot.transform.InverseTransformPoint(Play.Find("UIDialogTutorial(Clone)/Mark").transform.position);
            // Horizontal moves take a row from y, which is negative downwards, so the absolute
            // value is used; for example, y = -600 gives round(-4) → 4. Vertical moves take a
            // column from x.
            return FingerDir == MoveDir.left || FingerDir == MoveDir.right ? (int)System.Math.Abs(System.Math.Round(p.y / 150f)) : (int)System.Math.Round(p.x / 150f);
        }
    }

    /// <summary>
    /// Each coin is written as "row,col", so equal strings mean equal layouts.
    /// </summary>
    static string Coins { get { return string.Join(" ", Board.Read().coins.Select(c => c[0] + "," + c[1])); } }

    [Fact]
    public void FollowingTheFingerPlaysTheTutorialToItsEnd()
    {
        Play.Boot();
        Assert.True(Play.Shown("BtnHelp/Arrow"));
        Play.Click("BtnHelp");
        Play.Wait(0.5f);
        Assert.True(Battle.GetInstance().battleMode is BattleModeOptimum && Play.Shown("UIDialogTutorial(Clone)"));
        Board b = Board.Read();
        // The tutorial board is 5 × 5 with six targets, six coins and one trap at 102.
        Assert.True(b.rows == 5 && b.cols == 5 && b.targets.Count == 6 && b.coins.Count == 6 && b.traps.Single() == 102);

        // Each hint is the direction, then the line.
        string[] expected = { "right 0", "left 4", "down 1", "up 3", "right 1", "up 4", "down 2" };
        foreach (string step in expected)
        {
            Assert.Equal(step, FingerDir + " " + FingerLine);
            // The finger moves the way it asks for.
            TweenPosition finger = Play.Find("UIDialogTutorial(Clone)/Finger").GetComponent<TweenPosition>();
            Vector3 way = finger.to - finger.from;
            Assert.Equal(FingerDir, way.x > 0 ? MoveDir.right : way.x < 0 ? MoveDir.left : way.y > 0 ? MoveDir.up : MoveDir.down);
            // Just before the last move, all six coins sit on targets.
            if (step == "down 2") Assert.Equal(6, b.Matched(Board.Read().coins));
            Board.Swipe(FingerLine, FingerDir);
            Play.Wait(0.2f);
        }
        // The last move runs a coin onto the trap.
        Assert.True(b.OnTrap(Board.Read().coins));
        Play.Wait(1.5f);
        Assert.False(Play.Shown("UIDialogTutorial(Clone)"));
        Assert.Equal(Play.Tr("ui_tutorial_3"), Play.Message);
        Play.Click("UIMsgBox(Clone)/Container/layer_btn/btn01");
        Play.Wait(0.5f);
        Assert.Equal(GameStateEnum.Home, Game.GetInstance().currentStateType);
        Assert.True(Play.Shown("UIWinHome(Clone)") && !Play.Shown("UIWinEmbattle(Clone)"));
        // Once the tutorial is finished, the help arrow is gone.
        Assert.False(Play.Shown("BtnHelp/Arrow"));
    }

    [Fact]
    public void OnlyTheExpectedMoveIsTaken()
    {
        Play.Boot();
        Play.Click("BtnHelp");
        Play.Wait(0.5f);
        string start = Coins;
        // None of these three moves matches the first hint, right 0, so the coins and the finger
        // stay as they were.
        Board.Swipe(0, MoveDir.left);
        Board.Swipe(1, MoveDir.right);
        Board.Swipe(0, MoveDir.down);
        Assert.Equal(start, Coins);
        Assert.Equal("Swipe_Right", Play.Sprite("UIDialogTutorial(Clone)/Finger"));
        // The expected move is taken, and the finger moves on to the next hint, left 4.
        Board.Swipe(0, MoveDir.right);
        Assert.NotEqual(start, Coins);
        Assert.Equal("Swipe_Left", Play.Sprite("UIDialogTutorial(Clone)/Finger"));

        // Exit asks first, then ends the tutorial the same way.
        Play.Click("UIWinEmbattle(Clone)/BtnExit");
        Assert.Equal(Play.Tr("ui_tutorial_exit"), Play.Message);
        Play.Click("UIMsgBox(Clone)/Container/layer_btn/btn01");
        Assert.Equal(Play.Tr("ui_tutorial_3"), Play.Message);
        Play.Click("UIMsgBox(Clone)/Container/layer_btn/btn01");
        Play.Wait(0.5f);
        Assert.Equal(GameStateEnum.Home, Game.GetInstance().currentStateType);
        // Ending the tutorial costs no heart, unlike leaving battle 0 in ProfileTests.
        Assert.Equal(3, Play.Profile.heart);

        // A later box's exit button only closes that box.
        Play.EnterBattle(0);
        Play.Click("UIWinEmbattle(Clone)/BtnExit");
        Play.Click("UIMsgBox(Clone)/BtnExit");
        Play.Wait(0.5f);
        // Only the box closed; the battle is still running.
        Assert.Equal(GameStateEnum.Embattle, Game.GetInstance().currentStateType);
    }
}
