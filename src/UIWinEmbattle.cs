/*
 * Runs the in-battle overlay: coin total, heart row, time bar, next-coin preview and step counter,
 * each shown or hidden by the type of Battle's battleMode. OnShowSelf hooks the heart message and
 * the coin observer, and OnHideSelf unhooks both, so the two must stay paired. OnShowSelf also
 * places the time bar, preview and steps relative to the board's squareRoot. Battle code drives
 * the display through the public Update methods and SpawnCoinFlyToTarget. The exit button asks for
 * confirmation through the shared message box before leaving.
 */
using UnityEngine;
using System.Collections.Generic;

internal class UIWinEmbattle : MyUIWidget
{
	UILabel labelCoin;
	UIButton btnExit;
	
	UIProgressBar timeCounterBar;
	UILabel labelTime;
	
	GameObject nextCoinRef;
	UISprite nextCoin1;
	UISprite nextCoin2;
	UISprite nextCoinBg1;
	UISprite nextCoinBg2;
	
	public GameObject coinRef;
	
	public GameObject heartRef;
	public UIProgressBar heartXpBar;
	UILabel labelHeartEXPTips;
	
	GameObject stepsRef;
	UILabel labelBestValue;
	UILabel labelCurrentValue;
	
	protected override bool OnInit(GameObject parent)
	{
		if( !CreateByRes("UI/UIWinEmbattle", parent) )
		{
			return false;
		}
		
		coinRef = wgInstance.transform.FindChild("CoinRef").gameObject;
		labelCoin = wgInstance.transform.FindChild("CoinRef/LabelCoin").GetComponent<UILabel>();

		btnExit = wgInstance.transform.FindChild("BtnExit").GetComponent<UIButton>();
		EventDelegate.Set(btnExit.onClick, OnClickBtnExit);
		
		heartRef = wgInstance.transform.FindChild("HeartRef").gameObject;
		labelHeartEXPTips = wgInstance.transform.FindChild("LabelHeartEXPTips").GetComponent<UILabel>();
		heartXpBar = wgInstance.transform.FindChild("HeartXpBar").GetComponent<UIProgressBar>();
		
		timeCounterBar = wgInstance.transform.FindChild("TimeCounter").GetComponent<UIProgressBar>();
		labelTime = wgInstance.transform.FindChild("TimeCounter/LabelTime").GetComponent<UILabel>();
		labelTime.color = Color.white;
		
		nextCoinRef = wgInstance.transform.FindChild("NextCoin").gameObject;
		nextCoin1 = nextCoinRef.transform.FindChild("NextCoin1").GetComponent<UISprite>();
		nextCoin2 = nextCoinRef.transform.FindChild("NextCoin2").GetComponent<UISprite>();
		nextCoinBg1 = nextCoinRef.transform.FindChild("NextCoin1/Bg1").GetComponent<UISprite>();
		nextCoinBg2 = nextCoinRef.transform.FindChild("NextCoin2/Bg2").GetComponent<UISprite>();
		
		stepsRef = wgInstance.transform.FindChild("StepsRef").gameObject;
		labelBestValue = stepsRef.transform.FindChild("LabelBestValue").GetComponent<UILabel>();
		labelCurrentValue = stepsRef.transform.FindChild("LabelCurrentValue").GetComponent<UILabel>();
		
		return true;
	}
	
	void OnClickBtnClear()
	{
		// Only the optimum mode ends the battle here; in other modes the click does nothing.
		if(Battle.GetInstance().battleMode is BattleModeOptimum)
		{
			Game.GetInstance().ChangeState(GameStateEnum.BattleEnd);
		}
	}
		
	void OnClickBtnExit()
	{
		// Modes other than the three checked leave the prompt text empty.
		string tip = string.Empty;
		
		if(Battle.GetInstance().battleMode is BattleModeMatch)
		{
			tip = UIManager.GetInstance().myText.GetText("ui_tips_03");
		}
		else if(Battle.GetInstance().battleMode is BattleModeSurvive)
		{
			tip = UIManager.GetInstance().myText.GetText("ui_tips_04");
		}
		else if(Battle.GetInstance().battleMode is BattleModeOptimum)
		{
			tip = UIManager.GetInstance().myText.GetText("ui_tutorial_exit");
		}
		
		if(Battle.GetInstance().battleMode is BattleModeOptimum)
		{
			// Stored as the exit callback too, so both the confirm button and the box's exit
			// button run the same state change; either one clears it.
			UIManager.GetInstance().uiMsgBox.exitCallback = () =>{Game.GetInstance().ChangeState(GameStateEnum.BattleEnd);};
			UIManager.GetInstance().uiMsgBox.ShowWithAction(tip, UIManager.GetInstance().uiMsgBox.exitCallback);
		}
		else
		{	
			// On this path only the confirm button leaves the battle, through
			// OnClickBtnExitAction.
			UIManager.GetInstance().uiMsgBox.ShowWithAction(tip, OnClickBtnExitAction);	
		}
	}
	
