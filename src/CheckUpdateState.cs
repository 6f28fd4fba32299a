/*
 * Starts the global data load; once it reports back, initialises the text and data managers and
 * advances the global state counter.
 */
using UnityEngine;

public class CheckUpdateState : GameState
{
    public override void Begin()
    {
        GlobalMngr.GetInstance().LoadData(LoadDataFinished);
    }

    private void LoadDataFinished()
    {
        Debug.Log("LoadDataFinished");
        
        UIManager.GetInstance().myText.Init();

        DataMngr.GetInstance().Init();

        GlobalMngr.GetInstance().state++;
    }
}
