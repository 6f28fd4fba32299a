/*
 * Base for battle modes: grid size and country data, empty virtual hooks for subclasses to
 * override, and a shared helper that applies a season.
 */
using UnityEngine;

/// <summary>
/// 战斗模式基类
/// </summary>
public class BattleModeBase
{
    public int maxRow;
    public int maxCol;
    public CountryData countryData;

    public virtual void LoadData() { }

    public virtual void GenBattleField() { }

    public virtual void BattleUpdate() { }

    public virtual void BattleEnd() { }

    public virtual void DragEnd(SquareSlot _slot, MoveDir _moveDir) { }

    //加载关卡信息
    public virtual void LoadLevel() { }

    public void SetSeason(int _type)
    {
        // The same season type picks the tint, the season and the background sound, which is
        // played after the season is set.
        SeasonsMngr.instance.SetSolidColor(GlobalMngr.GetInstance().GetSeasonColor(_type));
        SeasonsMngr.instance.SetSeason(_type);

        string bgSoundName = GlobalMngr.GetInstance().GetSeasonSound(_type);
        AudioMngr.GetInstance().PlayBgAudio(bgSoundName, true);
    }
}
