/*
 * A loading overlay with a full-screen background and a message label. ShowWithMsg sets the text;
 * hiding restores the default loading text, so a plain show displays that again.
 */
using UnityEngine;

/*
 * 加载菊花提示
 */
internal class UILoadingDialog : MyUIWidget
{
	UISprite spBg;
	UILabel labelMsg;
	
	string mMsg;
	
	public UILoadingDialog()
	{
		mMsg = "loading...";
	}
		
	public void ShowWithMsg(string _msg)
	{		
		mMsg = _msg;
		ShowSelf();
	}	
	
	protected override bool OnInit(GameObject parent)
	{		
		if (!CreateByRes("UI/ui_loading", parent))
			return false;
		
		spBg = wgInstance.transform.FindChild("sp_bg").GetComponent<UISprite>();
		labelMsg = wgInstance.transform.FindChild("label_msg").GetComponent<UILabel>();
		// Sized once at init to the screen in pixels.
		spBg.width = Screen.width;
		spBg.height = Screen.height;

		return true;
	}
	
	protected override void OnShowSelf()
	{
		labelMsg.text = mMsg;
	}
	
	protected override void OnHideSelf() 
	{	
		mMsg = "loading...";
	}

	protected override bool OnRefresh() 
	{ 
		return true;
	}

	protected override void OnFinish() 
	{ 
		
	}
	
	// Event functions
	void OnClickBtnCancel()
	{
		HideSelf();
	}
}