	void OnClickBtnExitAction()
	{
		// Leaving a match mode battle early costs one heart before returning home.
		if(Battle.GetInstance().battleMode is BattleModeMatch)
		{
			DataMngr.GetInstance().ChangePlayerHeart(-1);
		}
		
		Game.GetInstance().ChangeState(GameStateEnum.Home);
		
		HideSelf();
	}
	
	public void UpdateCoin(int _coin)
	{
		// The argument is not used; the label always reads the stored coin total, so UpdateCoin(0)
		// just refreshes it.
		labelCoin.text = DataMngr.GetInstance().playerInfo.coin.ToString();
	}
	
	void ReceiveChangeHeart(System.Object eventParam, Subject subject)
	{
		int result = (int)eventParam;
		
		SetHeartStatus(result);
	}
	
	protected override void OnShowSelf()
	{
		// The heart message carries a heart count as an int; any other payload type makes the cast
		// throw.
		RegisterEvent((int)UIMsgEnum.PLAYER_HEART, ReceiveChangeHeart);
		
		labelCoin.text = "0";
		
		// The XP bar appears only in survive mode while hearts are below the maximum; it is placed
		// over the first empty heart and reset to zero XP.
		if(Battle.GetInstance().battleMode is BattleModeSurvive && DataMngr.GetInstance().playerInfo.heart < DataMngr.GetInstance().playerInfo.maxHearts)
		{
			heartXpBar.gameObject.SetActive(true);
			
			SetHeartXpBarPosition();
			UpdateHeartXpBar(0);
		}
		else
		{
			labelHeartEXPTips.text = string.Empty;
			heartXpBar.gameObject.SetActive(false);
		}
		
		// Match mode always shows the timer; survive mode shows it only when surviveTime is not
		// zero.
		bool timeMoving = Battle.GetInstance().battleMode is BattleModeMatch || (Battle.GetInstance().battleMode is BattleModeSurvive && Battle.GetInstance().surviveTime != 0);
		
		NGUITools.SetActive(timeCounterBar.gameObject, timeMoving);
		
		
		//Adjust position of time
		Vector3 temPos = Battle.GetInstance().squareRoot.transform.localPosition;
		if(timeMoving)
		{
			// The time bar sits 75 left of and 135 above the board origin.
			temPos.x -= 75;
			temPos.y += 135;
			
			timeCounterBar.transform.localPosition = temPos;
		}
		
		
		
		NGUITools.SetActive(nextCoinRef, Battle.GetInstance().battleMode is BattleModeSurvive);
		NGUITools.SetActive(labelHeartEXPTips.gameObject, Battle.GetInstance().battleMode is BattleModeSurvive);
		NGUITools.SetActive(stepsRef, Battle.GetInstance().battleMode is BattleModeMatch);
		
		//Adjust position of NextCoin and Steps
		temPos = Battle.GetInstance().squareRoot.transform.localPosition;
		// This spot is maxCol cell widths right of the board origin, less 75, at the same height
		// as the time bar.
		temPos.x += Constant.Cell_WIDTH * Battle.GetInstance().battleMode.maxCol - 75;
		temPos.y += 135;
		
		if(Battle.GetInstance().battleMode is BattleModeSurvive)
		{
			nextCoinRef.transform.localPosition = temPos;
		}
		else if(Battle.GetInstance().battleMode is BattleModeMatch)
		{
			stepsRef.transform.localPosition = temPos;
		}
		
		// Removed again in OnHideSelf; the call below fills the label at once instead of waiting
		// for the next coin change.
		Game.GetInstance().observerCoin += UpdateCoin;
		UpdateCoin(0);
		
		InitAction();
	}
	
	
	/// <summary>
	/// Redraws the hearts from the stored count and, in match mode, resets the step display to
	/// zero.
	/// </summary>
	public void InitAction()
	{
		SetHeartStatus(DataMngr.GetInstance().playerInfo.heart);
			
		if(Battle.GetInstance().battleMode is BattleModeMatch)
		{
			UpdateSteps(0);
		}
	}

