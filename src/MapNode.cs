/*
 * One clickable level node on the home map. The constructor places the prefab on a ring around its
 * parent by level order and wires clicks and drags to the home window; SetPathStatus styles it
 * from DataMngr progress. A click on an unfocused node only moves the camera to it; a click on the
 * focused node opens its info dialog unless it is locked.
 */
using UnityEngine;

public class MapNode {

    public CountryData countryData;    // 国家数据
    public GameObject node;     // 结点

    private UIButton btnMapNode;    // 结点按钮
    private UISprite symbol;    // 符号
    private UISprite bg;    // 背景
    private UISprite frame; // 边框
    private MissionStatus missionStatus; // 关卡状态

    // 构造函数
    public MapNode(CountryData _data, GameObject _parent) {
        this.countryData = _data;

        GameObject _node = Object.Instantiate(Resources.Load("Prefabs/MapNode")) as GameObject;
        _node.transform.parent = _parent.transform;
        _node.transform.localScale = Vector3.one * 0.3f;
        // Placed 1000 units above the parent, then turned around the parent's forward axis by 22.5
        // degrees per order: order 4 sits a quarter turn round, and 16 orders make a full circle.
        _node.transform.localPosition = new Vector3(0, 1000f, 0);
        _node.transform.RotateAround(_parent.transform.position, _parent.transform.forward, -22.5f * countryData.order);
        _node.name = string.Format("MapNode{0}", _data.order);
        this.node = _node;

        this.btnMapNode = _node.GetComponent<UIButton>();
        EventDelegate.Set(this.btnMapNode.onClick, OnClickBtnMapNode);
        // Drag events go to the home window, so dragging on a node still drags the map.
        UIEventListener.Get(this.btnMapNode.gameObject).onDragStart = UIManager.GetInstance().uiWinHome.DragStart;
        UIEventListener.Get(this.btnMapNode.gameObject).onDrag = UIManager.GetInstance().uiWinHome.Drag;
        UIEventListener.Get(this.btnMapNode.gameObject).onDragEnd = UIManager.GetInstance().uiWinHome.DragEnd;

        this.symbol = _node.transform.FindChild("Symbol").GetComponent<UISprite>();
        this.symbol.spriteName = _data.element;

        this.bg = _node.transform.FindChild("Bg0").GetComponent<UISprite>();

        this.frame = _node.transform.FindChild("Frame").GetComponent<UISprite>();
    }

    // 设置节点状态
    public void SetPathStatus() {
        missionStatus = DataMngr.GetInstance().GetMissionStatus(countryData.order);
        if (DataMngr.GetInstance().IsCountryPassed(countryData.order)) {
            bg.color = GlobalMngr.GetInstance().GetElemColor(countryData.rscIndex);
            symbol.spriteName = countryData.element;
            if (DataMngr.GetInstance().CheckEasyModePassed() && countryData.order == DataMngr.GetInstance().playerInfo.hardPassed + 1) {
                symbol.color = Color.white;
            }
            else {
                symbol.color = Color.white;
            }
        }
        else if (countryData.order == DataMngr.GetInstance().playerInfo.normalPassed + 1) {
            bg.color = GlobalMngr.GetInstance().GetElemColor(countryData.rscIndex);
            symbol.spriteName = countryData.element;
            symbol.color = Color.white;
        }
        else {
            bg.color = Color.white;
            symbol.spriteName = "icon_lock_dim";
            symbol.color = Color.white;
        }
        symbol.MakePixelPerfect();
        // The lock icon keeps its pixel-perfect size; element symbols are shrunk to 0.6.
        symbol.transform.localScale = symbol.spriteName == "icon_lock_dim" ? Vector3.one : Vector3.one * 0.6f;
    }

    // 设置节点大小
    public void SetScale(float _scale) {
        if(_scale <0) {
            _scale = Mathf.Abs(_scale);
        }
        // Maps the input to a scale: 1 gives 1.2, 0.5 gives 0, and -1 is first turned into 1.
        node.transform.localScale = Vector3.one * (_scale * 2 - 1) * 1.2f;
    }

    // 设置节点外框
    public void SetFrameStatus(int _focusOrder) {
        NGUITools.SetActive(this.frame.gameObject, countryData.order == _focusOrder);
    }

    // 获取节点的上方位置
    public Vector3 GetVerticalOffset() {
        // Takes the point half the symbol height, times the node's y scale, above the node's local
        // origin and returns it in world space.
        Vector3 offset = this.node.transform.TransformPoint(new Vector3(0, this.symbol.height * this.node.transform.localScale.y / 2f, 0));
        return offset;
    }

    // 按键对已经聚焦的节点
    private void OnClickBtnMapNode() {
        if (countryData.order != UIManager.GetInstance().uiWinHome.GetFocusCountryData().order) {
            UIManager.GetInstance().uiWinHome.SetCameraPosWithNode(this, false);
            return;
        }

        OnClickAction();
    }

    public void OnClickAction() {
        // Locks apply only before easy mode is finished; afterwards every node opens the dialog.
        if (!DataMngr.GetInstance().CheckEasyModePassed() && missionStatus == MissionStatus.Lock) {
            UIManager.GetInstance().uiTips.ShowWithMsg(UIManager.GetInstance().myText.GetText("ui_tips_02"));
            return;
        }

        UIManager.GetInstance().uiDialogCountryInfo.ShowDialogCountryInfo(countryData);
    }
}
