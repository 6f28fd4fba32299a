/*
 * Only loads the UIInputBlock prefab under its parent; showing, hiding, refreshing and finishing
 * add nothing of their own.
 */
using UnityEngine;

internal class UIInputBlock : MyUIWidget
{
	public UIInputBlock()
	{
	}
	
	protected override bool OnInit(GameObject parent)
	{
		if (!CreateByRes("UI/UIInputBlock", parent))
			return false;
		
		return true;
	}
	
	// Life Cycle
	
	protected override void OnShowSelf()
	{
		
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

}
