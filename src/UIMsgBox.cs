/*
 * Shows a modal message with up to four choice buttons. Each button is wrapped by a MsgData that
 * keeps its MsgStruct and runs its callback when clicked. ShowWithStruct stores the text and
 * choices and calls ShowSelf, whose OnShowSelf lays the buttons out centred and raises the shared
 * mask. ShowWithAction is the one-button confirm shortcut. Clicking a choice or the exit button
 * hides the box, and OnHideSelf then hides the mask too.
 */
using UnityEngine;
using System.Collections.Generic;

public class MsgData
{
	
	public UIButton mBtn;
	MsgStruct mMsgData;
	
	UILabel labelName;
	
	public MsgData(UIButton _btn)
	{
		mBtn = _btn;
		EventDelegate.Set(mBtn.onClick, OnClickBtn);
		labelName = mBtn.transform.FindChild("label_content").GetComponent<UILabel>();
	}
	
	public void ActiveWidget(MsgStruct _data)
	{
		mMsgData = _data;
		
		mBtn.gameObject.SetActive(true);
		
		labelName.text = mMsgData.btnStr;
	}
	
	public void InactiveWidget()
	{
		mBtn.gameObject.SetActive(false);
	}
	
	void OnClickBtn()
	{
		// The box is hidden before the callback runs, so the callback can open the box again with
		// new choices without it being hidden afterwards.
		UIManager.GetInstance().uiMsgBox.HideSelf();
		// A choice closes the box, so its exit callback goes too, before the choice may set a new one.
		UIManager.GetInstance().uiMsgBox.exitCallback = null;
		if(mMsgData.mCallBack != null)
		{
			mMsgData.mCallBack();
		}
	}
}

internal class UIMsgBox : MyUIWidget
{
	UILabel labelMsg;
	UIWidget mGrid;
	
	List<MsgStruct> mMsgStructList = new List<MsgStruct>();
	List<MsgData> mMsgDataList = new List<MsgData>();
	
	string mMsg;
	
	UIButton btnExit;
	public EventDelegate.Callback exitCallback;
	
	protected override bool OnInit(GameObject parent)
	{
		if( !CreateByRes("UI/UIMsgBox", parent) )
		{
			return false;
		}
		
		labelMsg = wgInstance.transform.FindChild("ContentScrollView/label_msg").GetComponent<UILabel>();
		mGrid = wgInstance.transform.FindChild("Container/layer_btn").GetComponent<UIWidget>();
		
		mMsgDataList = new List<MsgData>();
		// Wraps the four buttons btn01 to btn04; choices past the fourth are never shown.
		for(int i = 1; i < 5; i++)
		{
			string tem = string.Format("btn0{0}", i);
			mMsgDataList.Add(new MsgData(mGrid.transform.FindChild(tem).GetComponent<UIButton>()));
		}
		
		btnExit = wgInstance.transform.FindChild("BtnExit").GetComponent<UIButton>();
		EventDelegate.Set(btnExit.onClick, OnClickBtnExit);
		
		return true;
	}
	
	public void ShowWithAction(string _msg, EventDelegate.Callback _fun = null)
	{
		MsgStruct tem = new MsgStruct();
		List<MsgStruct> temList = new List<MsgStruct>();
		
		tem.btnStr = UIManager.GetInstance().myText.GetText("btn_confirm");
		tem.mCallBack = _fun;
		
		temList.Add(tem);
		
		ShowWithStruct(_msg, temList);
	}
	
	public void ShowWithStruct(string _msg, List<MsgStruct> _msgStruct)
	{
		mMsg = _msg;
		mMsgStructList = _msgStruct;
		ShowSelf();
	}
	
	protected override void OnShowSelf()
	{
		labelMsg.text = mMsg;
		
		// Spacing shrinks as buttons are added, and the grid shifts left by half the row width to
		// centre it. Two choices give spacing 290 and grid x -145, so the buttons sit at -145 and
		// 145. One choice gives spacing 300 and grid x 0.
		float temPosX = 260 + 10 * (4 - (mMsgStructList.Count - 1));
		
		mGrid.transform.localPosition = new Vector3(temPosX * (mMsgStructList.Count - 1) / -2f,0,0);
		for(int i = 0; i < mMsgDataList.Count; i++)
		{
			if(i < mMsgStructList.Count)
			{
				mMsgDataList[i].mBtn.transform.localPosition = new Vector3(i * temPosX,0,0);
				mMsgDataList[i].ActiveWidget(mMsgStructList[i]);
			}
			else
			{
				mMsgDataList[i].InactiveWidget();
			}
		}
		
		UIManager.GetInstance().uiMask.ShowWithDepth(UI_LAYER_BELOW_TIPS);
		
		AudioMngr.GetInstance().PlayCommonAudio("sound_coin_move");
	}
	
	protected override void OnHideSelf()
	{
		UIManager.GetInstance().uiMask.HideSelf();
	}
	
	protected override bool OnRefresh()
	{
		return true;
	}
	
	protected override void OnFinish()
	{
		
	}
	
	void OnClickBtnExit()
	{
		HideSelf();
		
		if(exitCallback != null)
		{
			// The callback is cleared after it runs, so each callback that is set fires at most
			// once.
			exitCallback();
			exitCallback = null;
		}
	}
	
}
