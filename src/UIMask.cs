/*
 * A full-screen, tap-catching mask placed one depth below the current top dialog, with an optional
 * callback on tap. When asked to hide while a non-tutorial dialog is still on the dialog stack, it
 * moves under that dialog and makes a tap hide it instead.
 */
using UnityEngine;

internal class UIMask : MyUIWidget
{	
	EventDelegate.Callback mMaskCallBack;
	
	
	public int mDepth; 
	
	UIPanel mPanel;
	UIEventTrigger btnMask;
	
	public UIMask()
	{
	}
	
	public void ShowWithDepth(int _depth,EventDelegate.Callback _callBack = null)
	{
		MyUIWidget topDialog = UIManager.GetInstance().PeekDialogLayer();
		if(topDialog != null )
		{
			// E.g. a top dialog panel at depth 20 puts the mask at 19; with no dialog open it goes
			// just below UI_LAYER_DIALOG.
			mDepth = topDialog.uiObj.GetComponent<UIPanel>().depth-1;
		}	
		else
		{
			mDepth = MyUIWidget.UI_LAYER_DIALOG-1;
		}
		mMaskCallBack = _callBack;
		ShowSelf();
	}
	
	void OnClickBtnMask()
	{
		if (mMaskCallBack != null)
			mMaskCallBack();
	}	

	protected override bool OnInit(GameObject parent)
	{		
		if (!CreateByRes("UI/ui_mask", parent))
			return false;
		mPanel= wgInstance.GetComponent<UIPanel>();
		btnMask = wgInstance.transform.FindChild("sp_bg").GetComponent<UIEventTrigger>();
		UISprite spBg = btnMask.GetComponent<UISprite>();
		spBg.width = Screen.width;
		spBg.height = Screen.height;
		EventDelegate.Add(btnMask.onClick, OnClickBtnMask);
		return true;
	}
	
	protected override void OnShowSelf()
	{
		// 显示MASK前提需要是  设置了depth
		wgInstance.GetComponent<UIPanel>().depth = mDepth;
	}
	
	protected override bool BeginHideSelf() 
	{	
		MyUIWidget topDialog = UIManager.GetInstance().PeekDialogLayer();
		if(topDialog != null && !(topDialog is UIDialogTutorial))
		{
			mDepth = topDialog.uiObj.GetComponent<UIPanel>().depth-1;
			mMaskCallBack = topDialog.HideSelf;		
			ShowSelf();
			return true;
		}
		else 
			return false;	
	}
	
	protected override void OnHideSelf() 
	{	
		mMaskCallBack = null;
		// Clears the tap action and depth, so the next show has to set both again.
		mPanel.depth = 0;
	}

	protected override bool OnRefresh() 
	{ 
		return true;
	}

	protected override void OnFinish() 
	{ 
		
	}
}
