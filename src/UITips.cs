/*
 * Pops up a short tip that scales in from 0.05 to full size over 0.1 s, waits 1 s, scales back
 * down and then hides itself. The text is either passed in as is or looked up in the text table by
 * key. Each step of the animation starts the next one from its onFinished list.
 */
using UnityEngine;

internal class UITips : MyUIWidget
{
	
	UIPanel mPanel;
	UILabel labelTips;
	UISprite spBg;
	
	string mMsg;
	
	TweenScale mTweenScale;
	
	GameObject layerContent;
	
	public void ShowWithMsg(string _msg)
	{
		mMsg = _msg;
		
		ShowSelf();
	}
	
	public void ShowWithKey(string _key)
	{
		mMsg = UIManager.GetInstance().myText.GetText(_key);
		
		ShowSelf();
	}
	
	protected override bool OnInit(GameObject parent)
	{
		if( !CreateByRes("UI/UITips", parent) )
		{
			return false;
		}
		
		SetPanelDepth(UI_LAYER_TIPS);
		
		mPanel = wgInstance.GetComponent<UIPanel>();
		
		layerContent = wgInstance.transform.FindChild("layer_content").gameObject;
		
		spBg = layerContent.transform.FindChild("sp_bg").GetComponent<UISprite>();
		labelTips = layerContent.transform.FindChild("label_tips").GetComponent<UILabel>();
		
		return true;
	}
	
	protected override void OnShowSelf()
	{
		// Resetting the scale makes every show start small, even if an earlier one was cut short.
		layerContent.transform.localScale = Vector3.one * 0.05f;
		labelTips.text = mMsg;
		
		StartShow();
	}
	
	protected override void OnHideSelf()
	{
		
	}
	
	protected override bool OnRefresh()
	{
		return true;
	}
	
	protected override void OnFinish()
	{
		
	}
	
	void StartShow()
	{
		mTweenScale = TweenScale.Begin(layerContent, .1f, Vector3.one);
		mTweenScale.delay = 0;
		// Clearing first leaves only the next step's handler attached.
		mTweenScale.onFinished.Clear();
		EventDelegate.Add(mTweenScale.onFinished, StartHide);
	}
	
	void StartHide()
	{
		mTweenScale = TweenScale.Begin(layerContent, .1f, Vector3.one * .05f);
		mTweenScale.delay = 1f;
		mTweenScale.onFinished.Clear();
		EventDelegate.Add(mTweenScale.onFinished, HideSelf);
	}
}
