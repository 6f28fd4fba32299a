/*
 * Home screen state. On entry it sets the UI camera background, swaps to the HomeEmpty scene with
 * no parent, starts looping background music and shows the home window; End hides that window
 * again.
 */
using UnityEngine;

public class HomeState : GameState
{
    private ColorContainer[] colorContainer;

    public override void Begin()
    {
        UIManager.GetInstance().uiCamera.backgroundColor = GlobalMngr.GetInstance().GetHomeCamColor();

        SceneMngr.GetInstance().ChangeScene("HomeEmpty", null);
        AudioMngr.GetInstance().PlayBgAudio("sound_bg_season", true);
        UIManager.GetInstance().uiWinHome.ShowSelf();
    }

    public override void Update()
    {
    }

    public override void End()
    {
        UIManager.GetInstance().uiWinHome.HideSelf();
    }

    /// <summary>
    /// Pans the lower camera horizontally with x set to ratio × 60, so 0.5 puts it at x = 30; y and
    /// z are unchanged.
    /// </summary>
    public void MoveCam(float _ratio)
    {
        Vector3 position = UIManager.GetInstance().camBelow.transform.position;
        position.x = _ratio * 60.0f;
        UIManager.GetInstance().camBelow.transform.position = position;
    }
}
