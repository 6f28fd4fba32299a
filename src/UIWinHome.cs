/*
 * Runs the home screen: a circle of map nodes, one per country, that the player turns by dragging
 * to choose a level, plus the heart row, coin label and challenge, ads and help buttons. OnInit
 * loads the widget and wires its inputs; OnShowSelf subscribes to heart, passed-level and coin
 * updates and turns the circle to the level after the last one passed, and OnHideSelf drops those
 * subscriptions. OnRefresh scrolls the background, scales nodes by their angle from the top and
 * keeps the arrow on the focused node. SetCameraPosWithNode changes the selected country and the
 * circle rotation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

class UIWinHome : MyUIWidget
{
    private UILabel labelCoin;
    private UILabel labelPowerTips;
    private UIButton btnChallenge;
    private UIButton btnAds;
    private UIButton btnHelp;
    private GameObject heartRef;
    private CountryData countryData;
    private List<MapNode> mapNodes;
    private GameObject circle;
    private UIWidget dragTrigger;
    private UITexture bg;
    /// <summary>
    /// Background scroll speed in UV units per second; a quick swipe in DragEnd flips it between
    /// 0.02 and -0.02.
    /// </summary>
    private float RotationPerSecond = -0.02f;
    private bool _rotate = true;
    private float uvX;
    private UILabel labelChapter;
    private UIPanel panelLogo;
    private UI2DSprite logo;
    private GameObject arrowContainer;
    private UISprite arrow;
    private UISprite arrowTutorial;
    /// <summary>
    /// Node the arrow points at, set on show to the next level to play; dragging does not change
    /// it.
    /// </summary>
    private MapNode focusMapNode;
    private SquareLine pathLine;
    public UIToggle toggleRecord;
    //拖动circle
    private float dragStartTime;
    /// <summary>
    /// Touch time and position at drag start, used by DragEnd to tell a swipe of 0.3 s or less from
    /// a slow drag.
    /// </summary>
    private Vector2 dragStartPoint;
    protected override bool OnInit(GameObject parent)
    {
        // Everything below reads children of wgInstance, so a failed load stops here with false.
        if (!CreateByRes("UI/UIWinHome", parent))
        {
            return false;
        }
        labelCoin = wgInstance.transform.FindChild("CoinRef/LabelCoin").GetComponent<UILabel>();
        heartRef = wgInstance.transform.FindChild("HeartRef").gameObject;
        btnChallenge = wgInstance.transform.FindChild("BtnChallenge").GetComponent<UIButton>();
        EventDelegate.Set(btnChallenge.onClick, OnClickBtnChallenge);
        btnAds = wgInstance.transform.FindChild("BtnAds").GetComponent<UIButton>();
        EventDelegate.Set(btnAds.onClick, OnClickBtnAds);
        btnHelp = wgInstance.transform.FindChild("BtnHelp").GetComponent<UIButton>();
        EventDelegate.Set(btnHelp.onClick, OnClickBtnHelp);
        arrowTutorial = btnHelp.transform.FindChild("Arrow").GetComponent<UISprite>();
        labelPowerTips = wgInstance.transform.FindChild("LabelPowerTips").GetComponent<UILabel>();

        circle = wgInstance.transform.FindChild("Circle").gameObject;
        dragTrigger = wgInstance.transform.FindChild("DragTrigger").GetComponent<UIWidget>();

        bg = wgInstance.transform.FindChild("PanelBg/Bg").GetComponent<UITexture>();

        labelChapter = wgInstance.transform.FindChild("LabelChapter").GetComponent<UILabel>();
        panelLogo = wgInstance.transform.FindChild("PanelLogo").GetComponent<UIPanel>();
        SystemLanguage language = ComManager.GetSystemLanguage();
        // Any of the three Chinese system languages picks the Chinese logo; every other language
        // gets the English one.
        string path = language == SystemLanguage.Chinese || language == SystemLanguage.ChineseSimplified || language == SystemLanguage.ChineseTraditional ? "Img/LogoCN" : "Img/LogoEN";
        panelLogo.clipTexture = Resources.Load(path) as Texture2D;
        logo = wgInstance.transform.FindChild("PanelLogo/Logo").GetComponent<UI2DSprite>();

        NGUITools.SetActive(labelChapter.gameObject, false);
        UIEventListener.Get(dragTrigger.gameObject).onDragStart = this.DragStart;
        UIEventListener.Get(dragTrigger.gameObject).onDrag = this.Drag;
        UIEventListener.Get(dragTrigger.gameObject).onDragEnd = this.DragEnd;

        arrowContainer = wgInstance.transform.FindChild("Circle/ArrowContainer").gameObject;
        arrow = arrowContainer.transform.FindChild("Arrow").GetComponent<UISprite>();
        mapNodes = new List<MapNode>();
        foreach (var item in DataMngr.GetInstance().allCountryData)
        {
            MapNode tNode = new MapNode(item.Value, circle);
            mapNodes.Add(tNode);
        }

        toggleRecord = wgInstance.transform.FindChild("ToggleRecord").GetComponent<UIToggle>();
        NGUITools.SetActive(toggleRecord.gameObject, false);
        return true;
    }
    void OnClickBtnChallenge()
    {
        UIManager.GetInstance().uiDialogChallengeInfo.ShowSelf();
    }
    void OnClickBtnAds()
    {
        UIManager.GetInstance().uiMsgBox.ShowWithAction(UIManager.GetInstance().myText.GetText("ui_tips_11"), ViewAdsAction);
    }
    void OnClickBtnHelp()
    {
        if (DataMngr.GetInstance().firstTime)
        {
            DataMngr.GetInstance().firstTime = false;
        }
        Battle.GetInstance().battleModeType = BattleModeType.Optimum;
        Game.GetInstance().ChangeState(GameStateEnum.Battle);
        

    }
    public void UpdateCoin(int _coin)
    {
        // The argument is ignored; the label always shows the coin count stored in player info.
        labelCoin.text = DataMngr.GetInstance().playerInfo.coin.ToString();
    }
    public CountryData GetFocusCountryData()
    {
        return countryData;
    }
    //收到了增加生命的消息
    void ReceiveChangeHeart(object eventParam, Subject subject)
    {
        int newHeart = (int)eventParam;
        SetHeartStatus(newHeart);
    }
    void  ReceivePassedLevel(object eventParam, Subject subject)
    {
        int passedLevelIndex = (int)eventParam;
        UnlockNewCountry(passedLevelIndex);
    }
    void SetHeartStatus(int _heart)
    {
        NGUITools.SetActive(labelPowerTips.gameObject, false);
        // The ads button is shown whenever the heart count differs from the maximum.
        NGUITools.SetActive(btnAds.gameObject, _heart != DataMngr.GetInstance().playerInfo.maxHearts);
        // Five heart sprites exist; slots at or above maxHearts are hidden, and the rest show full
        // for indices below _heart. With maxHearts 5 and _heart 3, Heart0 to Heart2 are full and
        // Heart3 and Heart4 empty.
        for (int i = 0; i < 5; i++)
        {
            string name = string.Format("Heart{0}", i);
            UISprite sp = heartRef.transform.FindChild(name).GetComponent<UISprite>();

            if (i >= DataMngr.GetInstance().playerInfo.maxHearts)
            {
                NGUITools.SetActive(sp.gameObject, false);
            }
            else
            {
                NGUITools.SetActive(sp.gameObject, true);

                if (sp != null)
                {
                    sp.spriteName = i < _heart ? "icon_heart" : "btn_heart_d";
                }
            }
        }
    }
    protected override void OnShowSelf()
    {
        // These registrations, and the coin subscription below, are undone in OnHideSelf.
        this.RegisterEvent((int)UIMsgEnum.PLAYER_HEART, this.ReceiveChangeHeart);
        this.RegisterEvent((int)UIMsgEnum.PASSED_LEVEL, this.ReceivePassedLevel);
        NGUITools.SetActive(arrowTutorial.gameObject, DataMngr.GetInstance().firstTime);
        SetHeartStatus(DataMngr.GetInstance().playerInfo.heart);
        DataMngr.GetInstance().ChangePlayerHeart(0);
        labelCoin.text = "0";
        Game.GetInstance().observerCoin += UpdateCoin;
        UpdateCoin(0);
        
        mapNodes.ForEach(s=> s.SetPathStatus());

        int nextLevel = 0;
        // Once easy mode is cleared the hard arrow is shown and the next level follows hardPassed;
        // otherwise it follows normalPassed.
        if (DataMngr.GetInstance().CheckEasyModePassed())
        {
            arrow.spriteName = "icon_arrow_hard";
            nextLevel = DataMngr.GetInstance().playerInfo.hardPassed + 1;
        }
        else
        {
            arrow.spriteName = "icon_arrow";
            nextLevel = DataMngr.GetInstance().playerInfo.normalPassed + 1;
        }
        // Keeps the target inside the country orders; with 16 countries and normalPassed 15, level
        // 16 clamps to 15.
        nextLevel = Mathf.Clamp(nextLevel, 0, DataMngr.GetInstance().allCountryData.Count-1);
        focusMapNode = FindMapNode(nextLevel);
        SetCameraPosWithNode(focusMapNode);
        toggleRecord.value = false;
        DrawPathLine();
        
    }
    protected override void OnHideSelf()
    {
        focusMapNode = null;
        Game.GetInstance().observerCoin -= UpdateCoin;
        this.UnregisterEvent((int)UIMsgEnum.PLAYER_HEART, this.ReceiveChangeHeart);
        this.UnregisterEvent((int)UIMsgEnum.PASSED_LEVEL, this.ReceivePassedLevel);
    }
    protected override bool OnRefresh()
    {
        if (_rotate)
        {
            // At 0.02 per second uvX reaches 1 after 50 seconds and resets to 0; only that upper
            // bound is reset.
            uvX += Time.deltaTime * RotationPerSecond;
            if (uvX >= 1f)
            {
                uvX = 0f;
            }
            bg.uvRect = new Rect(uvX, 0f, 1f, 1f);
        }
        //用点乘代替cos值
        if (mapNodes != null && mapNodes.Count > 0 && UIManager.GetInstance().uiCamera != null)
        {
            for (int i = 0; i < mapNodes.Count; i++)
            {
                // The dot of the unit direction from circle centre to node with world up is the
                // cosine of the node's angle from the top: 1 at the top, 0 at the sides, -1 at the
                // bottom.
                float dot = Vector3.Dot ( Vector3.Normalize(mapNodes[i].node.transform.position - circle.transform.position) , Vector3.up);
                mapNodes[i].SetScale(dot);
            }
        }

        //跳转箭头的位置
        if (focusMapNode != null)
        {
            // The arrow's world target is mapped into the container parent's local space so
            // localPosition can be set, and the node's local rotation is copied so the arrow leans
            // with it.
            Vector3 worldPos = focusMapNode.GetVerticalOffset();
            Vector3 result = arrowContainer.transform.parent.InverseTransformPoint(worldPos);
            arrowContainer.transform.localRotation = focusMapNode.node.transform.localRotation;
            arrowContainer.transform.localPosition = result;
        }

        return true;
    }
    protected override void OnFinish()
    {

    }
    void ViewAdsAction()
    {
        MyAds.myAds.PlayAds(HandleViewAdsResult);
    }
    /// <summary>
    /// A completed view plays the heart animation; a skipped or failed view only shows a message.
    /// </summary>
    void HandleViewAdsResult(bool _complete)
    {
        if (_complete)
        {
            Debug.Log("The ad was successfully shown.");
            PlayHeartAnim();
        }
        else
        {
            Debug.LogError("The ad failed or skipped to be shown.");
            UIManager.GetInstance().uiMsgBox.ShowWithAction(UIManager.GetInstance().myText.GetText("ui_tips_22"));
        }
    }
    public void PlayHeartAnim()
    {
        for (int i = 0; i < 5; i++)
        {
            HeartFlyAnim(i);
        }
    }
    void HeartFlyAnim(int _index)
    {
        // Each flying heart is a throwaway sprite under the ads button's parent, drawn with the
        // button's atlas and a random tilt of 0 to 299 degrees.
        UISprite _copy = NGUITools.AddChild<UISprite>(btnAds.transform.parent.gameObject);
        _copy.atlas = btnAds.GetComponent<UISprite>().atlas;
        _copy.spriteName = "icon_heart_gage";
        _copy.MakePixelPerfect();
        _copy.color = Color.white;
        _copy.depth = 15;
        _copy.transform.localScale = Vector3.one;
        _copy.transform.position = btnAds.transform.position;
        _copy.transform.localEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(0, 300));

        // Each copy flies to heartRef in 0.5 s after a delay of 0.1 s per index, so copy 4 starts
        // at 0.4 s and lands at 0.9 s.
        TweenTransform tween = TweenTransform.Begin(_copy.gameObject, 0.5f, heartRef.transform);
        tween.delay = 0.1f * _index;
        tween.SetOnFinished(() =>
        {
            // Only the last copy adds a heart, so the five sprites together grant one.
            if (_index >= 4)
            {
                DataMngr.GetInstance().ChangePlayerHeart(1);
            }
            UnityEngine.Object.Destroy(_copy.gameObject);
        });
    }

    public void DragStart(GameObject _go)
    {
        dragStartTime = Time.timeSinceLevelLoad;
        dragStartPoint = UICamera.currentTouch.pos;
    }

    public void Drag(GameObject _go, Vector2 _delta)
    {
        float degreeMax = 0f;
        // During the first 0.3 s each step's x is clamped to 2% of the screen width; with a
        // 1000-pixel width a 50-pixel step becomes 20.
        if (Time.timeSinceLevelLoad - dragStartTime <= 0.3f)
        {
            degreeMax = 0.02f;
            _delta.x = Mathf.Clamp(_delta.x, -1 * degreeMax * Screen.width, degreeMax * Screen.width);
        }
        // Horizontal motion turns the circle about its forward axis by -100 degrees per screen
        // width, so the 20-pixel step above turns it -2 degrees.
        circle.transform.Rotate(circle.transform.forward * _delta.x / Screen.width * -100f, Space.World);
    }
    public void DragEnd(GameObject _go)
    {
        MapNode lastNode = null;
        // A drag of 0.3 s or less is a swipe that steps one country; a longer drag snaps to the
        // node nearest the top.
        if (Time.timeSinceLevelLoad - dragStartTime <= 0.3f)
        {
            MoveDir dir = MoveDir.none;
            Vector2 dragEndPoint = UICamera.currentTouch.pos;
            Vector2 dragDistance = dragEndPoint - dragStartPoint;
            dir = dragDistance.x > 0 ? MoveDir.right : MoveDir.left;

            int index = 0;
            if (dir == MoveDir.left)
            {
                // Left moves to the next order and right to the previous, and each also sets the
                // background scroll direction; zero horizontal distance counts as left.
                index = countryData.order + 1;
                RotationPerSecond = 0.02f;
            }
            else
            {
                index = countryData.order - 1;
                RotationPerSecond = -0.02f;
            }
            // Orders wrap around: stepping back from 0 lands on the last country, and stepping
            // past the last lands on 0.
            if (index < 0)
            {
                index = DataMngr.GetInstance().allCountryData.Count - 1;
            }
            if (index >= DataMngr.GetInstance().allCountryData.Count)
            {
                index = 0;
            }
            lastNode = FindMapNode(index);
        }
        else
        {
            lastNode = FindNearestNode();
        }

        SetCameraPosWithNode(lastNode);
    }
    private MapNode FindNearestNode()
    {
        int nodeIndex = 0;

        for (int i = 0; i < mapNodes.Count; i++)
        {
            // Nodes below the circle centre are skipped; among the rest the highest wins, and if
            // none is above the centre node 0 is returned.
            if (mapNodes[i].node.transform.position.y < circle.transform.position.y)
            {
                continue;
            }

            if (mapNodes[i].node.transform.position.y > mapNodes[nodeIndex].node.transform.position.y)
            {
                nodeIndex = i;
            }
        }

        return mapNodes[nodeIndex];
    }
    public void UnlockNewCountry(int _index)
    {
        FindMapNode(_index).SetPathStatus();
    }
    void DrawPathLine()
    {
        // The line is taken once and drawn again on each show.
        if (pathLine == null)
        {
            pathLine = Game.GetInstance().linePool.New();
        }
        pathLine.ChangeParent(circle);

        pathLine.SetLineRenderQueue(3000);

        // Builds a closed circle of radius 1000 at z -1: 128 points 2.8125 degrees apart, starting
        // at the top (0, 1000) and going clockwise, with the 129th point repeating the first to
        // close the loop.
        int EDGE = 128;
        Vector3[] pos = new Vector3[EDGE + 1];
        for (int i = 0; i < EDGE; i++)
        {
            float x = Mathf.Sin(360f * i / EDGE * Mathf.Deg2Rad) * 1000f;
            float y = Mathf.Cos(360f * i / EDGE * Mathf.Deg2Rad) * 1000f;
            pos[i] = new Vector3(x, y, -1f);
        }
        pos[EDGE] = pos[0];

        pathLine.DrawLine(pos);
    }
    public void SetCameraPosWithNode(MapNode _node, bool _doAction = false)
    {
        if (_node == null)
        {
            Debug.LogError("========>>Last Node is null");
            return;
        }
        AudioMngr.GetInstance().PlayCommonAudio("sound_coin_move");
        mapNodes.ForEach(s => s.SetFrameStatus(_node.countryData.order));
        
        // DragEnd steps from this countryData, and GetFocusCountryData returns it.
        countryData = _node.countryData;
        labelChapter.text = string.Format("{0}.", countryData.order + 1);
        Hashtable param = new Hashtable();
        // Each order step is 22.5 degrees about z, so 16 steps make a full turn; order 4 rotates
        // to 90 degrees over 0.4 s.
        param.Add("rotation", Vector3.forward * _node.countryData.order * 22.5f);
        param.Add("time", 0.4f);
		// Only with _doAction does iTween call WinHomeMoveCamEnd on Main's game object, passing
		// the node, when the turn ends.
		if (_doAction) {
			param.Add("oncomplete", "WinHomeMoveCamEnd");
            param.Add("oncompleteparams", _node);
            param.Add("oncompletetarget", Main.instance.gameObject);
		}
		iTween.RotateTo(circle, param);
        
        SeasonsMngr.instance.SetSolidColor(GlobalMngr.GetInstance().GetSeasonColor(countryData.season));
        SeasonsMngr.instance.SetSeason(countryData.season);
    }

    /// <summary>
    /// 查找Index的node
    /// </summary>
    MapNode FindMapNode(int _order)
    {
        // Linear search by country order; null when the list is missing or no order matches.
        if (mapNodes == null)
        {
            return null;
        }
        for (int i = 0; i < mapNodes.Count; i++)
        {
            if (mapNodes[i].countryData.order == _order)
            {
                return mapNodes[i];
            }
        }
        return null;
    }
}
