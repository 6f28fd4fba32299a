/*
 * Base class for NGUI windows, dialogs, masks and input blockers. Subclasses build their prefab in
 * OnInit, usually through CreateByRes. ShowSelf builds the prefab lazily, activates it and,
 * depending on widget type, maintains UIManager's window or dialog stack and the panel depth.
 * HideSelf undoes the stack bookkeeping and deactivates the object, while ClearRes destroys it so
 * the next ShowSelf rebuilds it. Init must run first: it registers the widget as a DataMngr
 * observer and stores the parent used for creation.
 */
using UnityEngine;
using System;

abstract class MyUIWidget : Observer
{
    #region 定义UI层级
    /// <summary>
    /// Base depth values for each UI tier; dialogs start at 200 and input blockers at 500.
    /// </summary>
    public static int UI_LAYER_WINDOW = 0;
    public static int UI_LAYER_BELOW_DIALOG = 100;
    public static int UI_LAYER_DIALOG = 200;
    public static int UI_LAYER_BELOW_TIPS = 300;
    public static int UI_LAYER_TIPS = 400;
    public static int UI_LAYER_INPUTBLOCK = 500;
    #endregion

    /// <summary>
    /// Null until the first LoadRes, and null again after ClearRes.
    /// </summary>
    protected GameObject wgInstance;

    public GameObject mParent;

    public MyUIType mUIType;
    /// <summary>
    /// When set, dialogs scale in and out, and deactivation is left to the hide tween's finish
    /// callback instead of HideSelf.
    /// </summary>
    public bool playAnim = false;

    public GameObject uiObj
    {
        get { return wgInstance; }
    }

    public bool Init(GameObject _obj, MyUIType _type)
    {
        DataMngr.GetInstance().RegisterObserver(this);
        mParent = _obj;
        mUIType = _type;
        return true;
    }

    //显示自身
    public void ShowSelf()
    {
        // LoadRes does nothing once the object is built, so repeated shows reuse the same object.
        LoadRes();
        NGUITools.SetActive(wgInstance, true);

        // Opening a window hides whichever window is on top and pushes this one. Showing a window
        // that is already on top returns early and skips OnShowSelf.
        if (mUIType == MyUIType.Win)
        {
            MyUIWidget curw = UIManager.GetInstance().PeekLayer();
            if (curw != null)
            {
                //如果已经打开，return
                if (curw == this)
                {
                    return;
                }
                //否则先隐藏
                curw.HideSelf();
            }
            //弹出层级
            UIManager.GetInstance().PushLayer(this);
        }
        else if (mUIType == MyUIType.Dialog)
        {
            // SetPanelDepth adds to each panel's depth, so the offset subtracts this root panel's
            // current depth. For example, a top dialog at 210 and an own root at 0 give an offset
            // of 210+10−0 = 220, placing this dialog ten above the top one.
            MyUIWidget w = UIManager.GetInstance().PeekDialogLayer();
            if (w != null)
            {
                //保证对话框在列表中最上面
                int depth = w.uiObj.GetComponent<UIPanel>().depth;
                SetPanelDepth(depth + 10 - uiObj.GetComponent<UIPanel>().depth);
            }
            else
            {
                SetPanelDepth(UI_LAYER_DIALOG + 10 - uiObj.GetComponent<UIPanel>().depth);
            }
            //弹出层级
            UIManager.GetInstance().PushDialogLayer(this);

            if (playAnim)
            {
                // Starts at 1% scale so the show tween grows the dialog to full size.
                wgInstance.transform.localScale = Vector3.one * 0.01f;
                PlayDialogShowAnim();
            }
        }
        else if (mUIType == MyUIType.InputBlock)
        {
            // Adds UI_LAYER_INPUTBLOCK (500) to the depth of every panel in the blocker.
            SetPanelDepth(UI_LAYER_INPUTBLOCK);
        }
        //其他事件
        OnShowSelf();
    }

    //加载资源
    public bool LoadRes()
    {
        bool res = true;
        //如果没有加载，先加载
        if (null != wgInstance)
        {
            return true;
        }
        // OnInit is expected to assign wgInstance, as CreateByRes does; localisation then runs
        // over the labels under it.
        res = OnInit(mParent);

        MyUtility.SetLabelLocalization(wgInstance.transform);

        return res;
    }

    //清除资源
    public void ClearRes()
    {
        // Deactivates before OnFinish, so subclass cleanup runs on an inactive object. It then
        // destroys the object and clears the reference so LoadRes rebuilds it.
        if (wgInstance != null)
        {
            NGUITools.SetActive(wgInstance, false);
            OnFinish();
            UnityEngine.Object.Destroy(wgInstance);
            wgInstance = null;
        }
    }

