/*
 * Startup script: initializes UI, global data and audio, creates a persistent CodeGroup object
 * carrying Main and MyAds, loads the seasons prefab, and enters the CheckUpdate state.
 */
using UnityEngine;

public class Intro : MonoBehaviour {

    private GameObject codeGroup;

    // Use this for initialization
    void Start() {
        UIManager.GetInstance().InitUI();
        GlobalMngr.GetInstance().Init();
        AudioMngr.GetInstance().LoadData();

        this.codeGroup = new GameObject("CodeGroup");
        DontDestroyOnLoad(this.codeGroup);
        this.codeGroup.AddComponent<Main>();
        this.codeGroup.AddComponent<MyAds>();

        Instantiate(Resources.Load("Scene/Seasons"));


        Game.GetInstance().ChangeState(GameStateEnum.CheckUpdate);
    }

    // Update is called once per frame
    void Update() {
    }
}
