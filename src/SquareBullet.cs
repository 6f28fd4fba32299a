/*
 * One tile on the board: a pooled prefab with a symbol and background sprite placed under
 * squareRoot. Setting a value or moving it tweens the tile to (col * width, -row * width). Moves
 * wrap around the edges of the battle mode's grid. ObtainBullet plays a match effect, grants
 * hearts or coins, and sends five coin or heart sprites to a UI target. The last one to land calls
 * back so the owner can return the tile to its pool.
 */
using UnityEngine;
using System;

public class SquareBullet
{
    private GameObject bullet;

    private UISprite symbol;
    private UISprite bg;

    public int value;
    public int row;
    public int col;
    public bool isVisible;

    private Action<SquareBullet> animCallBack;
    private GameObject flyTarget;

    /// <summary>
    /// Creates the prefab once, hidden under squareRoot; later use happens through SetValue and
    /// Recall.
    /// </summary>
    public void Init()
    {
        bullet = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/SquareBullet"));
        bullet.transform.parent = Battle.GetInstance().squareRoot.transform;
        bullet.transform.localScale = Vector3.one;

        symbol = bullet.transform.FindChild("Symbol").GetComponent<UISprite>();
        symbol.spriteName = string.Empty;
        bg = bullet.transform.FindChild("Bg").GetComponent<UISprite>();
        bullet.SetActive(false);
    }

    public void Recall()
    {
        bullet.transform.localScale = Vector3.one;

        symbol.color = Color.white;
        bullet.SetActive(false);
    }

    /// <summary>
    /// Shows the tile, stores its cell and value, picks its sprite, colours it for the current
    /// mode, tweens it to its cell in 0.25 seconds and gives it a punch.
    /// </summary>
    public void SetValue(int _row, int _col, int _value)
    {
        this.SetBulletStatus(true);

        row = _row;
        col = _col;
        value = _value;

        // Negative values show the help sprite; others use the sprite named Element followed by
        // the value.
        symbol.spriteName = value < 0 ? "help" : string.Format("Element{0}", value);
        
        // Survive mode shows a coloured background with a white symbol. Other modes hide the
        // background and tint the symbol.
        if (Battle.GetInstance().battleMode is BattleModeSurvive)
        {
            NGUITools.SetActive(bg.gameObject, true);
            bg.color = GlobalMngr.GetInstance().GetElemColor(value);
            symbol.color = Color.white;
        }
        else
        {
            NGUITools.SetActive(bg.gameObject, false);
            symbol.color = GlobalMngr.GetInstance().GetElemColor(value);
        }

        Vector3 targetPos = new Vector3(col * Constant.Cell_WIDTH, row * Constant.Cell_WIDTH * -1, 0);
        TweenPosition.Begin(bullet, 0.25f, targetPos);

        this.PunchScale();
    }

    /// <summary>
    /// Same data as SetValue, but the tile stays hidden and is placed at its cell at once, with no
    /// tween or punch; ShowBullet reveals it later.
    /// </summary>
    public void SetValueMute(int _row, int _col, int _value)
    {
        this.SetBulletStatus(false);

        row = _row;
        col = _col;
        value = _value;

        symbol.spriteName = value < 0 ? "help" : string.Format("Element{0}", value);

        Vector3 targetPos = new Vector3(col * Constant.Cell_WIDTH, row * Constant.Cell_WIDTH * -1, 0);
        bullet.transform.localPosition = targetPos;
    }

    public void ShowBullet()
    {
        this.SetBulletStatus(true);
        this.PunchScale();
    }

    public void SetBulletStatus(bool _isVisible)
    {
        isVisible = _isVisible;
        bullet.SetActive(isVisible);
    }

    /// <summary>
    /// Hidden tiles are left as they are. Only Match and Optimum modes turn the symbol white on
    /// selection; other modes keep it white.
    /// </summary>
    public void SetSelectStatus(bool _isSelect)
    {
        if (!isVisible)
        {
            return;
        }

        Color targetColor = GlobalMngr.GetInstance().GetElemColor(value);
        if (Battle.GetInstance().battleMode is BattleModeMatch || Battle.GetInstance().battleMode is BattleModeOptimum)
        {
            symbol.color = _isSelect ? Color.white : targetColor;
        }
        else
        {
            symbol.color = Color.white;
        }
    }

    /// <summary>
    /// Places the tile at its cell without a tween, so the later SetValue tween starts where it
    /// already is.
    /// </summary>
    public void SetInitPosition(int _row, int _col)
    {
        Vector3 targetPos = new Vector3(_col * Constant.Cell_WIDTH, _row * Constant.Cell_WIDTH * -1, 0);
        bullet.transform.localPosition = targetPos;
    }

    public void MoveLeft()
    {
        // Wraps left from column 0 to the last column. With maxCol 5, col 0 becomes 4 and col 3
        // becomes 2. The other moves wrap the same way on their own edges.
        col = (col - 1 < 0) ? Battle.GetInstance().battleMode.maxCol - 1 : col - 1;
        this.SetValue(row, col, value);
    }

    public void MoveRight()
    {
        col = (col + 1 >= Battle.GetInstance().battleMode.maxCol) ? 0 : col + 1;
        this.SetValue(row, col, value);
    }

