/*
 * Runs a fixed 5 by 5 tutorial level with a script of seven drags, six fixed targets, six bullets
 * each holding one target's value, and one bomb at row 1, column 2. DragEnd accepts only the drag
 * the script expects next; an accepted drag slides the bullets of that line, advances step and
 * moves the tutorial marker to the next expected drag. After each drag CheckMatch looks for a
 * bullet on the trap, and if one is found the bomb plays and its callback switches to BattleEnd,
 * which shows a message box leading back to Home. BattleUpdate does nothing, so there is no time
 * limit.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BattleModeOptimum : BattleModeBase
{
	public SquareSlot[,] squareAboveSlots;
	private List<SquareSlot> targetSlots;
	public List<SquareBullet> squareBullets;
	private SquareBomb squareBomb;
	/// <summary>
	/// Ordered drag script; step indexes the next expected entry.
	/// </summary>
	private List<TutorialData> allTutorialData;
	private int step;

	private bool triggerBomb;
	
	public override void LoadData()
	{
		LoadLevel ();
	}

	public override void LoadLevel()
	{
		allTutorialData = new List<TutorialData> ();

		// Each entry holds a direction and the row index for left or right, or the column index
		// for up or down.
		TutorialData tData = new TutorialData ();
		tData.dir = MoveDir.right;
		tData.line = 0;
		allTutorialData.Add (tData);

		TutorialData tData2 = new TutorialData ();
		tData2.dir = MoveDir.left;
		tData2.line = 4;
		allTutorialData.Add (tData2);

		TutorialData tData3 = new TutorialData ();
		tData3.dir = MoveDir.down;
		tData3.line = 1;
		allTutorialData.Add (tData3);

		TutorialData tData4 = new TutorialData ();
		tData4.dir = MoveDir.up;
		tData4.line = 3;
		allTutorialData.Add (tData4);
		
		TutorialData tData5 = new TutorialData ();
		tData5.dir = MoveDir.right;
		tData5.line = 1;
		allTutorialData.Add (tData5);
		
		TutorialData tData6 = new TutorialData ();
		tData6.dir = MoveDir.up;
		tData6.line = 4;
		allTutorialData.Add (tData6);
		
		TutorialData tData7 = new TutorialData ();
		tData7.dir = MoveDir.down;
		tData7.line = 2;
		allTutorialData.Add (tData7);

		step = 0;
		
		countryData = new CountryData ();
		countryData.maxRow = 5;
		countryData.maxCol = 5;
		countryData.trapAmount = 1;
		countryData.troopAmount = 5;
		// Random pick season.
		countryData.season = UnityEngine.Random.Range (0, 4);

		LoadLevelAction (countryData);
	}

	public override void BattleUpdate()
	{
	}

	public override void BattleEnd()
	{
		UIManager.GetInstance ().uiDialogTutorial.HideSelf ();

		UIManager.GetInstance ().uiMsgBox.exitCallback = delegate {
			UIManager.GetInstance ().uiWinEmbattle.HideSelf ();
			Game.GetInstance ().ChangeState (GameStateEnum.Home);
		};
		UIManager.GetInstance ().uiMsgBox.ShowWithAction (UIManager.GetInstance ().myText.GetText("ui_tutorial_3"),
		                                                   UIManager.GetInstance ().uiMsgBox.exitCallback);
	}

	private void LoadLevelAction(CountryData _data)
	{
		countryData = _data;

		maxCol = countryData.maxCol;
		maxRow = countryData.maxRow;

		Vector3 _p = new Vector3 ((countryData.maxCol * Constant.Cell_WIDTH / 2 - 75) * -1, countryData.maxRow * Constant.Cell_WIDTH / 2 - 75, 0);
		Battle.GetInstance ().squareRoot.transform.localPosition = _p;

		Reset ();

		GenSquareSlots ();

		Game.GetInstance ().ChangeState (GameStateEnum.Embattle);

		SetSeason (countryData.season);
	}

	private void GenSquareSlots()
	{
		squareAboveSlots = new SquareSlot[maxRow, maxCol];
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
		targetSlots = new List<SquareSlot> ();

		// Targets sit on fixed cells, and GenSquareBullet reads their values by this list order.
		targetSlots.Add (squareAboveSlots [1, 0]);
		squareAboveSlots [1, 0].SetSlotType (SlotType.Target, 0);

		targetSlots.Add (squareAboveSlots [0, 2]);
		squareAboveSlots [0, 2].SetSlotType (SlotType.Target, 6);

		targetSlots.Add (squareAboveSlots [3, 1]);
		squareAboveSlots [3, 1].SetSlotType (SlotType.Target, 2);

		targetSlots.Add (squareAboveSlots [2, 3]);
		squareAboveSlots [2, 3].SetSlotType (SlotType.Target, 3);

		targetSlots.Add (squareAboveSlots [4, 2]);
		squareAboveSlots [4, 2].SetSlotType (SlotType.Target, 4);
		
		targetSlots.Add (squareAboveSlots [4, 4]);
		squareAboveSlots [4, 4].SetSlotType (SlotType.Target, 12);

		GenSquareBullet ();
	}

	private void GenSquareBullet()
	{
		squareBullets = new List<SquareBullet> ();

		SquareBullet s = Battle.GetInstance ().bulletPool.New ();
		// Bullet at row 1, column 4 takes the value of target 0 at row 1, column 0; each later
		// bullet takes the value of the target at the same list index.
		s.SetValue (1, 4, targetSlots[0].targetValue);
		squareBullets.Add (s);

		SquareBullet s2 = Battle.GetInstance ().bulletPool.New ();
		s2.SetValue (0, 1, targetSlots[1].targetValue);
		squareBullets.Add (s2);

		SquareBullet s3 = Battle.GetInstance ().bulletPool.New ();
		s3.SetValue (2, 1, targetSlots[2].targetValue);
		squareBullets.Add (s3);

		SquareBullet s4 = Battle.GetInstance ().bulletPool.New ();
		s4.SetValue (3, 3, targetSlots[3].targetValue);
		squareBullets.Add (s4);

		SquareBullet s5 = Battle.GetInstance ().bulletPool.New ();
		s5.SetValue (4, 3, targetSlots[4].targetValue);
		squareBullets.Add (s5);
		
		SquareBullet s6 = Battle.GetInstance ().bulletPool.New ();
		s6.SetValue (0, 3, targetSlots[5].targetValue);
		squareBullets.Add (s6);

		GenBomb ();
	}

	private void GenBomb()
	{
		// The bomb uses the same "row_col" slotData key as in match mode.
		SquareSlot s = squareAboveSlots [1, 2];
		s.SetSlotType (SlotType.Trap, 0);

		SquareBomb bomb = Battle.GetInstance().bombPool.New();
		bomb.ChangeParent(s.slotGo);
		bomb.SetSlotData(string.Format("{0}_{1}", s.row, s.col));
		bomb.Active();
		squareBomb = bomb;

		SetTutorialUI ();
	}

	/// <summary>
	/// Bullets and slots are recalled through their own Recall, while the bomb goes back through
	/// bombPool; targetSlots is rebuilt by GenTargetSlots.
	/// </summary>
	private void Reset()
	{
		if (squareBullets != null && squareBullets.Count > 0) {
			squareBullets.ForEach (delegate(SquareBullet s) {
				s.Recall();
			});
			squareBullets.Clear ();
		}
		squareBullets = null;

		if (squareAboveSlots != null && squareAboveSlots.Length > 0) {
			foreach (SquareSlot _slot in squareAboveSlots) {
				_slot.Recall();
			}
			squareAboveSlots = null;
		}

		if (squareBomb != null) {
			Battle.GetInstance().bombPool.Recall(squareBomb);
			squareBomb = null;
		}
	}

	public override void DragEnd(SquareSlot _slot, MoveDir _moveDir)
	{
		if (Game.GetInstance ().currentStateType != GameStateEnum.Embattle) {
			return;
		}

		// Once every scripted drag is done, further drags are ignored.
		if (step >= allTutorialData.Count) {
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
		
		// Check bombs.
		CheckMatch ();
		if (triggerBomb) {
			AudioMngr.GetInstance().PlayCommonAudio("sound_explosion");
			squareBomb.Trigger(delegate {
				this.TriggerBombCallBack();
			});
		}
	}

	/// <summary>
	/// In this class the BattleEnd state is reached only through this bomb callback.
	/// </summary>
	private void TriggerBombCallBack()
	{
		// Bomb triggered, end the battle.
		Game.GetInstance().ChangeState(GameStateEnum.BattleEnd);
	}

	private void MoveLeft(int _row)
	{
		// A drag of the wrong direction or line returns without moving or advancing step, though
		// DragEnd still runs CheckMatch afterwards.
		if (allTutorialData [step].dir != MoveDir.left || _row != allTutorialData [step].line) {
			return;
		}
		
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
		// step advances on any accepted drag, even if no bullet was in that line.
		step++;
		SetTutorialUI ();
	}

	private void MoveRight(int _row)
	{
		if (allTutorialData [step].dir != MoveDir.right || _row != allTutorialData [step].line) {
			return;
		}
		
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
		step++;
		SetTutorialUI ();
	}

	private void MoveUp(int _col)
	{
		if (allTutorialData [step].dir != MoveDir.up || _col != allTutorialData [step].line) {
			return;
		}
		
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
		step++;
		SetTutorialUI ();
	}

	private void MoveDown(int _col)
	{
		if (allTutorialData [step].dir != MoveDir.down || _col != allTutorialData [step].line) {
			return;
		}
		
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
		step++;
		SetTutorialUI ();
	}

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
	/// Places the marker in squareRoot's local space, then converts it to world space with
	/// TransformPoint.
	/// </summary>
	private void SetTutorialUI()
	{
		// At the end.
		if (step >= allTutorialData.Count) {
			return;
		}

		TutorialData _data = allTutorialData [step];
		Vector3 _p = Vector3.zero;

		if (_data.dir == MoveDir.left || _data.dir == MoveDir.right) {
			_p.x = 300;
			_p.y = _data.line * -Constant.Cell_WIDTH;
		} else {
			_p.y = -300;
			_p.x = _data.line * Constant.Cell_WIDTH;
		}

		Vector3 _wp = Battle.GetInstance().squareRoot.transform.TransformPoint(_p);

		UIManager.GetInstance().uiDialogTutorial.SetMarkPos(_wp, _data.dir);
	}
	
	/// <summary>
	/// Same scan as in match mode, but any bullet on a trap flags the single bomb.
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
					squareBomb.isTrigger = true;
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
	/// One scripted drag: a direction and the row or column it must act on.
	/// </summary>
	private class TutorialData
	{
		public MoveDir dir;
		public int line;
	}
}