	protected override void OnHideSelf()
	{
		Game.GetInstance().observerCoin -= UpdateCoin;
		UnregisterEvent((int)UIMsgEnum.PLAYER_HEART, ReceiveChangeHeart);
	}
	
	protected override bool OnRefresh()
	{
		return true;
	}
	
	protected override void OnFinish()
	{
		
	}
	
	public void UpdateSteps(int _steps)
	{
		string temBest = string.Empty;
		// Best records are kept per difficulty and keyed by the current country's order as a
		// string. With no record, the label shows the ui_tips_21 text instead.
		Dictionary<string, int> temDic = Battle.GetInstance().isHardMode?DataMngr.GetInstance().playerInfo.hardRecords: DataMngr.GetInstance().playerInfo.normalRecords;
		if(temDic.ContainsKey(Battle.GetInstance().currentCountry.order.ToString()))
		{
			temBest = temDic[Battle.GetInstance().currentCountry.order.ToString()].ToString();
		}
		else
		{
			temBest = UIManager.GetInstance().myText.GetText("ui_tips_21");
		}
		
		labelBestValue.text = temBest;
		labelCurrentValue.text = _steps.ToString();
		
		iTween.PunchScale(labelCurrentValue.gameObject, Vector3.one * -0.99f, 1.5f);
	}
	
	public void UpdateTimeCounter(float _time, float _total)
	{
		// The bar value is the fraction of time left: total 60 and time 15 give 0.75 and the label
		// 45s. Remaining seconds are clamped to the range 0 to total, so overtime shows 0s.
		timeCounterBar.value = 1 - _time / _total;
		
		int temTime = Mathf.Clamp((int)(_total - _time),0,(int)_total);
		
		labelTime.text = string.Format("{0}s", temTime);
		
		Color temColor = Color.white;
		
		// Colour bands by time left: at least 0.667 uses the first colour, at least 0.334 the
		// second, and below that the third. A value of 0.75 lands in the first band.
		if(timeCounterBar.value >= 0.667f)
		{
			temColor = new Color(0.3647059f, 0.6117647f, 0.9254902f);
		}
		else if(timeCounterBar.value >= 0.334f)
		{
			temColor = new Color(1.0f, 0.5921569f, 0.14117648f);
		}
		else
		{
			temColor = new Color(0.92941177f, 0.16078432f, 0.27450982f);
		}
		
		timeCounterBar.foregroundWidget.color = temColor;
	}
	
	public void UpdateNextCoin(List<int> _spawnType)
	{
		if(_spawnType == null)
		{
			return;
		}
		
		// Fills up to two preview slots from the first two types. Extra entries are ignored, and a
		// slot keeps its old look when the list is shorter.
		if(_spawnType.Count > 0)
		{
			nextCoin1.spriteName = string.Format("Element{0}", _spawnType[0]);
			nextCoinBg1.color = GlobalMngr.GetInstance().GetElemColor(_spawnType[0]);
			nextCoin1.MakePixelPerfect();
			// The scale is set after MakePixelPerfect, so 0.35 is the value that stays.
			nextCoin1.transform.localScale = Vector3.one * 0.35f;
			iTween.PunchScale(nextCoin1.gameObject, Vector3.one * -0.99f, 1.5f);
		}
		if(_spawnType.Count > 1)
		{
			nextCoin2.spriteName = string.Format("Element{0}", _spawnType[1]);
			nextCoinBg2.color = GlobalMngr.GetInstance().GetElemColor(_spawnType[1]);
			nextCoin2.MakePixelPerfect();
			nextCoin2.transform.localScale = Vector3.one * 0.35f;
			iTween.PunchScale(nextCoin2.gameObject, Vector3.one * -0.99f, 1.5f);
		}
	}
	
