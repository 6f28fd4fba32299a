/*
 * Shows a chosen country's mission before a match: a numbered title, up to sixteen element icons
 * for its path nodes, and a target, round count and time limit that depend on the normal or hard
 * toggle. Callers pass the CountryData through ShowDialogCountryInfo, which has to come first
 * since showing, toggling and entering all read it. Entering writes the country and hard flag to
 * Battle and switches to battle. With no hearts left, it instead offers an ad that grants one
 * heart and then starts the match, or a jump to the challenge dialog.
 */
using UnityEngine;
using System.Collections.Generic;

internal class UIDialogCountryInfo : MyUIWidget
{
	private enum DiffMode
	{
		None,
		Normal,
		Hard,
	}
	
	/// <summary>
	/// Wraps one icon slot of the grid, tinting its background with the element colour and naming
	/// its symbol sprite after the element index.
	/// </summary>
	private class GridItem
	{
		private GameObject item;
		private UISprite spriteItem;
		private UISprite spriteItemBg;
		
		public GridItem(GameObject _go)
		{
			item = _go;
			spriteItem = _go.transform.FindChild("Symbol").GetComponent<UISprite>();
			spriteItemBg = _go.transform.FindChild("Bg").GetComponent<UISprite>();
		}
		
		public void UpdateItem(int _type)
		{
			item.SetActive(true);
			spriteItem.spriteName = string.Format("Element{0}", _type);
			spriteItem.MakePixelPerfect();
			// Set after MakePixelPerfect so that the fixed 0.32 scale is what the icon ends up
			// with.
			spriteItem.transform.localScale = Vector3.one * 0.32f;
			spriteItemBg.color = GlobalMngr.GetInstance().GetElemColor(_type);
		}
		
		public void HideItem()
		{
			item.SetActive(false);
		}
	}
	
	private UIButton btnEnter;
	private UIButton btnExit;
	
	private UIToggle toggleNormal;
	private UIToggle toggleHard;
	
	private UILabel labelMissionInfo;
	private UILabel labelTitle;
	
	private DiffMode diffMode;
	private MissionStatus missionStatus;
	
	private GameObject containerElem;
	private UIGrid itemGrid;
	private List<GridItem> gridItems;
	
	private CountryData countryData;
	
	public UIDialogCountryInfo()
	{
	}
	
	public void ShowDialogCountryInfo(CountryData _countryData)
	{
		countryData = _countryData;
		ShowSelf();
	}
	
	protected override bool OnInit(GameObject parent)
	{
		if (!CreateByRes("UI/UIDialogCountryInfo", parent))
			return false;
		
		btnEnter = wgInstance.transform.FindChild("BtnEnter").GetComponent<UIButton>();
		EventDelegate.Set(btnEnter.onClick, OnClickBtnEnter);
		btnExit = wgInstance.transform.FindChild("BtnExit").GetComponent<UIButton>();
		EventDelegate.Set(btnExit.onClick, OnClickBtnExit);

		containerElem = wgInstance.transform.FindChild("ContainerElem").gameObject;
		itemGrid = containerElem.transform.FindChild("Grid").GetComponent<UIGrid>();
		gridItems = new List<GridItem>();
		// Slots are looked up as Item00 to Item15; the format adds the leading zero for the first
		// ten, e.g. i=3 gives Item03 and i=12 gives Item12.
		for (int i=0; i<16; ++i)
		{
			string format =  i < 10 ? "Item0{0}" : "Item{0}"; 
			GameObject go = itemGrid.transform.FindChild(string.Format(format,i)).gameObject;
			if (go != null)
				gridItems.Add(new GridItem(go));	
		}

		toggleNormal = wgInstance.transform.FindChild("DifficultyRef/ToggleGroup/ToggleNormal").GetComponent<UIToggle>();
		EventDelegate.Set(toggleNormal.onChange,OnClickToggle);
		toggleHard = wgInstance.transform.FindChild("DifficultyRef/ToggleGroup/ToggleHard").GetComponent<UIToggle>();
		EventDelegate.Set(toggleHard.onChange,OnClickToggle);
		labelMissionInfo = wgInstance.transform.FindChild("DifficultyRef/LabelMissionInfo").GetComponent<UILabel>();
		labelTitle = wgInstance.transform.FindChild("LabelTitle").GetComponent<UILabel>();
		
		return true;
	}
	
