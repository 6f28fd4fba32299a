/*
 * A lazily created singleton that owns the UI root, its cameras and every widget built through
 * CreateWidget, plus two stacks of open windows and dialogs. InitUI has to run first: it finds the
 * scene objects, keeps them across scene loads, and creates the widget list, without which
 * CreateWidget returns null. Each widget property builds its widget on first access and caches it.
 * RefreshUI and FinishUI walk all created widgets, and the push, peek and pop methods track which
 * windows and dialogs are layered on top.
 */
using UnityEngine;
using System.Collections.Generic;

internal class UIManager
{		
	public MyText myText;
	
	public GameObject uiRoot; 
	public Camera  uiCamera;
	public Camera camBelow;
	public Camera camAbove;	
	
	/// <summary>
	/// Window and dialog stacks; the last node is the topmost layer.
	/// </summary>
	LinkedList<MyUIWidget> uiWinList = new LinkedList<MyUIWidget>();
	LinkedList<MyUIWidget> uiDialogList = new LinkedList<MyUIWidget>();
	/// <summary>
	/// Every widget created so far, in creation order; null until InitUI runs.
	/// </summary>
	LinkedList<MyUIWidget> widgets; 


	UIMask _uiMask;
	UILoadingDialog _uiLoading;
	UIMsgBox _uiMsgBox;
	UITips _uiTips;
	UIWinEmbattle _uiWinEmbattle;
	UIWinHome _uiWinHome;
	UIDialogBattleEnd _uiDialogBattleEnd;
	UIDialogCountryInfo _uiDialogCountryInfo;
	UIDialogChallengeInfo _uiDialogChallengeInfo;
	UIInputBlock _uiInputBlock;
	UIDialogTutorial _uiDialogTutorial;
	
	static UIManager instance;
	
	public UIManager()
	{
		myText = new MyText();
	}
	
	public static UIManager GetInstance()
	{
		if (instance == null)
			instance = new UIManager();
		
		return instance;
	}

	/// <summary>
	/// A null result from CreateWidget is not cached, so the next access tries to create the widget
	/// again.
	/// </summary>
	public UIMask uiMask{ get { return _uiMask!=null? _uiMask: _uiMask= CreateWidget<UIMask>(uiRoot, MyUIType.Mask);}}		
	/// <summary>
	/// The loading dialog is the only one created without the UI root as parent.
	/// </summary>
	public UILoadingDialog uiLoading{ get { return _uiLoading!=null? _uiLoading: _uiLoading= CreateWidget<UILoadingDialog>(MyUIType.Dialog);}}	
	public UIMsgBox uiMsgBox{ get { return _uiMsgBox!=null? _uiMsgBox: _uiMsgBox= CreateWidget<UIMsgBox>(uiRoot, MyUIType.Dialog);}}		
	public UITips uiTips{ get { return _uiTips!=null? _uiTips: _uiTips= CreateWidget<UITips>(uiRoot, MyUIType.Tips);}}	
	public UIWinEmbattle uiWinEmbattle{ get { return _uiWinEmbattle!=null? _uiWinEmbattle: _uiWinEmbattle= CreateWidget<UIWinEmbattle>(uiRoot, MyUIType.Win);}}		
	public UIWinHome uiWinHome{ get { return _uiWinHome!=null? _uiWinHome: _uiWinHome= CreateWidget<UIWinHome>(uiRoot, MyUIType.Win);}}			
	public UIDialogBattleEnd uiBattleEnd{ get { return _uiDialogBattleEnd!=null? _uiDialogBattleEnd: _uiDialogBattleEnd= CreateWidget<UIDialogBattleEnd>(uiRoot, MyUIType.Dialog);}}		
	public UIDialogCountryInfo uiDialogCountryInfo{ get { return _uiDialogCountryInfo!=null? _uiDialogCountryInfo: _uiDialogCountryInfo= CreateWidget<UIDialogCountryInfo>(uiRoot, MyUIType.Dialog);}}
	public UIDialogChallengeInfo uiDialogChallengeInfo{ get { return _uiDialogChallengeInfo!=null? _uiDialogChallengeInfo: _uiDialogChallengeInfo= CreateWidget<UIDialogChallengeInfo>(uiRoot, MyUIType.Dialog);}}
	public UIInputBlock uiInputBlock{ get { return _uiInputBlock!=null? _uiInputBlock: _uiInputBlock= CreateWidget<UIInputBlock>(uiRoot, MyUIType.InputBlock);}}
	public UIDialogTutorial uiDialogTutorial{ get { return _uiDialogTutorial!=null? _uiDialogTutorial: _uiDialogTutorial= CreateWidget<UIDialogTutorial>(uiRoot, MyUIType.Dialog);}}