    public void MoveUp()
    {
        row = (row - 1 < 0) ? Battle.GetInstance().battleMode.maxRow - 1 : row - 1;
        this.SetValue(row, col, value);
    }

    public void MoveDown()
    {
        row = (row + 1 >= Battle.GetInstance().battleMode.maxRow) ? 0 : row + 1;
        this.SetValue(row, col, value);
    }

    public void ObtainBullet(Action<SquareBullet> _callBack)
    {
        // Stops the punch tween and snaps the tile to its cell so the match effect and flying
        // sprites start from the cell.
        iTween.Stop(bullet);
        Vector3 targetPos = new Vector3(col * Constant.Cell_WIDTH, row * Constant.Cell_WIDTH * -1, 0);
        bullet.transform.localPosition = targetPos;

        this.PlayMatchEffect();
        
        bullet.SetActive(false);

        GameObject target = null;
                
        // While hearts are below the maximum, cleared tiles feed the heart bar, adding heart
        // progress in survive mode. Otherwise they add coins and fly to the coin counter.
        if (DataMngr.GetInstance().playerInfo.heart < DataMngr.GetInstance().playerInfo.maxHearts)
        {
            target = UIManager.GetInstance().uiWinEmbattle.heartXpBar.gameObject;
            if (Battle.GetInstance().battleModeType == BattleModeType.Survive)
            {
                (Battle.GetInstance().battleMode as BattleModeSurvive).ComputeHeartExp();
            }
        }
        else
        {
            target = UIManager.GetInstance().uiWinEmbattle.coinRef;
            Game.GetInstance().ChangeCoin(GlobalMngr.GetInstance().obtainCoinInSurviveMode, true);
        }
        
        this.PlayCoinAnim(_callBack, target);
    }

    public void PlayMatchEffect()
    {
        SquareMatchEffect effect = Battle.GetInstance().matchEffectPool.New();

        Vector3 targetPos = new Vector3(col * Constant.Cell_WIDTH, row * Constant.Cell_WIDTH * -1, 0); 
        // Turns the cell's position under squareRoot into screen space through the UI camera, then
        // back into world space for camAbove at depth 15. This puts the effect over the cell as
        // that camera sees it.
        Vector3 screenPos = UIManager.GetInstance().uiCamera.WorldToScreenPoint(bullet.transform.parent.TransformPoint(targetPos));
        screenPos.z = 15f;
        Vector3 worldPos = UIManager.GetInstance().camAbove.ScreenToWorldPoint(screenPos);
        effect.Active(worldPos);
    }

    /// <summary>
    /// Starts five flying copies. The callback is stored on the tile and used once by the copy with
    /// index 4.
    /// </summary>
    public void PlayCoinAnim(Action<SquareBullet> _callBack, GameObject _target = null)
    {
        animCallBack = _callBack;
        flyTarget = _target;

        for (int i = 0; i < 5; i++)
        {
            CoinPopUpAnim(i);
        }
    }

    private void CoinPopUpAnim(int _index)
    {
        UISprite _copy = NGUITools.AddChild<UISprite>(bullet.transform.parent.gameObject);

        _copy.transform.localScale = Vector3.one;
        _copy.atlas = this.bg.atlas;
        // The coin icon is used when flying to the coin counter or with no target; any other
        // target gets the heart icon.
        if (flyTarget == null || flyTarget == UIManager.GetInstance().uiWinEmbattle.coinRef)
        {
            _copy.spriteName = "icon_coin";

        }
        else
        {
            _copy.spriteName = "icon_heart_gage";
        }
        _copy.MakePixelPerfect();
        _copy.color = Color.white;

        _copy.depth = this.symbol.depth + 10;
        _copy.width = (int)(_copy.width * 0.95f);
        _copy.height = (int)(_copy.height * 0.95f);
        _copy.transform.position = this.symbol.transform.position;
        // Random z rotation from 0 to 299 degrees, since int Random.Range excludes the maximum.
        _copy.transform.localEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(0, 300));

        TweenTransform tween = TweenTransform.Begin(_copy.gameObject, 0.5f, flyTarget == null ? UIManager.GetInstance().uiWinEmbattle.coinRef.transform : flyTarget.transform);
        // Each copy starts 0.1 seconds after the one before it. They all last 0.5 seconds, so
        // index 4 lands last, 0.9 seconds in.
        tween.delay = (0.1f * _index);
        tween.SetOnFinished(() =>
        {
            if (_index == 1)
            {
                // Marks the tile hidden once the second copy lands; ObtainBullet already made it
                // inactive.
                this.SetBulletStatus(false);
            }

            // The callback is cleared after it runs so it fires once.
            if (_index >= 4 && animCallBack != null)
            {
                animCallBack(this);
                animCallBack = null;
            }

            GameObject.Destroy(_copy.gameObject);
        });
    }

    //Animation
    public void PunchScale()
    {
        // A negative punch first shrinks the tile, then it springs back over 1.5 seconds.
        iTween.PunchScale(bullet, Vector3.one * (-0.99f), 1.5f);
    }

    //Help Get World Position
    public Vector3 GetBulletWorldPosition()
    {
        // Vector3.zero is returned if Init has not created the object yet.
        if (bullet == null)
        {
            return Vector3.zero;
        }
        return bullet.transform.position;
    }
}