	// Event
	
	private void OnClickBtnEnter()
	{
		if (countryData == null)
		{
			Debug.LogError("countryData is null");
			return;
		}
		// These two checks match the ones OnClickToggle uses to disable the enter button, and each
		// refusal here shows its own tip.
		if (diffMode == DiffMode.Hard)
		{
			if(!DataMngr.GetInstance().CheckEasyModePassed())
			{
				UIManager.GetInstance().uiTips.ShowWithMsg(UIManager.GetInstance().myText.GetText("ui_tips_01"));
				return;
			}
			if( missionStatus == MissionStatus.Lock)
			{
				UIManager.GetInstance().uiTips.ShowWithMsg(UIManager.GetInstance().myText.GetText("ui_tips_10"));
				return;
			}
		}
		
		// Country and difficulty are stored before the heart check so that the ad path in
		// HandleToBattle starts the match with them already set.
		Battle.GetInstance().currentCountry = countryData;
		Battle.GetInstance().isHardMode = diffMode != DiffMode.Normal;
		
		if(DataMngr.GetInstance().playerInfo.heart == 0)
		{
			ShowObtainHeartDialog();
			return;
		}
		
		if (UIManager.GetInstance().uiWinEmbattle.IsOpen())
			UIManager.GetInstance().uiWinEmbattle.HideSelf();
		Battle.GetInstance().battleModeType = BattleModeType.Match;
		Game.GetInstance().ChangeState(GameStateEnum.Battle);
		HideSelf();
	}
	
	private void OnClickToggle()
	{
		 MyUtility.SetCommonButtonEnable(btnEnter);		
		if(UIToggle.current == toggleNormal && toggleNormal.value)		
		{
			diffMode = DiffMode.Normal;
		}
		else if(UIToggle.current == toggleHard && toggleHard.value)		
		{
			diffMode = DiffMode.Hard;
			if(!DataMngr.GetInstance().CheckEasyModePassed() || missionStatus == MissionStatus.Lock)
			{
				MyUtility.SetCommonButtonDisable(btnEnter);		
			}
		}
		SetMissionInfo();
		
	}
	
	private void SetMissionInfo()
	{
		string textFormat = UIManager.GetInstance().myText.GetText("ui_tips_16");
		// Normal mode targets order+3 in one round with limitTime, e.g. order 2 gives 5; hard mode
		// always targets 18 over 3 rounds with limitTimeHard.
		int target = diffMode == DiffMode.Hard ? 18 : countryData.order+3;
		int round  = diffMode == DiffMode.Hard ? 3 : 1;
		int time = diffMode == DiffMode.Hard ? countryData.limitTimeHard : countryData.limitTime ;
		labelMissionInfo.text = string.Format(textFormat, target, round, time);
	}
	
	private void OnClickBtnExit()
	{
		UIManager.GetInstance().uiWinEmbattle.HideSelf();
		HideSelf();
		// Leaving the dialog also returns the game to the home state unless it is already there.
		if(Game.GetInstance().currentStateType != GameStateEnum.Home)
		{
			Game.GetInstance().ChangeState(GameStateEnum.Home);
		}
	}
	
	// Life Cycle
	
