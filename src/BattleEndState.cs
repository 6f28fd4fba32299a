/*
 * Passes the end of a battle to the current battle mode's BattleEnd handler.
 */
using UnityEngine;

public class BattleEndState : GameState
{
    public override void Begin()
    {
        Battle.GetInstance().battleMode.BattleEnd();
    }

    public override void End()
    {

    }
}
