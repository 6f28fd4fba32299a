/*
 * Switches straight to the Home state as soon as this state begins.
 */
using UnityEngine;

public class LoginState : GameState
{
    public override void Begin()
    {
        Game.GetInstance().ChangeState(GameStateEnum.Home);
    }
}
