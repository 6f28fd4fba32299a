/*
 * Draws a tutorial overlay: a highlight bar plus a looping finger sprite that acts out a swipe at
 * a given world position. The bar fades in and out continuously from init onward. SetMarkPos
 * rebuilds the finger's path and direction each time a new swipe is shown.
 */
using UnityEngine;

internal class UIDialogTutorial : MyUIWidget
{
	private TweenPosition tpFinger;
	
	private UISprite mark;
	private UISprite finger;
	
	public UIDialogTutorial()
	{
	}
	
	protected override bool OnInit(GameObject parent)
	{
		if (!CreateByRes("UI/UIDialogTutorial", parent))
			return false;
			
		mark = wgInstance.transform.FindChild("Mark").GetComponent<UISprite>();
		finger = wgInstance.transform.FindChild("Finger").GetComponent<UISprite>();
		tpFinger = finger.GetComponent<TweenPosition>();

		TweenAlpha ta = TweenAlpha.Begin(mark.gameObject,0.5f,0f);	
		ta.style = UITweener.Style.PingPong;

		return true;
	}
	
	public void SetMarkPos(Vector3 _pos, MoveDir _dir)
	{
		// The world position is turned into the widget's local space, which both the mark position
		// and the tween endpoints use.
		Vector3 targetPos = wgInstance.transform.InverseTransformPoint(_pos);
		
		Vector3 start = Vector3.zero;
		Vector3 end = Vector3.zero;
		// Horizontal swipes get a 760x160 bar and a path 200 units to each side. Vertical ones get
		// the same bar turned upright and a path from 200 above to 200 below.
		if (_dir == MoveDir.left || _dir == MoveDir.right)
		{
			mark.width = 760;
			mark.height = 160;
			start = new Vector3(targetPos.x - 200, targetPos.y, 0);
			end = new Vector3(targetPos.x + 200, targetPos.y, 0);
		}
		else
		{
			mark.height = 760;
			mark.width = 160;
			start = new Vector3(targetPos.x, targetPos.y+200, 0);
			end = new Vector3(targetPos.x, targetPos.y-200, 0);
		}
		
		if(_dir == MoveDir.left)
		{
			finger.spriteName = "Swipe_Left";
			// From and to are swapped per direction so the finger moves the way the sprite names,
			// e.g. a left swipe at local x 100 runs from 300 to -100.
			tpFinger.from = end;
			tpFinger.to = start;
		}
		else if(_dir == MoveDir.right)
		{
			finger.spriteName = "Swipe_Right";
			tpFinger.from = start;
			tpFinger.to = end;
		}
		else if(_dir == MoveDir.up)
		{
			finger.spriteName = "Swipe_Up";
			tpFinger.from = end;
			tpFinger.to = start;
		}
		else if(_dir == MoveDir.down)
		{
			finger.spriteName = "Swipe_Down";
			tpFinger.from = start;
			tpFinger.to = end;
		}
		
		mark.transform.localPosition = targetPos;
		finger.transform.localPosition = tpFinger.from;

		tpFinger.style = UITweener.Style.Loop;
		tpFinger.delay = 0;
		tpFinger.ResetToBeginning();
		tpFinger.PlayForward();
	}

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
