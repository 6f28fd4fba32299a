/*
 * Checks what survives a restart. Each test keeps the prefs path from its first Boot and passes it
 * back to Boot, so the next start reads the same saved profile and config. The tests cover the
 * encrypted profile save, the raised heart limit after every country is passed, profile upload and
 * config download from a local GameServer, falling back when the server is unreachable or replies
 * badly, and the heart lost by quitting during a match.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class ProfileTests
{
    [Fact]
    public void ProfileIsSavedEncryptedAndReadBack()
    {
        Play.Boot();
        // Boot called without a prefs path makes a new empty file, so the path must be kept to
        // restart with this profile.
        string prefs = Play.prefs;
        string id = Play.Profile.id;
        Play.EnterBattle(0);
        Play.Click("UIWinEmbattle(Clone)/BtnExit");
        // Confirming the exit from battle 0 takes a heart: the saved profile holds "heart":2.
        Play.Click("UIMsgBox(Clone)/Container/layer_btn/btn01");
        Play.Wait(0.2f);
        string saved = PlayerPrefs.GetString("PlayerInfo");
        // The stored string has no readable field names; only after DecryptDES does it show the
        // JSON.
        Assert.DoesNotContain("heart", saved);
        Assert.Contains("\"heart\":2", MyEncrypt.DecryptDES(saved));
        // Escape sets Player.quit; the restart below stands for the next launch.
        Player.KeyUp(KeyCode.Escape);
        Assert.True(Player.quit);

        Play.Boot(1, Play.NoServer, prefs);
        Assert.False(DataMngr.GetInstance().firstTime);
        Assert.True(Play.Profile.id == id && Play.Profile.heart == 2 && Play.Profile.coin == 100 && Play.Profile.maxHearts == 3);
        // With 2 of 3 hearts left, Heart2 shows the dimmed sprite.
        Assert.Equal("btn_heart_d", Play.Sprite("UIWinHome(Clone)/HeartRef/Heart2"));

        // Every country passed: the limit is 5 hearts from the next start on.
        Play.Profile.normalPassed = DataMngr.GetInstance().allCountryData.Count - 1;
        // The saved value is read back at the next boot, where the heart limit becomes 5.
        DataMngr.GetInstance().SavePlayerInfo();
        Play.Boot(1, Play.NoServer, prefs);
        Assert.Equal(5, Play.Profile.maxHearts);
        Assert.True(Play.Shown("UIWinHome(Clone)/HeartRef/Heart4") && Play.Shown("BtnAds"));
    }

    [Fact]
    public void StartUploadsTheProfileAndDownloadsANewerConfig()
    {
        string data = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(data, "version.txt"), "2\n");
        File.WriteAllText(Path.Combine(data, "MissionConfig.json"), Play.SmallConfig);
        // Binding to port 0 lets the system pick a free port; the probe is stopped so GameServer
        // can bind that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        GameServer server = new GameServer(port, data);
        server.Start();
        try
        {
            string url = string.Format("http://127.0.0.1:{0}/", port);
            Play.Boot(1, url);
            string prefs = Play.prefs;
            // The first start still plays with the built-in eight countries, while version 2 and
            // the downloaded config are stored in PlayerPrefs for later.
            Assert.Equal(8, DataMngr.GetInstance().allCountryData.Count);
            Assert.Equal(2, PlayerPrefs.GetInt("ConfigVersion"));
            Assert.Equal(Play.SmallConfig, PlayerPrefs.GetString("MissionConfig"));
            // The profile was uploaded under players/<id>.json with its starting 100 coins.
            string uploaded = File.ReadAllText(Path.Combine(data, "players", Play.Profile.id + ".json"));
            Assert.Contains("\"coin\":100", uploaded);

            // The next start plays with the downloaded config.
            Play.Boot(1, url, prefs);
            // Only on this second start is the two-country config in use, so MapNode2 does not
            // exist.
            Assert.Equal(2, DataMngr.GetInstance().allCountryData.Count);
            Assert.Equal(3, DataMngr.GetInstance().allCountryData[0].maxRow);
            Assert.False(Play.Shown("MapNode2"));

            // Offline, or with a reply that is no version, the start goes on with what it has.
            File.WriteAllText(Path.Combine(data, "version.txt"), "<html>error</html>");
            Play.Boot(1, url, prefs);
            // A version reply that is not a number leaves the stored version at 2.
            Assert.Equal(2, PlayerPrefs.GetInt("ConfigVersion"));
            Play.Boot(1, Play.NoServer, prefs);
            Assert.Equal(2, DataMngr.GetInstance().allCountryData.Count);
            Assert.Equal(GameStateEnum.Home, Game.GetInstance().currentStateType);
        }
        finally
        {
            // Runs even when an assertion fails, so the port is released.
            server.Stop();
        }
    }

    [Fact]
    public void QuittingDuringAMatchCostsAHeart()
    {
        Play.Boot();
        string prefs = Play.prefs;
        Player.KeyUp(KeyCode.Escape);
        Assert.True(Player.quit);
        Play.Boot(1, Play.NoServer, prefs);
        // Quitting from the home screen costs no heart.
        Assert.Equal(3, Play.Profile.heart);

        Play.EnterBattle(0);
        Player.KeyUp(KeyCode.Escape);
        Play.Boot(1, Play.NoServer, prefs);
        // Quitting during battle 0 shows as one heart lost at the next start, 3 → 2.
        Assert.Equal(2, Play.Profile.heart);

        // Quitting the challenge costs nothing.
        Play.Click("BtnChallenge");
        Play.Click("UIDialogChallengeInfo(Clone)/BtnEnter");
        Play.Wait(0.5f);
        Player.KeyUp(KeyCode.Escape);
        Play.Boot(1, Play.NoServer, prefs);
        // After quitting the challenge, hearts stay at 2 and coins read 0.
        Assert.True(Play.Profile.heart == 2 && Play.Profile.coin == 0);
    }
}
