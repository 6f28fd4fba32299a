/*
 * Tests the deferred notification hub and the UI layer stacks. In the first test, Listener
 * observers register per message id on a DataMngr and record each payload they receive. The test
 * checks that SendMsg only queues and Update delivers, and that registrations and unregistrations
 * made between frames take effect a frame late. It also checks that a message sent from inside a
 * handler waits for the next Update. The second test drives UIManager window and dialog stacks
 * directly, then through a booted game, where a shown window replaces the one below.
 */
using System.Collections.Generic;
using Xunit;

public class CoreTests
{
    class Listener : Observer
    {
        public List<object> got = new List<object>();
        /// <summary>
        /// Kept in a field so that Listen and Forget hand over the same delegate instance; Listen
        /// reads it when called, so the third case has to replace it before Listen.
        /// </summary>
        public OnEvent handler;
        /// <summary>
        /// Records the payload and ignores the second argument, so got holds payloads in the order
        /// they were delivered.
        /// </summary>
        public Listener() { handler = (p, s) => got.Add(p); }
        public void Listen(int _id) { RegisterEvent(_id, handler); }
        public void Forget(int _id) { UnregisterEvent(_id, handler); }
    }

    [Fact]
    public void NotificationsWaitForTheFrameAndReachRegisteredObservers()
    {
        DataMngr subject = new DataMngr();
        Listener heart = new Listener();
        Listener passed = new Listener();
        subject.RegisterObserver(heart);
        subject.RegisterObserver(passed);
        heart.Listen((int)UIMsgEnum.PLAYER_HEART);
        passed.Listen((int)UIMsgEnum.PASSED_LEVEL);

        // All three sends are only queued, so heart.got is still empty until Update runs.
        subject.SendMsg(UIMsgEnum.PLAYER_HEART, 2);
        subject.SendMsg(UIMsgEnum.PLAYER_HEART, 1);
        subject.SendMsg(UIMsgEnum.PASSED_LEVEL, 4);
        Assert.Empty(heart.got);
        subject.Update();
        // Delivery follows send order, so heart gets 2 then 1; each listener registered for a
        // single id, so the PASSED_LEVEL payload 4 reaches only passed.
        Assert.Equal(new object[] { 2, 1 }, heart.got);
        Assert.Equal(new object[] { 4 }, passed.got);
        // Each notification goes once; freed slots are reused.
        subject.Update();
        // The Update above ran with nothing queued and repeated nothing, so this 0 is the only new
        // payload.
        subject.SendMsg(UIMsgEnum.PLAYER_HEART, 0);
        subject.Update();
        Assert.Equal(new object[] { 2, 1, 0 }, heart.got);

        // Leaving takes effect after the frame's notifications are out.
        heart.Forget((int)UIMsgEnum.PLAYER_HEART);
        subject.UnregisterObserver(passed);
        // Trace: heart has already called Forget, but this Update still delivers 3 to it. The 4
        // sent after that frame is not delivered, and passed never sees 5, so passed.got holds
        // only its earlier 4.
        subject.SendMsg(UIMsgEnum.PLAYER_HEART, 3);
        subject.Update();
        subject.SendMsg(UIMsgEnum.PLAYER_HEART, 4);
        subject.SendMsg(UIMsgEnum.PASSED_LEVEL, 5);
        subject.Update();
        Assert.Equal(new object[] { 2, 1, 0, 3 }, heart.got);
        Assert.Single(passed.got);
        Assert.False(subject.IsRegistered(passed));

        // A notification sent from a handler waits its turn; the rest still get the one handed out.
        Listener first = new Listener(), second = new Listener();
        // When first receives 6 it sends 7 from inside the delivery; 7 arrives only on the second
        // Update, so second ends with 6 then 7.
        first.handler = (p, s) => { first.got.Add(p); if ((int)p == 6) subject.SendMsg(UIMsgEnum.PLAYER_HEART, 7); };
        subject.RegisterObserver(first);
        subject.RegisterObserver(second);
        first.Listen((int)UIMsgEnum.PLAYER_HEART);
        second.Listen((int)UIMsgEnum.PLAYER_HEART);
        subject.SendMsg(UIMsgEnum.PLAYER_HEART, 6);
        subject.Update();
        subject.Update();
        Assert.Equal(new object[] { 6, 7 }, second.got);
    }

    [Fact]
    public void WindowAndDialogStacks()
    {
        UIManager ui = new UIManager();
        UIMsgBox a = new UIMsgBox(), b = new UIMsgBox(), c = new UIMsgBox();
        ui.PushLayer(a);
        ui.PushLayer(b);
        ui.PushLayer(c);
        // Popping a box that was never pushed leaves the stack as it was, so c stays on top.
        ui.PopLayer(new UIMsgBox());
        Assert.Same(c, ui.PeekLayer());
        // Popping a window drops every window above it.
        ui.PopLayer(b);
        Assert.Same(a, ui.PeekLayer());
        // c was above b, so it left the stack with b, while a stays valid below.
        Assert.False(ui.IsLayerValid(c));
        Assert.True(ui.IsLayerValid(a));
        ui.PopLayer(a);
        Assert.Null(ui.PeekLayer());

        ui.PushDialogLayer(a);
        ui.PushDialogLayer(b);
        ui.PushDialogLayer(c);
        // The dialog stack keeps the same rules: popping an unknown box changes nothing, and
        // popping b also drops c.
        ui.PopDialogLayer(new UIMsgBox());
        Assert.Same(c, ui.PeekDialogLayer());
        ui.PopDialogLayer(b);
        Assert.Same(a, ui.PeekDialogLayer());
        ui.PopDialogLayer(a);
        Assert.Null(ui.PeekDialogLayer());

        // In the game: a window shown hides the one under it, and a dialog goes above the top one.
        Play.Boot();
        UIManager game = UIManager.GetInstance();
        Assert.Same(game.uiWinHome, game.PeekLayer());
        Play.OpenCountry(0);
        Assert.Same(game.uiDialogCountryInfo, game.PeekDialogLayer());
        game.uiMsgBox.ShowWithAction("?");
        Assert.Same(game.uiMsgBox, game.PeekDialogLayer());
        // The UIPanel depth comparison is what puts the message box visually above the country
        // dialog.
        Assert.True(game.uiMsgBox.uiObj.GetComponent<UIPanel>().depth > game.uiDialogCountryInfo.uiObj.GetComponent<UIPanel>().depth);
        Play.Click("UIMsgBox(Clone)/BtnExit");
        Assert.Same(game.uiDialogCountryInfo, game.PeekDialogLayer());
        // Entering from the dialog closes the dialog and, after the wait, swaps the home window
        // for the embattle window, which takes the home window off the stack and closes it.
        Play.Click("UIDialogCountryInfo(Clone)/BtnEnter");
        Play.Wait(0.5f);
        Assert.Same(game.uiWinEmbattle, game.PeekLayer());
        Assert.False(game.IsLayerValid(game.uiWinHome));
        Assert.False(game.uiWinHome.IsOpen());
    }
}
