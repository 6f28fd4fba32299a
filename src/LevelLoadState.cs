/*
 * Instantiates the battle panel scene under the UI root, then hands that new scene object to
 * Battle.Init.
 */
using UnityEngine;

public class LevelLoadState : GameState
{
    public override void Begin()
    {
        SceneMngr.GetInstance().ChangeScene("BattlePanel", UIManager.GetInstance().uiRoot.transform);
        Battle.GetInstance().Init(SceneMngr.GetInstance().scene);
    }
}