    //隐藏自身
    public void HideSelf()
    {
        //如果没加载，则当前肯定没显示
        if (null == wgInstance)
        {
            ClearRes();
            return;
        }

        // Only a window that UIManager reports as valid in its stack is popped. The window left on
        // top is then shown again, so closing a window reveals the one beneath it.
        if (mUIType == MyUIType.Win)
        {
            //查看是否是当前窗口
            if (UIManager.GetInstance().IsLayerValid(this))
            {
                UIManager.GetInstance().PopLayer(this);
                MyUIWidget curw = UIManager.GetInstance().PeekLayer();
                if (curw != null)
                {
                    curw.ShowSelf();
                }
            }
        }
        else if (mUIType == MyUIType.Dialog)
        {
            //弹出层级
            UIManager.GetInstance().PopDialogLayer(this);

            if (playAnim)
            {
                PlayDialogHideAnim();
            }
        }
        else if (mUIType == MyUIType.Mask)
        {
            // A mask subclass can return true from BeginHideSelf to take over hiding; OnHideSelf
            // and deactivation are then skipped.
            if (BeginHideSelf())
                return;
        }

        //其他事件
        OnHideSelf();

        // With playAnim set, deactivation is left to the hide tween's finish callback.
        if (!playAnim)
        {
            wgInstance.SetActive(false);
        }
    }

    //刷新界面
    public bool Refresh()
    {
        // A widget that is closed or unbuilt reports success without refreshing, so observers can
        // call Refresh at any time.
        if (!IsOpen())
        {
            return true;
        }
        return OnRefresh();
    }

    /// <summary>
    /// Destroys the instance and drops the parent; Init is needed again before the next show.
    /// </summary>
    public void Finish()
    {
        ClearRes();
        mParent = null;
    }
    #region selfFunc

    //子类虚函数
    protected abstract bool OnInit(GameObject parent);
    protected abstract void OnFinish();
    protected abstract bool OnRefresh();

    protected bool CreateByRes(string resPath, GameObject parent)
    {
        wgInstance = CreateChildByRes(resPath, parent);

        if (wgInstance == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns null if the resource is missing or is not a GameObject. Local position, rotation and
    /// scale are saved before reparenting and restored afterwards, because setting the parent keeps
    /// the world pose and would otherwise change them.
    /// </summary>
    public static GameObject CreateChildByRes(string resPath, GameObject parentObj)
    {
        UnityEngine.Object o = Resources.Load(resPath);
        GameObject childObj = null;
        if (o != null)
        {
            childObj = UnityEngine.Object.Instantiate(o) as GameObject;
        }

        if (childObj == null)
        {
            return null;
        }
        if (null != parentObj)
        {
            Transform trans = childObj.GetComponent<Transform>();

            Vector3 localpos = trans.localPosition;
            Quaternion localrot = trans.localRotation;
            Vector3 localsca = trans.localScale;

            trans.parent = parentObj.GetComponent<Transform>();
            trans.localPosition = localpos;
            trans.localRotation = localrot;
            trans.localScale = localsca;
        }
        return childObj;
    }

    /// <summary>
    /// Offsets rather than sets the depth: every child panel's depth grows by depth_, so their
    /// relative spacing is kept.
    /// </summary>
    public void SetPanelDepth(int depth_)
    {
        if (null != wgInstance)
        {
            UIPanel[] panels = wgInstance.GetComponentsInChildren<UIPanel>();
            if (panels == null)
            {
                return;
            }
            foreach (UIPanel p in panels)
            {
                p.depth += depth_;
            }
        }
    }

    /// <summary>
    /// True only when the object is built and active.
    /// </summary>
    public bool IsOpen()
    {
        if (null == wgInstance)
        {
            return false;
        }
        if (!NGUITools.GetActive(wgInstance))
        {
            return false;
        }
        return true;
    }

    #endregion

    public void PlayDialogShowAnim()
    {
        // Five-second TweenScale from the current scale to full size.
        TweenScale.Begin(wgInstance, 5.0f, Vector3.one);
    }
    public void PlayDialogHideAnim()
    {
        // Deactivation waits until the shrink tween finishes.
        TweenScale tw = TweenScale.Begin(wgInstance, 5.0f, Vector3.one * 0.01f);
        tw.SetOnFinished(()=> 
        {
            wgInstance.SetActive(false);
        });
    }

    protected virtual bool BeginHideSelf()
    {
        return false;
    }

    protected virtual void OnHideSelf()
    {

    }

    protected virtual void OnShowSelf()
    {

    }
}
