/*
 * Shows the embattle window on entry, then each frame ticks the battle mode before the Battle
 * itself.
 */
using UnityEngine;

public class EmbattleState : GameState
{
    public override void Begin()
    {
        UIManager.GetInstance().uiWinEmbattle.ShowSelf();
    }

    public override void Update()
    {
        Battle.GetInstance().battleMode.BattleUpdate();
        Battle.GetInstance().Update();
    }

    public override void End()
    {

    }
}