	protected override void OnShowSelf()
	{
		UIManager.GetInstance().uiMask.ShowWithDepth(uiObj.GetComponent<UIPanel>().depth-1,null);
		missionStatus = DataMngr.GetInstance().GetMissionStatus(countryData.order);
		
		// A locked mission can only be shown once easy mode is passed; otherwise the dialog hides
		// itself right after the mask was shown, which also hides the mask.
		if(!DataMngr.GetInstance().CheckEasyModePassed() && missionStatus == MissionStatus.Lock)
		{
			Debug.LogError("CountryInfo dialog cannot show the lock mission info");
			HideSelf();
			return;
		}
		
		UpdateStatus();
		SetMissionInfo();
		
		// Setting a toggle runs OnClickToggle through onChange, which sets diffMode, enables or
		// disables the enter button and rewrites the mission text; hard is preselected whenever it
		// is playable.
		if(DataMngr.GetInstance().CheckEasyModePassed() && missionStatus != MissionStatus.Lock) 
		{
			toggleHard.value = true;
		}
		else
		{
			toggleNormal.value = true;
		}
		iTween.PunchScale(wgInstance,Vector3.one*0.15f,1.5f);
		AudioMngr.GetInstance().PlayCommonAudio("sound_coin_move");
	}
	
	private void UpdateStatus()
	{
		// The title shows the one-based order, so order 0 reads as 1 followed by a dot.
		labelTitle.text = string.Format("{0}.",countryData.order+1);
		
		List<CountryData> nodes = DataMngr.GetInstance().GetPathNodesByOrder(countryData.order);
		if (nodes != null && nodes.Count > 0 )
		{
			NGUITools.SetActive(itemGrid.gameObject,true);
			// Path nodes fill the slots front to back by taking and removing the list's first
			// entry; slots beyond the node count are hidden, and nodes beyond sixteen get no slot.
			for (int i=0; i<gridItems.Count; ++i)
			{
				if(nodes.Count > 0 )
				{
					gridItems[i].UpdateItem(nodes[0].rscIndex);
					nodes.RemoveAt(0);
				}
				else
				{
					gridItems[i].HideItem();
				}
			}	
		}
		else
		{
			NGUITools.SetActive(itemGrid.gameObject,false);
		}		
		
	}

	protected override void OnHideSelf() 
	{
		iTween.Stop(wgInstance);
		UIManager.GetInstance().uiMask.HideSelf();
	}

	protected override bool OnRefresh() 
	{ 
		return true;
	}

	protected override void OnFinish() 
	{ 
		
	}
	
	private void ShowObtainHeartDialog()
	{
		List<MsgStruct> msgStructs = new List<MsgStruct>();
		
		MsgStruct structView = new MsgStruct();
		structView.btnStr = UIManager.GetInstance().myText.GetText("btn_ads");
		structView.mCallBack = ViewAdsAction;
		
		MsgStruct structSkip = new MsgStruct();
		structSkip.btnStr = UIManager.GetInstance().myText.GetText("btn_skiptochallenge");
		structSkip.mCallBack = SkipToChallengeMode;
		
		msgStructs.Add(structView);
		msgStructs.Add(structSkip);
		UIManager.GetInstance().uiMsgBox.ShowWithStruct(UIManager.GetInstance().myText.GetText("ui_tips_06"), msgStructs);
	}
	
	private void ViewAdsAction()
	{
		// PlayAds reports back to HandleToBattle with whether the ad finished.
		MyAds.myAds.PlayAds(HandleToBattle);
	}

	private void HandleToBattle(bool _complete)
	{
		if(_complete)
		{
			Debug.Log("The ad was successfully shown.");
			// A finished ad grants one heart, then leaves the way a normal entry does: close this
			// dialog and any open embattle window and start a match.
			DataMngr.GetInstance().ChangePlayerHeart(1);
			HideSelf();
			if (UIManager.GetInstance().uiWinEmbattle.IsOpen())
				UIManager.GetInstance().uiWinEmbattle.HideSelf();
			Battle.GetInstance().battleModeType = BattleModeType.Match;
			Game.GetInstance().ChangeState(GameStateEnum.Battle);
		}
		else
		{
			Debug.LogError("The ad failed or skipped to be shown.");
			UIManager.GetInstance().uiMsgBox.ShowWithAction(UIManager.GetInstance().myText.GetText("ui_tips_22"), null);
		}
	}
	
	private void SkipToChallengeMode()
	{
		HideSelf();
		UIManager.GetInstance().uiDialogChallengeInfo.ShowSelf();
	}
}