	public void InitUI()
	{
		widgets = new LinkedList<MyUIWidget> ();
		uiRoot = GameObject.Find("UIRoot");
		uiCamera = uiRoot.GetComponentInChildren<Camera>();
		AudioMngr.GetInstance().SetBgAudioSource(uiCamera.GetComponent<AudioSource>());
		AudioMngr.GetInstance().SetCommonSoundContainer(GameObject.Find("CommonAudioSource"));
		GameObject.DontDestroyOnLoad(uiRoot);
		camAbove = GameObject.Find("CamAbove").GetComponent<Camera>();
		GameObject.DontDestroyOnLoad(camAbove);
		camBelow = GameObject.Find("CamBelow").GetComponent<Camera>();
		GameObject.DontDestroyOnLoad(camBelow);
	}
	
	public void RefreshUI()
	{	
		// Next is read before Refresh runs, so the walk does not rely on the current node still
		// being linked afterwards.
		LinkedListNode<MyUIWidget> node = widgets.First;
		LinkedListNode<MyUIWidget> nextNode;
		while (node != null)
		{
			MyUIWidget widget = node.Value;
			nextNode = node.Next;
			widget.Refresh();
			node = nextNode;
		}
	}
	
	public void FinishUI()
	{
		if (widgets == null)
			return;
		
		foreach (MyUIWidget widget in widgets)
		{
			widget.Finish();
		}
		// Only the window stack is cleared here, together with the widget list.
		if( uiWinList != null)
		{
			uiWinList.Clear();
		}
		widgets.Clear();
	}
	
	public void PushLayer(MyUIWidget ui)
	{
		uiWinList.AddLast(ui);
    }

    public MyUIWidget PeekLayer()
	{
		if (uiWinList.Last != null)
		{
			return uiWinList.Last.Value;
		}
        return null;
    }

	public void PushDialogLayer(MyUIWidget ui)
	{
		uiDialogList.AddLast(ui);
    }

	public MyUIWidget PeekDialogLayer()
	{
        if (uiDialogList.Last != null)
		{
			return uiDialogList.Last.Value;
		}
        return null;
    }

	/// <summary>
	/// Removes the given dialog and every dialog pushed after it: with A, B, C on the stack,
	/// popping B leaves only A. If the dialog is not on the stack, the first loop ends at null and
	/// nothing is removed.
	/// </summary>
	public void PopDialogLayer(MyUIWidget ui)
	{
		LinkedListNode<MyUIWidget> node = uiDialogList.Last;
		while(node != null)
        {
            if (node.Value == ui)
                break;
            node = node.Previous;
        }

        while (node != null)
		{
			LinkedListNode<MyUIWidget> n = node;
			node = node.Next;
			uiDialogList.Remove(n);
		}
	}
	
    /// <summary>
    /// True when the widget is anywhere on the window stack, searched from the top down.
    /// </summary>
    public bool IsLayerValid(MyUIWidget ui)
    {
		LinkedListNode<MyUIWidget> node = uiWinList.Last;
        while (node != null)
        {
            if (node.Value == ui)
                break;

            node = node.Previous;
        }

        return node != null;
    }

	/// <summary>
	/// Applies the same cut as PopDialogLayer to the window stack: the widget and everything above
	/// it are removed.
	/// </summary>
	public void PopLayer(MyUIWidget ui)
	{
		LinkedListNode<MyUIWidget> node = uiWinList.Last;
		while (node != null)
		{
			if (node.Value == ui)
				break;
			node = node.Previous;
		}
		
		while (node != null)
		{
			LinkedListNode<MyUIWidget> n = node;
			node = node.Next;
			uiWinList.Remove(n);
		}
	}
	
	public T CreateWidget<T>(MyUIType _type) where T : MyUIWidget, new()
	{
		return CreateWidget<T>(null, _type);
	}

	public T CreateWidget<T>(GameObject parent ,MyUIType _type) where  T : MyUIWidget, new()
	{
		if (widgets == null)
		{
			return null;
		}

		T e = new T();	
		// If Init fails, the new widget is dropped and never added to the list.
		if (!e.Init(parent,_type))
		{
			return null;
		}
		
		widgets.AddLast(e);
		
		return e;
	}
}
