/*
 * Runs the survive battle mode, in which the player slides rows and columns of tiles on a grid,
 * matches clear them, and new tiles arrive after each move until the board fills or a timer ends.
 * Loading the level recalls pooled slots, tiles and lines, builds a fresh grid from the second
 * country data entry and enters the Embattle state. A drag ends in DragEnd, which shifts a whole
 * row or column and then calls CheckMatch. CheckMatch and SpawnBullets alternate clearing and
 * spawning through animation callbacks, with the input block shown, until SpawnBulletsEnd hides
 * the block and checks for a full board.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleModeSurvive : BattleModeBase
{
    /// <summary>
    /// Number of tiles added after each move that clears nothing, and the length of the next-tile
    /// preview list.
    /// </summary>
    const int spawnAmount = 2;

    /// <summary>
    /// Background cells indexed [row, col]; taken from the slot pool and handed back in Reset.
    /// </summary>
    public SquareSlot[,] squareAboveSlots;
    /// <summary>
    /// Live tiles on the board. Their row and col are the source of truth for occupancy;
    /// RemoveMatch and SpawnBullets rebuild a grid from this list each time.
    /// </summary>
    public List<SquareBullet> squareBullets;
    List<SquareLine> squareLines;

    /// <summary>
    /// Seconds elapsed in this round; compared with Battle's surviveTime each frame.
    /// </summary>
    float timeCounter = 0;

    //next spawn types
    List<int> spawnType;

    //heart
    float currentHeartXP;

    public override void LoadData()
    {
        this.LoadLevel();
    }

    public override void LoadLevel()
    {
        // Survive mode always takes index 1 of allCountryData for its grid size.
        countryData = DataMngr.GetInstance().allCountryData[1];
        // Heart progress is reset only when the player can still gain hearts.
        if (DataMngr.GetInstance().playerInfo.heart < DataMngr.GetInstance().playerInfo.maxHearts)
        {
            currentHeartXP = 0;
        }
        LoadLevelAction(countryData);
        // Fills the preview list before any spawn can read it.
        this.GenNextSpawnType();
    }

    public override void BattleUpdate()
    {
        // A surviveTime of zero turns the timer off, so the round ends only when the board fills.
        if (Battle.GetInstance().surviveTime == 0)
        {
            return;
        }

        // Once elapsed time reaches surviveTime the round ends as TimeIsUp. Until then the UI
        // counter is updated every frame.
        timeCounter += Time.deltaTime;
        if (timeCounter >= Battle.GetInstance().surviveTime)
        {
            Battle.GetInstance().battleResult = BattleResult.TimeIsUp;
            Game.GetInstance().ChangeState(GameStateEnum.BattleEnd);
        }
        else
        {
            UIManager.GetInstance().uiWinEmbattle.UpdateTimeCounter(timeCounter, Battle.GetInstance().surviveTime);
        }
    }

    public override void BattleEnd()
    {
        // Closes any open message box so it does not stay over the end screen.
        if (UIManager.GetInstance().uiMsgBox.IsOpen())
        {
            UIManager.GetInstance().uiMsgBox.HideSelf();
        }
        UIManager.GetInstance().uiBattleEnd.ShowSelf();
    }

    private void LoadLevelAction(CountryData _data)
    {
        countryData = _data;
        maxCol = countryData.maxCol;
        maxRow = countryData.maxRow;
        timeCounter = 0f;

        // Shifts squareRoot left by half the grid width and up by half its height, less 75 on each
        // axis, so that cell (0,0) at squareRoot's origin sits toward the top left. With 4
        // columns, 4 rows and a cell width of 150, the position is (-225, 225, 0).
        Vector3 pos = new Vector3((countryData.maxCol * Constant.Cell_WIDTH / 2 - 75) * -1, countryData.maxRow * Constant.Cell_WIDTH / 2 - 75, 0);
        Battle.GetInstance().squareRoot.transform.localPosition = pos;

        // Pooled objects from the last round must go back to their pools before GenSquareSlots
        // takes new ones.
        this.Reset();

        this.GenSquareSlots();

        Game.GetInstance().ChangeState(GameStateEnum.Embattle);

        // Random.Range with int arguments excludes the maximum, so the season is 0 to 3.
        this.SetSeason(UnityEngine.Random.Range(0, 4));
    }

    private void GenSquareSlots()
    {
        // Sized from maxRow and maxCol, which LoadLevelAction copies from countryData before this
        // runs.
        squareAboveSlots = new SquareSlot[maxRow, maxCol];

        for (int r = 0; r < countryData.maxRow; r++)
        {
            for (int c = 0; c < countryData.maxCol; c++)
            {
                SquareSlot slot = Battle.GetInstance().slotPool.New();
                slot.InitData(r, c);
                squareAboveSlots[r, c] = slot;
            }
        }

        this.GenSquareBullet();
    }

    /// <summary>
    /// Asks DataMngr for a starting layout (passing 14) and creates a tile for every cell that is
    /// not ElementNone.
    /// </summary>
    private void GenSquareBullet()
    {
        int[,] datalist = DataMngr.GetInstance().GenDataForBattleSurvive(maxRow, maxCol, 14);

        squareBullets = new List<SquareBullet>();

        for (int r = 0; r < datalist.GetLength(0); r++)
        {
            for (int c = 0; c < datalist.GetLength(1); c++)
            {
                if (datalist[r, c] != (int)BulletType.ElementNone)
                {
                    SquareBullet bullet = Battle.GetInstance().bulletPool.New();
                    bullet.SetValue(r, c, datalist[r, c]);
                    squareBullets.Add(bullet);
                }
            }
        }
    }

    /// <summary>
    /// Returns every tile, line and slot to its pool and leaves squareBullets null, squareLines
    /// empty and squareAboveSlots null, ready for GenSquareSlots.
    /// </summary>
    private void Reset()
    {
        if (squareBullets != null && squareBullets.Count > 0)
        {
            foreach (SquareBullet bullet in squareBullets)
            {
                if (bullet != null)
                {
                    Battle.GetInstance().bulletPool.Recall(bullet);
                }
            }
            squareBullets.Clear();
        }
        squareBullets = null;

        if (squareLines != null && squareLines.Count > 0)
        {
            squareLines.ForEach((s) =>
            {
                Game.GetInstance().linePool.Recall(s);
            });
            squareLines.Clear();
        }
        squareLines = new List<SquareLine>();

        if (squareAboveSlots != null && squareAboveSlots.Length > 0)
        {
            foreach (SquareSlot slot in squareAboveSlots)
            {
                Battle.GetInstance().slotPool.Recall(slot);
            }
            squareAboveSlots = null;
        }
    }

    public override void DragEnd(SquareSlot _slot, MoveDir _moveDir)
    {
        // Drags are ignored outside Embattle, for example while BattleEnd is shown.
        if (Game.GetInstance().currentStateType != GameStateEnum.Embattle)
        {
            return;
        }

        // The dragged slot picks the line: a horizontal drag moves its row, a vertical drag moves
        // its column. Each move wraps at the edge, shown in SquareBullet.
        if (_moveDir == MoveDir.left)
        {
            this.MoveLeft(_slot.row);
        }
        else if (_moveDir == MoveDir.right)
        {
            this.MoveRight(_slot.row);
        }
        else if (_moveDir == MoveDir.up)
        {
            this.MoveUp(_slot.col);
        }
        else if (_moveDir == MoveDir.down)
        {
            this.MoveDown(_slot.col);
        }

        // Every move is followed by a match check, which then either spawns new tiles or finishes
        // the turn.
        this.CheckMatch();

        AudioMngr.GetInstance().PlayCommonAudio("sound_coin_move");
    }

    /// <summary>
    /// Shifts every visible tile in the given row by one cell, with wrapping. MoveRight, MoveUp and
    /// MoveDown work the same way on their row or column.
    /// </summary>
    private void MoveLeft(int _row)
    {
        for (int i = 0; i < squareBullets.Count; i++)
        {
            SquareBullet bullet = squareBullets[i];
            if (bullet.row == _row)
            {
                if (bullet.isVisible)
                {
                    bullet.MoveLeft();
                }
            }
        }
    }

    private void MoveRight(int _row)
    {
        for (int i = 0; i < squareBullets.Count; i++)
        {
            SquareBullet bullet = squareBullets[i];
            if (bullet.row == _row)
            {
                if (bullet.isVisible)
                {
                    bullet.MoveRight();
                }
            }
        }
    }

    private void MoveUp(int _col)
    {
        for (int i = 0; i < squareBullets.Count; i++)
        {
            SquareBullet bullet = squareBullets[i];
            if (bullet.col == _col)
            {
                if (bullet.isVisible)
                {
                    bullet.MoveUp();
                }
            }
        }
    }

    private void MoveDown(int _col)
    {
        for (int i = 0; i < squareBullets.Count; i++)
        {
            SquareBullet bullet = squareBullets[i];
            if (bullet.col == _col)
            {
                if (bullet.isVisible)
                {
                    bullet.MoveDown();
                }
            }
        }
    }

    /// <summary>
    /// After a move, no match means new tiles are spawned. A match clears the tiles and ends the
    /// turn without spawning.
    /// </summary>
    public void CheckMatch()
    {
        if (!this.RemoveMatch())
        {
            this.SpawnBullets();
        }
        else
        {
            this.SpawnBulletsEnd();
        }
    }

    /// <summary>
    /// Builds a maxRow by maxCol grid of tile values, with ElementNone in empty cells, and lets
    /// DataMngr.CheckMatch pick the cells to clear. Returns true when anything was cleared.
    /// </summary>
    private bool RemoveMatch()
    {
        int[,] datalist = new int[maxRow,maxCol];

        for (int row = 0; row < datalist.GetLength(0); row++)
        {
            for (int col = 0; col < datalist.GetLength(1); col++)
            {
                datalist[row, col] = (int)BulletType.ElementNone;
            }
        }

        for (int i = 0; i < squareBullets.Count; i++)
        {
            SquareBullet bullet = squareBullets[i];
            datalist[bullet.row, bullet.col] = bullet.value;
        }

        Dictionary<string, CoordinateData> removeList = DataMngr.GetInstance().CheckMatch(datalist);

        if (removeList != null && removeList.Count > 0)
        {
            // Blocks input while cleared tiles play their fly-away animation.
            UIManager.GetInstance().uiInputBlock.ShowSelf();

            AudioMngr.GetInstance().PlayCommonAudio("sound_coin_match");
            AudioMngr.GetInstance().PlayCommonAudio("sound_coin_fly");

            // Walks the list backwards so RemoveAt does not skip the element that moves into the
            // freed index.
            for (int i = squareBullets.Count - 1; i >= 0; i--)
            {
                // Key is row, a separator, then col. It must match the keys DataMngr.CheckMatch
                // builds.
                string removeKey = squareBullets[i].row.ToString() + "_" + squareBullets[i].col.ToString();
                if (removeList.ContainsKey(removeKey))
                {
                    // The tile leaves the list at once, and its fly animation returns it to the
                    // pool later through RemoveCallBack.
                    squareBullets[i].ObtainBullet(this.RemoveCallBack);
                    squareBullets.RemoveAt(i);
                }
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Asks DataMngr for up to spawnAmount free cells and flies a coin into each one. A new tile is
    /// placed when its coin lands.
    /// </summary>
    private void SpawnBullets()
    {
        // Input stays blocked until SpawnBulletsEnd, because spawning finishes in later callbacks.
        if (!UIManager.GetInstance().uiInputBlock.IsOpen())
        {
            UIManager.GetInstance().uiInputBlock.ShowSelf();
        }

        int[,] datalist = new int[maxRow, maxCol];

        for (int row = 0; row < datalist.GetLength(0); row++)
        {
            for (int col = 0; col < datalist.GetLength(1); col++)
            {
                datalist[row, col] = (int)BulletType.ElementNone;
            }
        }

        for (int i = 0; i < squareBullets.Count; i++)
        {
            SquareBullet bullet = squareBullets[i];
            datalist[bullet.row, bullet.col] = bullet.value;
        }

        // A null or empty result means no cell was chosen, and the turn ends at once.
        List<CoordinateData> selectPoints = DataMngr.GetInstance().GenSquareBullets(datalist, spawnAmount);
        if (selectPoints != null && selectPoints.Count > 0)
        {
            Vector3 targetPos;
            Vector3 worldPos;

            int spawnCounter = 0;

            for (int i = 0; i < selectPoints.Count; i++)
            {
                // Preview values are used first, in order. If DataMngr returns more points than
                // the preview holds, the extra tiles take the type DataMngr gave.
                int value = i < spawnType.Count ? spawnType[i] : selectPoints[i].type;
                
                // Cell (row, col) sits at (col * width, -row * width) under squareRoot, since rows
                // grow downward. It is turned into a world point for the flying coin.
                targetPos = new Vector3(selectPoints[i].col * Constant.Cell_WIDTH, selectPoints[i].row * Constant.Cell_WIDTH * -1, 0);
                worldPos = Battle.GetInstance().squareRoot.transform.TransformPoint(targetPos);
                
                // value is declared inside the loop, so each callback keeps its own value.
                // spawnCounter is shared by all the callbacks and counts landings.
                UIManager.GetInstance().uiWinEmbattle.SpawnCoinFlyToTarget(value, i, worldPos, (_index) =>
                {
                    SquareBullet spawnBullet = Battle.GetInstance().bulletPool.New();
                    spawnBullet.SetInitPosition(selectPoints[_index].row, selectPoints[_index].col);
                    spawnBullet.SetValue(selectPoints[_index].row, selectPoints[_index].col, value);
                    squareBullets.Add(spawnBullet);

                    spawnCounter++;
                    // Only the last landing moves the turn on. A new preview is made, then a new
                    // match check runs. A match clears tiles and spawns again, and no match ends
                    // the turn.
                    if (spawnCounter >= selectPoints.Count)
                    {
                        this.GenNextSpawnType();

                        if (this.RemoveMatch())
                        {
                            this.SpawnBullets();
                        }
                        else
                        {
                            this.SpawnBulletsEnd();
                        }
                    }
                });
            }
        }
        else
        {
            this.SpawnBulletsEnd();
        }
    }

    /// <summary>
    /// Ends a turn: frees input and ends the round as GameOver when every cell holds a tile.
    /// </summary>
    private void SpawnBulletsEnd()
    {
        if (UIManager.GetInstance().uiInputBlock.IsOpen())
        {
            UIManager.GetInstance().uiInputBlock.HideSelf();
        }

        if (squareBullets.Count == maxRow * maxCol)
        {
            Battle.GetInstance().battleResult = BattleResult.GameOver;
            Game.GetInstance().ChangeState(GameStateEnum.BattleEnd);
        }
    }

    /// <summary>
    /// Called once per cleared tile while hearts are below the maximum. On reaching restoreHeartEXP
    /// one heart is granted and the threshold is subtracted, so with a threshold of 10, progress 10
    /// becomes 0 and one heart is added.
    /// </summary>
    public void ComputeHeartExp()
    {
        this.currentHeartXP++;

        if (this.currentHeartXP >= GlobalMngr.GetInstance().restoreHeartEXP)
        {
            DataMngr.GetInstance().ChangePlayerHeart(1);

            currentHeartXP -= GlobalMngr.GetInstance().restoreHeartEXP;

            UIManager.GetInstance().uiWinEmbattle.SetHeartXpBarPosition();
        }

        UIManager.GetInstance().uiWinEmbattle.UpdateHeartXpBar(this.currentHeartXP);
    }

    /// <summary>
    /// Callback passed to ObtainBullet; runs after the tile's coin animation ends.
    /// </summary>
    public void RemoveCallBack(SquareBullet _bullet)
    {
        Battle.GetInstance().bulletPool.Recall(_bullet);
    }

    /// <summary>
    /// Makes a new preview of spawnAmount random values from 0 up to, but not including, the number
    /// of country data entries.
    /// </summary>
    private void GenNextSpawnType()
    {
        spawnType = new List<int>();
        for (int i = 0; i < spawnAmount; i++)
        {
            spawnType.Add(UnityEngine.Random.Range(0, DataMngr.GetInstance().allCountryData.Count));
        }
        UIManager.GetInstance().uiWinEmbattle.UpdateNextCoin(spawnType);
    }
}
