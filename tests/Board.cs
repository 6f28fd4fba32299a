/*
 * The board is built as plain lists from the live battle mode: coins as row, col, value; targets
 * as row, col, wanted value; traps as row * 100 + col keys. Solve searches breadth-first over
 * whole boards made by Apply and returns the move list that PlayMoves turns into Swipe drags.
 * MoveThat looks one drag ahead through DataMngr.CheckMatch on the Grid of the result. Read takes
 * a snapshot, so a Board must be read again after any drag.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// The match board as a player reads it (coins, targets, traps), a search for the drags that reach
/// a goal, and those drags played on the slots.
/// </summary>
class Board
{
    public int rows, cols;
    public List<int[]> coins = new List<int[]>();     // row, col, value
    public List<int[]> targets = new List<int[]>();
    /// <summary>
    /// The row * 100 + col key stays unique only while cols is below 100.
    /// </summary>
    public HashSet<int> traps = new HashSet<int>();

    public static Board Read()
    {
        BattleModeBase mode = Battle.GetInstance().battleMode;
        // Each mode class holds its own slots and bullets. A mode that is neither Match nor
        // Optimum is cast to BattleModeSurvive, and that cast throws for any other type.
        SquareSlot[,] slots = mode is BattleModeMatch ? ((BattleModeMatch)mode).squareAboveSlots : mode is BattleModeOptimum ? ((BattleModeOptimum)mode).squareAboveSlots : ((BattleModeSurvive)mode).squareAboveSlots;
        List<SquareBullet> bullets = mode is BattleModeMatch ? ((BattleModeMatch)mode).squareBullets : mode is BattleModeOptimum ? ((BattleModeOptimum)mode).squareBullets : ((BattleModeSurvive)mode).squareBullets;
        Board b = new Board { rows = mode.maxRow, cols = mode.maxCol };
        foreach (SquareBullet s in bullets) b.coins.Add(new[] { s.row, s.col, s.value });
        foreach (SquareSlot s in slots)
        {
            if (s.slotType == SlotType.Target) b.targets.Add(new[] { s.row, s.col, s.targetValue });
            if (s.slotType == SlotType.Trap) b.traps.Add(s.row * 100 + s.col);
        }
        return b;
    }

    /// <summary>
    /// A target counts once if any coin on its cell has its value; a coin of another value there
    /// does not count.
    /// </summary>
    public int Matched(List<int[]> _coins)
    {
        return targets.Count(t => _coins.Any(c => c[0] == t[0] && c[1] == t[1] && c[2] == t[2]));
    }

    /// <summary>
    /// Empty cells are -1, which CheckMatch treats as no piece.
    /// </summary>
    public int[,] Grid(List<int[]> _coins)
    {
        int[,] g = new int[rows, cols];
        for (int r = 0; r < rows; r++) for (int k = 0; k < cols; k++) g[r, k] = -1;
        foreach (int[] c in _coins) g[c[0], c[1]] = c[2];
        return g;
    }

    // The first move after which the survive board holds a run (or holds none), if there is one.
    public KeyValuePair<int, MoveDir>? MoveThat(bool _removes)
    {
        // One drag is applied to the current coins only; pieces the game brings in afterwards are
        // not modelled. The result is null when no drag gives the wanted outcome.
        foreach (MoveDir d in new[] { MoveDir.left, MoveDir.right, MoveDir.up, MoveDir.down })
        {
            for (int line = 0; line < (d == MoveDir.left || d == MoveDir.right ? rows : cols); line++)
            {
                if ((DataMngr.GetInstance().CheckMatch(Grid(Apply(coins, line, d))).Count > 0) == _removes) return new KeyValuePair<int, MoveDir>(line, d);
            }
        }
        return null;
    }

    public bool OnTrap(List<int[]> _coins) { return _coins.Any(c => traps.Contains(c[0] * 100 + c[1])); }

    // A move is (line, dir): a row for left and right, a column for up and down; coins wrap.
    public List<int[]> Apply(List<int[]> _coins, int _line, MoveDir _dir)
    {
        // New arrays are made in the same order, so _coins itself is unchanged. With cols = 5,
        // right takes col 4 to (4 + 1) % 5 = 0, and left adds cols − 1, taking col 0 to 4.
        return _coins.Select(c =>
        {
            int r = c[0], k = c[1];
            if ((_dir == MoveDir.left || _dir == MoveDir.right) && r == _line) k = (k + (_dir == MoveDir.right ? 1 : cols - 1)) % cols;
            if ((_dir == MoveDir.up || _dir == MoveDir.down) && k == _line) r = (r + (_dir == MoveDir.down ? 1 : rows - 1)) % rows;
            return new[] { r, k, c[2] };
        }).ToList();
    }

    // Breadth-first over coin positions, never through a trap unless the goal asks for one.
    public List<KeyValuePair<int, MoveDir>> Solve(System.Func<List<int[]>, bool> _goal, bool _throughTraps = false)
    {
        var prev = new Dictionary<string, KeyValuePair<string, KeyValuePair<int, MoveDir>>>();
        var states = new Dictionary<string, List<int[]>>();
        // The key holds positions only, in list order, so it stays stable because Apply keeps the
        // order.
        string Key(List<int[]> s) { return string.Join(";", s.Select(c => c[0] + "," + c[1])); }
        var queue = new Queue<List<int[]>>();
        queue.Enqueue(coins);
        // The start maps to default, whose null Key ends the walk back to it.
        prev[Key(coins)] = default;
        while (queue.Count > 0)
        {
            List<int[]> s = queue.Dequeue();
            // The goal is checked on dequeue, so the first hit has the fewest drags; a start that
            // already meets it gives an empty list.
            if (_goal(s))
            {
                var path = new List<KeyValuePair<int, MoveDir>>();
                for (string k = Key(s); prev[k].Key != null; k = prev[k].Key) path.Insert(0, prev[k].Value);
                return path;
            }
            if (OnTrap(s) && !_throughTraps) continue;
            foreach (MoveDir d in new[] { MoveDir.left, MoveDir.right, MoveDir.up, MoveDir.down })
            {
                for (int line = 0; line < (d == MoveDir.left || d == MoveDir.right ? rows : cols); line++)
                {
                    List<int[]> n = Apply(s, line, d);
                    string key = Key(n);
                    // A new state is queued only if it is unseen, and a state with a coin on a
                    // trap is queued only if it meets the goal.
                    if (prev.ContainsKey(key) || (OnTrap(n) && !_goal(n))) continue;
                    prev[key] = new KeyValuePair<string, KeyValuePair<int, MoveDir>>(Key(s), new KeyValuePair<int, MoveDir>(line, d));
                    queue.Enqueue(n);
                }
            }
        }
        // The result is null once every reachable state has been tried; PlayMoves asserts against
        // this.
        return null;
    }

    // Swipes a slot of the line the way the finger goes; screen y grows upward.
    public static void Swipe(int _line, MoveDir _dir)
    {
        bool row = _dir == MoveDir.left || _dir == MoveDir.right;
        string slot = row ? string.Format("Slot_{0}_0/Trigger", _line) : string.Format("Slot_0_{0}/Trigger", _line);
        float dx = _dir == MoveDir.left ? -150 : _dir == MoveDir.right ? 150 : 0;
        float dy = _dir == MoveDir.up ? 150 : _dir == MoveDir.down ? -150 : 0;
        Play.Drag(slot, dx, dy, 0.1f);
    }

    public static void PlayMoves(List<KeyValuePair<int, MoveDir>> _moves)
    {
        Assert.NotNull(_moves);
        foreach (var m in _moves) Swipe(m.Key, m.Value);
    }
}
