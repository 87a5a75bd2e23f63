/*
 * Signs in against a local GameServer, started on a free port for each test and stopped when xunit
 * disposes the class, and checks that star records travel both ways. signIn starts a game pointed
 * at that server, presses login and waits 0.2 s for the reply. Records made while signed in reach
 * the server, and a later sign-in reads them back.
 */
using System;
using SimpleJSON;
using Xunit;
using Zensator.DinoCoding;

public class SignInTests : IDisposable
{
    private readonly GameServer _server = new GameServer();

    public SignInTests()
    {
        // Port 0 lets the system pick a free port, which is read back through Port for serverUrl.
        _server.Start(0);
    }

    public void Dispose()
    {
        _server.Stop();
    }

    private string serverUrl => $"http://127.0.0.1:{_server.Port}/";

    private GameHost signIn()
    {
        GameHost host = TestGame.Start(serverUrl);
        host.Run("click OnClick_Login");
        host.Wait(0.2f);
        return host;
    }

    [Fact]
    public void SignInLoadsTheStarsKeptForThatUserIntoTheOpenLevelPopup()
    {
        signIn();
        StarDataManager.Instance.CheckNewRecord(0, 0, 1, 2);
        TestGame.Start(serverUrl).Wait(0.1f);

        // This start opens the stage 1 level popup before signing in. The two stars for level 2
        // then fill its slots 3 to 5 from what sign-in loads: slot 4 is lit and slot 5 is not.
        GameHost host = TestGame.Start(serverUrl);
        host.Run("click OnClickStage_Select 1");
        host.Run("click OnClick_Login");
        host.Wait(0.2f);

        Assert.True(NetworkManager.isLogin);
        Assert.NotEqual("", NetworkManager.uuid);
        Assert.Equal(2, StarDataManager.Instance.StarDatas[0, 0, 1]);
        StarActiveManager stars = host.Scene.Lobby.LevelPopup.Root.GetComponent<StarActiveManager>();
        Assert.Same(stars.starSprite[1], stars.LevelStars[4].sprite);
        Assert.Same(stars.starSprite[0], stars.LevelStars[5].sprite);
    }

    [Fact]
    public void AfterSignInTheNextPressOpensTheStoredStagesLevelsAndLaterOnesTheStages()
    {
        GameHost host = signIn();
        DcWindow_Lobby lobby = host.Scene.Lobby;

        // Once signed in, the login button no longer signs in: it opens the stored stage's level
        // popup.
        host.Run("click OnClick_Login");
        Assert.True(lobby.LevelPopup.Root.activeSelf);
        host.Run("click OnClick_ClosePopup");
        host.Run("click OnClick_Login");
        Assert.True(lobby.StagePopup.Root.activeSelf);
    }

    [Fact]
    public void AClearWhileSignedInReachesTheServer()
    {
        GameHost host = signIn();
        host.Run("click OnClickStage_Select 1");
        host.Run("click OnClickLevel_Select 1");
        foreach (string command in new[] { "add Jump", "add Jump", "add Jump", "play" })
            host.Run(command);
        // Three jumps clear stage 1, level 1. After 4 s the server has logged the clear for this
        // user, and a fresh sign-in reads 3 stars back.
        host.Wait(4);

        Assert.Contains($"{NetworkManager.uuid} 18 0 1 1", _server.Clears);
        signIn();
        Assert.Equal(3, StarDataManager.Instance.StarDatas[0, 0, 0]);
    }

    [Fact]
    public void AWorseScoreSendsNothing()
    {
        GameHost host = signIn();
        StarDataManager.Instance.CheckNewRecord(0, 0, 0, 3);
        host.Wait(0.1f);

        string log = TestGame.Capture(() =>
        {
            StarDataManager.Instance.CheckNewRecord(0, 0, 0, 2);
            host.Wait(0.1f);
        });

        Assert.Equal("", log);
        Assert.Equal(3, StarDataManager.Instance.StarDatas[0, 0, 0]);
    }

    [Fact]
    public void WithTheServerDownLoginWarnsAndALaterPressSignsIn()
    {
        // The port is kept so that a second server can take the address that serverUrl still
        // names.
        int port = _server.Port;
        _server.Stop();
        GameHost host = TestGame.Start(serverUrl);

        string log = TestGame.Capture(() =>
        {
            host.Run("click OnClick_Login");
            host.Wait(0.2f);
        });
        Assert.Contains("[Warning]", log);
        Assert.False(NetworkManager.isLogin);

        GameServer restarted = new GameServer();
        restarted.Start(port);
        try
        {
            host.Run("click OnClick_Login");
            host.Wait(0.2f);
            Assert.True(NetworkManager.isLogin);
        }
        finally
        {
            restarted.Stop();
        }
    }

    [Fact]
    public void AMissingJsonEntryIsNullReadsAsZeroAndIsCreatedWhenAssignedThrough()
    {
        JSONNode data = new JSONObject();

        // SimpleJSON answers a missing key with a node that compares equal to null and reads as 0,
        // and assigning through that chain creates the entries.
        Assert.True(data["grade1"]["stage1"] == null);
        Assert.Equal(0, (int)data["grade1"]["stage1"][2]);

        data["grade1"]["stage1"] = new JSONArray();
        data["grade1"]["stage1"].Add(3);
        Assert.Equal(3, JSON.Parse(data.ToString())["grade1"]["stage1"][0].AsInt);
    }
}
