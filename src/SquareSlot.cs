/*
 * One background cell of the grid and the source of drag input. Init builds the prefab under
 * squareRoot and hooks drag events on its Trigger child. InitData places and names the cell in a
 * checkerboard shade. The Target type shows a symbol with a coloured backing that reacts to
 * whether a tile is on it. At the end of a drag the overall displacement picks a direction, which
 * is passed with this slot to the current battle mode's DragEnd.
 */
using UnityEngine;

public class SquareSlot
{
    public int row;
    public int col;

    /// <summary>
    /// Value the cell asks for when slotType is Target; reset to 0 on Recall.
    /// </summary>
    public int targetValue;
    public int slotType;

    public GameObject slotGo;

    private UISprite symbol;
    private UISprite symbolBg;
    private UISprite slotBg;
    private UIWidget trigger;

    /// <summary>
    /// Touch position at drag start, used in OnDragEnd to find the overall displacement.
    /// </summary>
    private Vector2 dragStartPoint;
    private MoveDir moveDir;

    public void Init()
    {
        slotGo = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/SquareSlot"));
        slotGo.transform.parent = Battle.GetInstance().squareRoot.transform;
        slotGo.transform.localScale = Vector3.one;

        slotBg = slotGo.transform.FindChild("SlotBg").GetComponent<UISprite>();
        symbolBg = slotGo.transform.FindChild("SymbolBg").GetComponent<UISprite>();
        symbol = slotGo.transform.FindChild("Symbol").GetComponent<UISprite>();
        symbol.spriteName = string.Empty;
        symbol.color = Color.white;
        symbolBg.color = new Color(0.65f, 0.65f, 0.65f, 1.0f);

        trigger = slotGo.transform.FindChild("Trigger").GetComponent<UIWidget>();
        UIEventListener.Get(trigger.gameObject).onDragStart = this.OnDragStart;
        UIEventListener.Get(trigger.gameObject).onDrag = this.OnDrag;
        UIEventListener.Get(trigger.gameObject).onDragEnd = this.OnDragEnd;

        slotGo.SetActive(false);
    }

    public void Recall()
    {
        targetValue = 0;
        slotType = SlotType.None;

        slotGo.SetActive(false);
    }

    public void InitData(int _row, int _col)
    {
        row = _row;
        col = _col;

        this.slotGo.SetActive(true);

        slotGo.name = string.Format("Slot_{0}_{1}", row, col);
        slotGo.transform.localPosition = new Vector3(col * Constant.Cell_WIDTH, row * Constant.Cell_WIDTH * -1, 0);

        this.SetSlotType(SlotType.None);

        // Checkerboard shading: cells where row plus col is even get alpha 0.9, odd ones 0.8. For
        // example (0,0) gets 0.9 and (0,1) gets 0.8.
        if (row % 2 == 0)
        {
            slotBg.alpha = col % 2 == 0 ? 0.9f : 0.8f;           
        }
        else
        {
            slotBg.alpha = col % 2 == 0 ? 0.8f : 0.9f;           
        }
    }

    /// <summary>
    /// Only Target shows a symbol, named Element plus the value, with its backing at full alpha.
    /// None and Help hide both.
    /// </summary>
    public void SetSlotType(int _type, int _value = 0)
    {
        targetValue = _value;
        slotType = _type;

        if (_type == SlotType.None)
        {
            symbol.spriteName = string.Empty;
        }
        else if (_type == SlotType.Target)
        {
            symbol.spriteName = string.Format("Element{0}", targetValue);
        }
        else if (_type == SlotType.Help)
        {
            symbol.spriteName = string.Empty;
        }

        symbolBg.alpha = slotType == SlotType.Target ? 1 : 0;
        symbol.MarkAsChanged();
    }

    /// <summary>
    /// Only Target cells change: the symbol shows on a grey circle.
    /// </summary>
    public void SetStatusWithNoBullet()
    {
        if (slotType != SlotType.Target)
        {
            return;
        }

        NGUITools.SetActive(symbol.gameObject, true);

        symbolBg.spriteName = "CircleBg";
        symbolBg.color = new Color(0.65f, 0.65f, 0.65f, 1.0f);
    }

    /// <summary>
    /// Only Target cells change: the symbol hides and the backing takes the element colour on a
    /// match, or grey otherwise.
    /// </summary>
    public void SetStatusWithBulletIn(bool _isMatch)
    {
        if (slotType != SlotType.Target)
        {
            return;
        }

        NGUITools.SetActive(symbol.gameObject, false);

        symbolBg.color = _isMatch ? GlobalMngr.GetInstance().GetElemColor(targetValue) : new Color(0.65f, 0.65f, 0.65f, 1.0f);
    }

    /// <summary>
    /// Axis chosen from the first drag delta and cleared when the drag ends.
    /// </summary>
    MoveDir _dir;

    void OnDragStart(GameObject _go)
    {
        dragStartPoint = UICamera.currentTouch.pos;
    }

    void OnDrag(GameObject _go, Vector2 _delta)
    {     
        if(_dir == MoveDir.none)
        {
            if (Mathf.Abs(_delta.x) > Mathf.Abs(_delta.y))
            {
                _dir = (_delta.x > 0) ? MoveDir.right : MoveDir.left;

            }
            else
            {
                // Screen y grows upward while rows grow downward, so a positive delta y is up.
                _dir = (_delta.y > 0) ? MoveDir.up : MoveDir.down;
            }
        }
    }

    /// <summary>
    /// The direction comes from the full drag rather than the first delta. The larger axis wins,
    /// and a tie counts as vertical. A displacement of (30, -10) gives right, and (10, 10) gives
    /// up.
    /// </summary>
    void OnDragEnd(GameObject _go)
    {
        _dir = MoveDir.none;
        Vector2 _dragEndPoint = UICamera.currentTouch.pos;
        Vector2 _dragSubValue = _dragEndPoint - dragStartPoint;
        if (Mathf.Abs(_dragSubValue.x) > Mathf.Abs(_dragSubValue.y))
        {
            moveDir = (_dragSubValue.x > 0) ? MoveDir.right : MoveDir.left;

        }
        else
        {
            // Screen y grows upward, so a positive y displacement is treated as up, as in OnDrag.
            moveDir = (_dragSubValue.y > 0) ? MoveDir.up : MoveDir.down;
        }

        // The battle mode reads this slot's row or column to decide which line moves.
        Battle.GetInstance().battleMode.DragEnd(this, moveDir);
    }
}