	public void UpdateHeartXpBar(float _xp)
	{
		//Update heart with character data
		SetHeartStatus(DataMngr.GetInstance().playerInfo.heart);
		
		// At full hearts there is nothing to restore, so the XP label and bar are hidden.
		if(DataMngr.GetInstance().playerInfo.heart == DataMngr.GetInstance().playerInfo.maxHearts)
		{
			labelHeartEXPTips.text = string.Empty;
			heartXpBar.gameObject.SetActive(false);
		}
		else
		{
			// The label and bar show XP against the cost of one heart: xp 30 with restoreHeartEXP
			// 100 gives 30/100 and a bar value of 0.3.
			labelHeartEXPTips.text = string.Format("{0}/{1}", (int)_xp, GlobalMngr.GetInstance().restoreHeartEXP);
			iTween.PunchScale(labelHeartEXPTips.gameObject, Vector3.one * -0.99f, 1.5f);
			heartXpBar.value = _xp / GlobalMngr.GetInstance().restoreHeartEXP;
		}
	}
	
	public void SetHeartXpBarPosition()
	{
		int heart = DataMngr.GetInstance().playerInfo.heart;
		
		//Make sure valid value.
		heart = Mathf.Clamp(heart, 0, DataMngr.GetInstance().playerInfo.maxHearts - 1);
		
		// Filled hearts occupy slots 0 to heart-1, so Heart{heart} is the first empty slot: with 2
		// hearts of 5, the bar covers Heart2. At or above the maximum, the clamp picks the last
		// slot.
		Transform temParent = heartRef.transform.FindChild(string.Format("Heart{0}", heart));
		
		if(temParent != null)
		{
			heartXpBar.transform.position = temParent.position;
		}
	}
	
	public void SpawnCoinFlyToTarget(int _type, int _index, Vector3 _target, System.Action<int> _callback)
	{
		UISprite temCoin = null;
		// Index 0 or 1 picks a preview slot; any other index returns without calling the callback.
		if(_index == 0)
		{
			// A temporary copy of the preview sprite flies away, while the slot's own sprite stays
			// blank until UpdateNextCoin fills it again.
			temCoin = NGUITools.AddChild<UISprite>(nextCoin1.transform.parent.gameObject);
			temCoin.transform.localPosition = nextCoin1.transform.localPosition;
			temCoin.atlas = nextCoin1.atlas;
			temCoin.spriteName = nextCoin1.spriteName;
			nextCoin1.spriteName = string.Empty;
		}
		else if(_index == 1)
		{
			temCoin = NGUITools.AddChild<UISprite>(nextCoin1.transform.parent.gameObject);
			temCoin.transform.localPosition = nextCoin2.transform.localPosition;
			temCoin.atlas = nextCoin1.atlas;
			temCoin.spriteName = nextCoin2.spriteName;
			nextCoin2.spriteName = string.Empty;
		}
		else
		{
			temCoin = null;
		}
		
		if(temCoin == null)
		{
			return;
		}
		
		temCoin.width = 100;
		temCoin.height = 100;
		temCoin.color = GlobalMngr.GetInstance().GetElemColor(_type);
		temCoin.transform.localScale = Vector3.one;
		
		// The target is a world position, converted into the parent's local space for the tween.
		// After 0.35 s the callback gets the slot index and the copy is destroyed.
		TweenPosition tween = TweenPosition.Begin(temCoin.gameObject, 0.35f, temCoin.transform.parent.InverseTransformPoint(_target));
		tween.SetOnFinished(()=>
		{
			_callback(_index);
			
			Object.Destroy(temCoin.gameObject);
		});
	}
	
	
	void SetHeartStatus(int _heart)
	{
		// Checks five slots, Heart0 to Heart4. Slots at or past maxHearts are hidden, and the rest
		// show filled or empty: 3 hearts of 5 fill slots 0 to 2 and leave slots 3 and 4 empty.
		for(int i = 0; i < 5; i ++)
		{
			string temName = string.Format("Heart{0}", i);
			UISprite temSprite = heartRef.transform.FindChild(temName).GetComponent<UISprite>();
			
			if(i >= DataMngr.GetInstance().playerInfo.maxHearts)
			{
				NGUITools.SetActive(temSprite.gameObject, false);
			}
			else
			{
				NGUITools.SetActive(temSprite.gameObject, true);
				
				if(temSprite != null)
				{
					temSprite.spriteName = i < _heart ? "icon_heart" : "btn_heart_d";	
				}
			}
		}
	}
}
