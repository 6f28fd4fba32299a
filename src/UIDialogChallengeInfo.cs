/*
 * Lets the player trade coins for a survival battle. A slider sets a price and a time limit. The
 * enter button charges the coins, stores the time and survive mode on the Battle singleton, and
 * switches the game to its battle state. Showing the dialog places the shared mask just beneath it
 * and resets the slider; hiding stops the punch tween and hides the mask.
 */
using UnityEngine;

internal class UIDialogChallengeInfo : MyUIWidget
{
	private UIButton btnEnter;
	private UIButton btnExit;
	private UISlider sliderConsume;
	private UILabel labelTime;
	private UILabel labelCoin;
	
	/// <summary>
	/// Survival seconds later written to Battle.surviveTime; 0 comes only from the slider's top
	/// position and is shown with the ui_tips_18 text instead of a number.
	/// </summary>
	private int time;
	private int coinConsume;
	
	public UIDialogChallengeInfo()
	{
	}
	
	protected override bool OnInit(GameObject parent)
	{
		if (!CreateByRes("UI/UIDialogChallengeInfo", parent))
			return false;
		
		btnEnter = wgInstance.transform.FindChild("BtnEnter").GetComponent<UIButton>();
		MyUtility.SetCommonButtonEnable(btnEnter);
		EventDelegate.Set(btnEnter.onClick, OnClickBtnEnter);
		
		btnExit = wgInstance.transform.FindChild("BtnExit").GetComponent<UIButton>();
		EventDelegate.Set(btnExit.onClick, OnClickBtnExit);
		
		sliderConsume = wgInstance.transform.FindChild("SliderConsume").GetComponent<UISlider>();
		EventDelegate.Set(sliderConsume.onChange, OnSliderChange);
		
		labelTime = wgInstance.transform.FindChild("SliderConsume/Thumb/LabelTime").GetComponent<UILabel>();
		labelCoin = wgInstance.transform.FindChild("LabelCoin").GetComponent<UILabel>();
		
		return true;
	}
	
	// Event
	private void OnClickBtnEnter()
	{
		// The price is whatever the last slider change computed; if the player cannot afford it, a
		// tip is shown and nothing is charged or changed.
		if(DataMngr.GetInstance().playerInfo.coin < coinConsume)
		{
			UIManager.GetInstance().uiTips.ShowWithMsg(UIManager.GetInstance().myText.GetText("ui_tips_07"));
			return;
		}
		Game.GetInstance().ChangeCoin(-coinConsume, true);
		Battle.GetInstance().surviveTime = time;
		Battle.GetInstance().battleModeType = BattleModeType.Survive;
		Game.GetInstance().ChangeState(GameStateEnum.Battle);
		HideSelf();
	}
	
	private void OnClickBtnExit()
	{
		UIManager.GetInstance().uiWinEmbattle.HideSelf();
		HideSelf();
	}
	
	private void OnSliderChange()
	{
		float value = sliderConsume.value;
		if( value == 1)
		{
			coinConsume = 1000;
			time = 0;
		}
		else
		{
			// Below the top, price and time grow linearly from 100 coins and 90 seconds at 0. For
			// example, 0.5 gives (int)(400*0.75)=300 coins and (int)(360*0.75)=270 seconds, while
			// exactly 1 jumps to 1000 coins with time 0.
			coinConsume = (int)(400 * (value + 0.25f));
			time = (int)(360 * (value + 0.25f));
		}
		
		labelCoin.text = coinConsume.ToString();
		labelTime.text = time == 0 ? UIManager.GetInstance().myText.GetText("ui_tips_18") : string.Format("{0}s",time);
	}

	// Life Cycle
	
	protected override void OnShowSelf()
	{
		UIManager.GetInstance().uiMask.ShowWithDepth(uiObj.GetComponent<UIPanel>().depth-1,null);
		sliderConsume.value = 0;
		iTween.PunchScale(wgInstance,Vector3.one*0.15f,1.5f);
		AudioMngr.GetInstance().PlayCommonAudio("sound_coin_move");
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

}
