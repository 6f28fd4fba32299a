/*
 * Picks the battle mode object matching the shared Battle's mode type and stores it on Battle,
 * then has it load its data. Optimum mode also shows the tutorial dialog first. An unmatched type
 * leaves the previous battleMode in place, and LoadData still runs on it if it is non-null.
 */
using UnityEngine;

public class BattleBeginState : GameState
{
    public override void Begin()
    {
        if (Battle.GetInstance().battleModeType == BattleModeType.Match)
        {
            Battle.GetInstance().battleMode = new BattleModeMatch();
        }
        else if (Battle.GetInstance().battleModeType == BattleModeType.Optimum)
        {
            UIManager.GetInstance().uiDialogTutorial.ShowSelf();
            Battle.GetInstance().battleMode = new BattleModeOptimum();
        }
        else if (Battle.GetInstance().battleModeType == BattleModeType.Survive)
        {
            Battle.GetInstance().battleMode = new BattleModeSurvive();
        }

        if (Battle.GetInstance().battleMode != null)
        {
            Battle.GetInstance().battleMode.LoadData();
        }
    }
}
