/*
 * Runs one timed level of a sliding puzzle. LoadData sets the troop count, trap count and time
 * limit from the current country and difficulty. LoadLevelAction then returns the last level's
 * objects to their pools and builds a grid of slots, random targets, bombs on empty cells and one
 * bullet per troop on the remaining empty cells. Each drag slides the visible bullets of one row
 * or column, and CheckMatch counts bullets resting on a target of equal value while flagging any
 * bullet on a trap. A bomb, a full match or the timeout leads to ComputeResult, which saves a
 * record, changes coins and hearts and sets the battle result before the state switches to
 * BattleEnd.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleModeMatch : BattleModeBase
{
	/// <summary>
	/// Indexed [row, col] and sized maxRow by maxCol; Reset returns every slot to slotPool and
	/// nulls this before the next level.
	/// </summary>
	public SquareSlot[,] squareAboveSlots;
	private List<SquareSlot> targetSlots;
	/// <summary>
	/// Bullet i is given the value of targetSlots[i], so the two lists line up by index.
	/// </summary>
	public List<SquareBullet> squareBullets;
	private List<SquareLine> squareLines;
	/// <summary>
	/// Each bomb's slotData is its "row_col" key, which CheckMatch uses to find the bomb under a
	/// bullet.
	/// </summary>
	private List<SquareBomb> squareBombs;

	public int Steps { get; set; }

	/// <summary>
	/// Seconds since the level loaded; levelTimeCounter holds the limit it is compared against.
	/// </summary>
	private float timeCounter;
	private float levelTimeCounter;
	public bool isBestRecord;

	private bool triggerBomb;

	/// <summary>
	/// Number of coin animations still running; BattleEndAction counts it down to open the end
	/// screen.
	/// </summary>
	private int coinAnimCount;
	/// <summary>
	/// Match count from the last ComputeResult, read later by BattleEnd.
	/// </summary>
	private int matchAmount;
	private int triggerBombCount;

	public override void LoadData()
	{
		countryData = Battle.GetInstance().currentCountry;
		if (countryData == null) {
			Debug.LogError ("=====>>Current Country Data is null");
			return;
		}

		// Hard mode always uses 18 troops and 3 traps; normal mode uses order + 3 troops and 1
		// trap, e.g. order 2 gives 5 targets and 5 bullets.
		countryData.troopAmount = Battle.GetInstance().isHardMode ? 18 : countryData.order + 3;
		countryData.trapAmount = Battle.GetInstance ().isHardMode ? 3 : 1;

		levelTimeCounter = Battle.GetInstance().isHardMode ? countryData.limitTimeHard : countryData.limitTime;

		LoadLevel ();
	}

	public override void LoadLevel()
	{
		LoadLevelAction (countryData);
	}

	public override void BattleUpdate()
	{
		timeCounter += Time.deltaTime;
		// ComputeResult sets battleResult from the match count, and the timeout then overwrites it
		// with TimeIsUp before the state change.
		if (timeCounter >= levelTimeCounter) {
			ComputeResult ();

			Battle.GetInstance().battleResult = BattleResult.TimeIsUp;

			Game.GetInstance ().ChangeState (GameStateEnum.BattleEnd);
		} else {
			UIManager.GetInstance ().uiWinEmbattle.UpdateTimeCounter (timeCounter, levelTimeCounter);
		}
	}

	public override void BattleEnd()
	{
		if (UIManager.GetInstance ().uiMsgBox.IsOpen ()) {
			UIManager.GetInstance ().uiMsgBox.HideSelf ();
		}

		// When nothing matched, no coin animation runs to open the end screen, so it is opened
		// here for game over and timeout results.
		if (matchAmount == 0) {
			if (Battle.GetInstance ().battleResult == BattleResult.GameOver || Battle.GetInstance ().battleResult == BattleResult.TimeIsUp) {
				UIManager.GetInstance ().uiBattleEnd.ShowSelf ();
			}
		}
	}

	private void LoadLevelAction(CountryData _data)
	{
		countryData = _data;

		maxCol = countryData.maxCol;
		maxRow = countryData.maxRow;
		timeCounter = 0;
		Steps = 0;
		isBestRecord = false;

		// Centres the board under squareRoot: x moves left by half the board width and y up by
		// half its height, each reduced by 75.
		Vector3 _p = new Vector3 ((countryData.maxCol * Constant.Cell_WIDTH / 2 - 75) * -1, countryData.maxRow * Constant.Cell_WIDTH / 2 - 75, 0);
		Battle.GetInstance ().squareRoot.transform.localPosition = _p;

		// Reset must run before the board is built so old slots, bullets and bombs go back to
		// their pools and targetSlots starts empty for GenTargetSlots.
		Reset ();

		GenSquareSlots ();

		Game.GetInstance ().ChangeState (GameStateEnum.Embattle);

		SetSeason (countryData.season);
	}

	private void GenSquareSlots()
	{
		squareAboveSlots = new SquareSlot[countryData.maxRow, countryData.maxCol];
		for (int i = 0; i < countryData.maxRow; ++i) {
			for (int j = 0; j < countryData.maxCol; ++j) {
				SquareSlot _slot = Battle.GetInstance().slotPool.New ();
				_slot.InitData (i, j);
				squareAboveSlots [i, j] = _slot;
			}
		}

		GenTargetSlots ();
	}

	private void GenTargetSlots()
	{
		List<CountryData> _pathNodes = DataMngr.GetInstance ().GetPathNodesByOrder (countryData.order);

		int _setCount = 0;
		// This picks random cells until troopAmount distinct empty cells are targets. If
		// troopAmount exceeds the cell count, the loop never ends.
		while (targetSlots.Count < countryData.troopAmount) {
			int _row = UnityEngine.Random.Range (0, countryData.maxRow);
			int _col = UnityEngine.Random.Range (0, countryData.maxCol);
			SquareSlot s = squareAboveSlots [_row, _col];
			if (s.slotType != SlotType.None || targetSlots.Contains (s)) {
				continue;
			}
			targetSlots.Add (s);

			// Targets take rscIndex from the path nodes in order, then from a random node once
			// they run out, e.g. 3 nodes and 5 troops give targets 4 and 5 random nodes.
			int _rscIndex = _setCount < _pathNodes.Count ? _pathNodes [_setCount].rscIndex : _pathNodes [UnityEngine.Random.Range (0, _pathNodes.Count)].rscIndex;
			s.SetSlotType (SlotType.Target, _rscIndex);

			++_setCount;
		}

		GenSquareBullet ();
	}

	private void GenSquareBullet()
	{
		// One bullet per troop, the same count as targetSlots.
		for (int i = 0; i < countryData.troopAmount; i++) {
			squareBullets.Add (Battle.GetInstance ().bulletPool.New ());
		}

		// Collects cells still of type None after targets are set; removing each pick keeps traps
		// and bullets on distinct cells.
		List<SquareSlot> _slotlist = new List<SquareSlot> ();
		foreach (SquareSlot s in squareAboveSlots) {
			if (s.slotType == SlotType.None) {
				_slotlist.Add (s);
			}
		}

		squareBombs = new List<SquareBomb>();
		for (int i = 0; i < countryData.trapAmount; ++i) {
			int index = UnityEngine.Random.Range(0, _slotlist.Count);
			SquareSlot s = _slotlist[index];
			_slotlist.RemoveAt(index);

			s.SetSlotType(SlotType.Trap, 0);

			SquareBomb bomb = Battle.GetInstance().bombPool.New();
			bomb.ChangeParent(s.slotGo);
			// A bomb is keyed by row and column with a separator, e.g. "1_2", so 1,12 and 11,2
			// differ.
			bomb.SetSlotData(string.Format("{0}_{1}", s.row, s.col));
			bomb.Active();

			squareBombs.Add(bomb);
		}

		for (int i = 0; i < targetSlots.Count; i++) {
			int index = UnityEngine.Random.Range (0, _slotlist.Count);
			SquareSlot s = _slotlist [index];
			_slotlist.RemoveAt (index);
			// Bullet i carries the value of target i, so every target has a bullet that can match
			// it.
			int value = targetSlots [i].targetValue;
			squareBullets [i].SetValue (s.row, s.col, value);
		}
	}

	/// <summary>
	/// For each target, the last bullet found on its cell decides its state: no bullet, wrong
	/// value, or a match counted in the result. triggerBomb is cleared first so it reflects only
	/// current positions; the trap check sits inside the target loop, so it runs only when there is
	/// at least one target.
	/// </summary>
	public int CheckMatch()
	{
		triggerBomb = false;
		int _result = 0;
		for (int i = 0; i < targetSlots.Count; i++)
		{
			SquareBullet b = null;
			for (int j = 0; j < squareBullets.Count; j++) {
				if (squareAboveSlots[squareBullets[j].row, squareBullets[j].col].slotType == SlotType.Trap) {
					// Finds the bomb by the same "row_col" key built in GenSquareBullet.
					SquareBomb s = squareBombs.Find(
						delegate(SquareBomb _s) {
							return _s.slotData == string.Format("{0}_{1}", squareBullets[j].row, squareBullets[j].col);
						});
					s.isTrigger = true;
					triggerBomb = true;
				}
				if (targetSlots[i].row == squareBullets[j].row && targetSlots[i].col == squareBullets[j].col) {
					b = squareBullets[j];
				}
			}
			if (b == null) {
				targetSlots[i].SetStatusWithNoBullet();
			} else if (b.value != targetSlots[i].targetValue) {
				targetSlots[i].SetStatusWithBulletIn(false);
			} else {
				_result++;
				targetSlots[i].SetStatusWithBulletIn(true);
			}
		}

		return _result;
	}

	/// <summary>
	/// Called as each coin animation finishes; the end screen opens once the last one reports back.
	/// </summary>
	public void BattleEndAction(SquareBullet _bullet)
	{
		coinAnimCount--;
		if (coinAnimCount <= 0) {
			UIManager.GetInstance ().uiBattleEnd.ShowSelf ();
		}
	}

	/// <summary>
	/// Returns the previous level's bullets, lines, bombs and slots to their pools and starts fresh
	/// lists; on the first load the fields are null and the checks skip the recall.
	/// </summary>
	private void Reset()
	{
		if (squareBullets != null && squareBullets.Count  > 0) {
			squareBullets.ForEach (delegate(SquareBullet s) {
				Battle.GetInstance().bulletPool.Recall(s);
			});
		}
		squareBullets = new List<SquareBullet>();

		if (targetSlots != null) {
			targetSlots.Clear ();
		}
		targetSlots = new List<SquareSlot> ();

		if (squareLines != null && squareLines.Count > 0) {
			squareLines.ForEach (delegate(SquareLine obj) {
				Game.GetInstance().linePool.Recall(obj);
			});
			squareLines.Clear ();
		}
		squareLines = new List<SquareLine> ();

		RecallBombs ();

		if (squareAboveSlots != null && squareAboveSlots.Length > 0) {
			foreach (SquareSlot _slot in squareAboveSlots) {
				Battle.GetInstance().slotPool.Recall (_slot);
			}
			squareAboveSlots = null;
		}
	}

	private void RecallBombs()
	{
		if (squareBombs != null && squareBombs.Count > 0) {
			squareBombs.ForEach (delegate(SquareBomb obj) {
				Battle.GetInstance().bombPool.Recall(obj);
			});
			squareBombs.Clear();
		}
		squareBombs = new List<SquareBomb> ();
	}

	public override void DragEnd(SquareSlot _slot, MoveDir _moveDir)
	{
		// Drags outside the Embattle state are ignored, so bullets stop moving once the level
		// ends.
		if (Game.GetInstance ().currentStateType != GameStateEnum.Embattle) {
			return;
		}

		if (_moveDir == MoveDir.left) {
			MoveLeft (_slot.row);
		} else if (_moveDir == MoveDir.right) {
			MoveRight (_slot.row);
		} else if (_moveDir == MoveDir.up) {
			MoveUp (_slot.col);
		} else if (_moveDir == MoveDir.down) {
			MoveDown (_slot.col);
		}

		// Check.
		int _matchCount = CheckMatch ();

		AudioMngr.GetInstance().PlayCommonAudio("sound_coin_move");

		// Triggered bomb or match.
		if (triggerBomb || _matchCount == countryData.troopAmount) {
			ComputeResult ();
			Game.GetInstance ().ChangeState (GameStateEnum.BattleEnd);
		}
	}

	private void ComputeResult()
	{
		Record _record = new Record ();
		_record.order = countryData.order;
		_record.isHardMode = Battle.GetInstance().isHardMode;
		_record.time = (int)timeCounter;
		_record.steps = Steps;

		matchAmount = CheckMatch ();
		// Ratio is stored in thousandths, e.g. 3 of 5 matches gives (3 / 5) * 1000 = 600.
		_record.ratio = (int)(((float)matchAmount / countryData.troopAmount) * 1000);

		// The bomb and zero-match branches save, take a heart and return before any coins; partial
		// and full matches fall through to the shared save, coin award and animation below.
		if (triggerBomb) {
			AudioMngr.GetInstance().PlayCommonAudio("sound_explosion");

			Battle.GetInstance().battleResult = BattleResult.TriggerBomb;
			triggerBombCount = 0;
			squareBombs.ForEach (delegate(SquareBomb s) {
				if (s.isTrigger) {
					s.Trigger(delegate {
						this.TriggerBombCallBack();
					});
				}
			});

			_record.isComplete = false;
			SaveRecord(_record);

			DataMngr.GetInstance().ChangePlayerHeart(-1);
			
			return;
		} else if (matchAmount == 0) {
			// Game over.
			Battle.GetInstance().battleResult = BattleResult.GameOver;

			_record.isComplete = false;
			SaveRecord(_record);

			DataMngr.GetInstance().ChangePlayerHeart(-1);
			
			return;
		} else if (matchAmount < countryData.troopAmount) {
			// Failed.
			Battle.GetInstance().battleResult = BattleResult.GameOver;

			// With isComplete false, a partial match also loses a heart further down.
			_record.isComplete = false;

		} else if (matchAmount == countryData.troopAmount) {
			// Success.
			Dictionary<string, int> _dict = Battle.GetInstance().isHardMode ? DataMngr.GetInstance().playerInfo.hardRecords : DataMngr.GetInstance().playerInfo.normalRecords;
			if (!_dict.ContainsKey (countryData.order.ToString ())) {
				_dict.Add (countryData.order.ToString (), Steps);
				isBestRecord = true;
			} else {
				// get this order Steps and compare		
				int _oldRecord = _dict[countryData.order.ToString()];
				if (Steps < _oldRecord) {
					_dict[countryData.order.ToString()] = Steps;
					isBestRecord = true;
				}
			}

			// MissionClear on the first pass of a country, or in hard mode when the order is above
			// hardPassed; any other clear is Complete.
			if (!DataMngr.GetInstance().IsCountryPassed(countryData.order))
			{
				Battle.GetInstance().battleResult = BattleResult.MissionClear;
				DataMngr.GetInstance().SetCountryPassed(countryData.order);
			}
			else if (countryData.order > DataMngr.GetInstance().playerInfo.hardPassed && Battle.GetInstance().isHardMode)
			{
				Battle.GetInstance().battleResult = BattleResult.MissionClear;
				DataMngr.GetInstance().SetCountryPassedHard(countryData.order);
			}
			else 
			{
				Battle.GetInstance().battleResult = BattleResult.Complete;
			}

			_record.isComplete = true;
		}

		SaveRecord (_record);

		if (!_record.isComplete) {
			// Coins equal obtainCoinInMatchMode times the matches, whether or not the level was
			// completed.
			Game.GetInstance().ChangeCoin(GlobalMngr.GetInstance().obtainCoinInMatchMode * matchAmount, false);
			DataMngr.GetInstance().ChangePlayerHeart(-1);
		} else {
			Game.GetInstance().ChangeCoin(GlobalMngr.GetInstance().obtainCoinInMatchMode * matchAmount, true);
		}

		// Play animation.
		coinAnimCount = 0;
		AudioMngr.GetInstance().PlayCommonAudio("sound_coin_fly");
		squareBullets.ForEach (delegate(SquareBullet s) {
			if (squareAboveSlots[s.row, s.col].targetValue == s.value) {
				coinAnimCount++;
				s.PlayCoinAnim(BattleEndAction, null);		
			}
		});
	}

	/// <summary>
	/// Appends the record to the list under the order string, creating that list on the first
	/// record.
	/// </summary>
	private void SaveRecord(Record _record)
	{
		string orderStr = countryData.order.ToString ();
		if (DataMngr.GetInstance().playerInfo.allRecords.ContainsKey (orderStr)) {
			DataMngr.GetInstance().playerInfo.allRecords [orderStr].Add (_record);
		} else {
			List<Record> _reclist = new List<Record>();
			_reclist.Add(_record);
			DataMngr.GetInstance().playerInfo.allRecords.Add(orderStr, _reclist);
		}
	}

	/// <summary>
	/// Gives feedback right after a move: selected with sound and effect when the bullet lands on a
	/// target with its value, unselected otherwise.
	/// </summary>
	public void CheckSingleBulletMatch(SquareBullet _bullet)
	{
		for (int i = 0; i < targetSlots.Count; i++) {
			if (targetSlots [i].row == _bullet.row && targetSlots [i].col == _bullet.col && targetSlots [i].targetValue == _bullet.value) {
				AudioMngr.GetInstance().PlayCommonAudio("sound_coin_match");
				_bullet.PlayMatchEffect();
				_bullet.SetSelectStatus(true);
				return;
			}
		}

		_bullet.SetSelectStatus (false);
	}

	/// <summary>
	/// Moves every visible bullet in the row and counts a step only if at least one moved, so a
	/// drag on an empty row costs nothing; the other three moves work the same way.
	/// </summary>
	private void MoveLeft(int _row)
	{
		int _amount = 0;
		for (int i = 0; i < squareBullets.Count; i++)
		{
			SquareBullet b = squareBullets[i];
			if (b.row == _row && b.isVisible == true) {
				_amount++;
				b.MoveLeft();
				CheckSingleBulletMatch(b);
			}
		}

		if (_amount > 0) {
			Steps++;
			UIManager.GetInstance().uiWinEmbattle.UpdateSteps(Steps);
		}
	}

	private void MoveRight(int _row)
	{
		int _amount = 0;
		for (int i = 0; i < squareBullets.Count; i++)
		{
			SquareBullet b = squareBullets[i];
			if (b.row == _row && b.isVisible == true) {
				_amount++;
				b.MoveRight();
				CheckSingleBulletMatch(b);
			}
		}

		if (_amount > 0) {
			Steps++;
			UIManager.GetInstance().uiWinEmbattle.UpdateSteps(Steps);
		}
	}

	private void MoveUp(int _col)
	{
		int _amount = 0;
		for (int i = 0; i < squareBullets.Count; i++)
		{
			SquareBullet b = squareBullets[i];
			if (b.col == _col && b.isVisible == true) {
				_amount++;
				b.MoveUp();
				CheckSingleBulletMatch(b);
			}
		}

		if (_amount > 0) {
			Steps++;
			UIManager.GetInstance().uiWinEmbattle.UpdateSteps(Steps);
		}
	}

	private void MoveDown(int _col)
	{
		int _amount = 0;
		for (int i = 0; i < squareBullets.Count; i++)
		{
			SquareBullet b = squareBullets[i];
			if (b.col == _col && b.isVisible == true) {
				_amount++;
				b.MoveDown();
				CheckSingleBulletMatch(b);
			}
		}

		if (_amount > 0) {
			Steps++;
			UIManager.GetInstance().uiWinEmbattle.UpdateSteps(Steps);
		}
	}

	/// <summary>
	/// triggerBombCount is zeroed in ComputeResult before the bombs play; the end screen opens once
	/// callbacks equal the number of triggered bombs.
	/// </summary>
	private void TriggerBombCallBack()
	{
		triggerBombCount++;
		if (squareBombs.FindAll(delegate(SquareBomb s) {
			return s.isTrigger;
		}).Count == triggerBombCount) {
			UIManager.GetInstance().uiBattleEnd.ShowSelf();
		}
	}
}
