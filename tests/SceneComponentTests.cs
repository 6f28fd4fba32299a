/*
 * Builds scene components by hand, the way a loaded scene would carry them, and checks them.
 * MyLabelLocalization and MyPlaySound need a booted game for texts and audio. UIViewport needs
 * only a reset Player and is stepped one frame at a time.
 */
using UnityEngine;
using Xunit;

public class SceneComponentTests
{
    [Fact]
    public void LabelShowsTheTextOfItsKey()
    {
        Play.Boot();
        // As a scene would: the key is set before the object wakes.
        GameObject go = new GameObject("Title");
        go.SetActive(false);
        UILabel label = go.AddComponent<UILabel>();
        // The "plain" text is replaced, so the key decides what the label shows.
        label.text = "plain";
        go.AddComponent<MyLabelLocalization>().key = "btn_confirm";
        go.SetActive(true);
        Assert.Equal(Play.Tr("btn_confirm"), label.text);
    }

    [Fact]
    public void ButtonSoundPlaysTheClipOfItsKey()
    {
        Play.Boot();
        GameObject go = new GameObject("Button");
        go.SetActive(false);
        // The key sound_coin_match makes the UIRoot camera's source play the clip named
        // coin_match.
        go.AddComponent<MyPlaySound>().key = "sound_coin_match";
        go.SetActive(true);
        Play.Click("Button");
        AudioSource source = Play.Find("UIRoot/Camera").GetComponent<AudioSource>();
        Assert.True(source.isPlaying && source.clip.name == "coin_match");
    }

    [Fact]
    public void ViewportFollowsItsMarkers()
    {
        // The game is not booted; the viewport needs only its cameras and markers.
        Player.Reset();
        Camera source = new GameObject("Source").AddComponent<Camera>();
        GameObject go = new GameObject("Viewport");
        UIViewport viewport = go.AddComponent<UIViewport>();
        viewport.sourceCamera = source;
        viewport.fullSize = 2f;
        viewport.topLeft = new GameObject("TopLeft").transform;
        viewport.bottomRight = new GameObject("BottomRight").transform;
        // One unit is one pixel from the centre of the 720 x 1280 screen.
        viewport.topLeft.position = new Vector3(-260, 320, 0);
        viewport.bottomRight.position = new Vector3(140, -240, 0);
        Player.Step();
        Camera cam = go.GetComponent<Camera>();
        Assert.Equal(new Rect(100f / 720, 400f / 1280, 400f / 720, 560f / 1280), cam.rect);
        // The size scales fullSize by the height fraction: 2 × 560 / 1280 = 0.875.
        Assert.Equal(2f * 560 / 1280, cam.orthographicSize, 4);
        // bottomRight now maps to x 620, y 320, giving width 520 and height 640 on the next Step.
        viewport.bottomRight.position = new Vector3(260, -320, 0);
        Player.Step();
        Assert.Equal(new Rect(100f / 720, 320f / 1280, 520f / 720, 640f / 1280), cam.rect);
    }
}
