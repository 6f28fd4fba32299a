/*
 * Singleton that keeps the current battle's settings, result and scene references, and owns the
 * pools for slots, bullets, bombs and match effects. Init must run first: it finds the field root
 * and background texture under the given parent, and hooks the background's change event to
 * resizing. It then builds the four pools with callbacks that forward to each item's own Init and
 * Recall, and only then switches the game to BattleBegin.
 */
using UnityEngine;
using System.Collections.Generic;

public class Battle
{
    public BattleModeBase battleMode;
    public BattleModeType battleModeType;
    public bool isHardMode;
    public List<int> battleMatchTargets;
    public BattleResult battleResult;
    public int surviveTime;

    public GameObject squareRoot;
    public CountryData currentCountry;

    public MyPool<SquareSlot> slotPool;
    public MyPool<SquareBullet> bulletPool;
    public MyPool<SquareBomb> bombPool;
    public MyPool<SquareMatchEffect> matchEffectPool;

    private UITexture bgTexture;

    /// <summary>
    /// Created once when the class is first used; GetInstance always returns this same object.
    /// </summary>
    static Battle instance = new Battle();

    public static Battle GetInstance()
    {
        return instance;
    }

    public void Init(GameObject _parent)
    {
        squareRoot = _parent.transform.FindChild("BattleFieldRoot").gameObject;
        bgTexture = _parent.transform.FindChild("BgTexture").GetComponent<UITexture>();
        bgTexture.onChange = delegate()
        {
            ComputeBgTexture();
        };

        slotPool = new MyPool<SquareSlot>(48, InitPoolSlot, RecallPoolSlot);
        bulletPool = new MyPool<SquareBullet>(48, InitPoolBullet, RecallPoolBullet);
        bombPool = new MyPool<SquareBomb>(3, InitPoolBomb, RecallPoolBomb);
        matchEffectPool = new MyPool<SquareMatchEffect>(4, InitPoolMatchEffect, RecallPoolMatchEffect);

        // Done last, so the field root and pools are already set when the state changes.
        Game.GetInstance().ChangeState(GameStateEnum.BattleBegin);
    }

    void Start()
    {

    }

    public void Update()
    {

    }

    public void ComputeBgTexture()
    {
        // Keeps a 16:9 portrait shape from the current width, e.g. width 720 gives height 1280; it
        // relies on bgTexture having been set by Init.
        bgTexture.height = (int)(bgTexture.width * 1.77777777777f);
    }

    void InitPoolSlot(SquareSlot _slot)
    {
        _slot.Init();
    }

    void RecallPoolSlot(SquareSlot _slot)
    {
        _slot.Recall();
    }

    void InitPoolBullet(SquareBullet _bullet)
    {
        _bullet.Init();
    }

    void RecallPoolBullet(SquareBullet _bullet)
    {
        _bullet.Recall();
    }

    void InitPoolBomb(SquareBomb _bomb)
    {
        _bomb.Init();
    }

    void RecallPoolBomb(SquareBomb _bomb)
    {
        _bomb.Recall();
    }

    void InitPoolMatchEffect(SquareMatchEffect _effect)
    {
        _effect.Init();
    }

    void RecallPoolMatchEffect(SquareMatchEffect _effect)
    {
        _effect.Recall();
    }
}
