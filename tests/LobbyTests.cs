/*
 * Drives the lobby through a fresh game host and checks which popups show after each scripted
 * click, sent through the host's Run command strings such as "click OnClickStage_Select 3". Each
 * test starts its own host, since TestGame.Start resets the engine and static game state first.
 * State written before a click, such as a star record, is read back through the popup that the
 * click opens.
 */
using UnityEngine;
using Xunit;
using Zensator;
using Zensator.DinoCoding;

public class LobbyTests
{
    [Fact]
    public void TheGameOpensInTheLobbyWithItsMusic()
    {
        GameHost host = TestGame.Start();
        DcWindow_Lobby lobby = host.Scene.Lobby;

        Assert.Equal("DcScene_Lobby", JScene.Current.name);
        Assert.True(lobby.BaseSetting.StartButton.activeInHierarchy);
        // At start every popup root is inactive and only the base start button shows.
        Assert.False(lobby.LoginPopup.Root.activeSelf || lobby.StagePopup.Root.activeSelf || lobby.LevelPopup.Root.activeSelf
            || lobby.RankPopup.Root.activeSelf || lobby.UserInfoPopup.Root.activeSelf || lobby.GuidePopup.Root.activeSelf);
        AudioSource music = host.Scene.Sound.BGMSource;
        Assert.True(music.isPlaying && music.loop);
        Assert.Equal("TestBGM", music.clip.name);
    }

    [Fact]
    public void PopupsOpenOneAtATimeAndClosingALevelReopensTheStages()
    {
        GameHost host = TestGame.Start();
        DcWindow_Lobby lobby = host.Scene.Lobby;
        // Stores two stars for stage 3, level 1 (indices are zero-based). The level popup draws
        // them in slots 0 to 2 for level 1, so slot 1 must be lit and slot 2 must not.
        StarDataManager.Instance.StarDatas[0, 2, 0] = 2;

        host.Run("click OnClickMain_StageSelection");
        Assert.True(lobby.StagePopup.Root.activeSelf);

        host.Run("click OnClickStage_Select 3");
        StarActiveManager stars = lobby.LevelPopup.Root.GetComponent<StarActiveManager>();
        Assert.True(lobby.LevelPopup.Root.activeSelf);
        Assert.False(lobby.StagePopup.Root.activeSelf);
        Assert.Equal(3, DcNetDataCenter.Stage);
        Assert.Same(stars.starSprite[1], stars.LevelStars[1].sprite);
        Assert.Same(stars.starSprite[0], stars.LevelStars[2].sprite);

        host.Run("click OnClickLevel_Close");
        Assert.True(lobby.StagePopup.Root.activeSelf);
        Assert.False(lobby.LevelPopup.Root.activeSelf);
        // Closing the stages returns to the title, not to the sign-up popup below them.
        host.Run("click OnClickStage_Close");
        Assert.False(lobby.StagePopup.Root.activeSelf || lobby.SignUpPopup.Root.activeSelf);

        host.Run("click OnClickMain_Rank");
        Assert.True(lobby.RankPopup.Root.activeSelf);
        Assert.False(lobby.StagePopup.Root.activeSelf);
        host.Run("click OnClickRank_Close");
        Assert.False(lobby.RankPopup.Root.activeSelf);

        host.Run("click OnClickMain_UserInfo");
        Assert.True(lobby.UserInfoPopup.Root.activeSelf);
        host.Run("click OnClick_ClosePopup");
        Assert.False(lobby.UserInfoPopup.Root.activeSelf);
    }

    [Fact]
    public void TheGuideOpensAndExitEndsTheRun()
    {
        GameHost host = TestGame.Start();

        host.Run("click OnClick_Ranking");
        Assert.True(host.Scene.Lobby.GuidePopup.Root.activeSelf);
        // Run answers true for a command that leaves the run going, and false once the exit click
        // ends it.
        Assert.True(host.Run("click OnClick_CloseGuide"));
        Assert.False(host.Scene.Lobby.GuidePopup.Root.activeSelf);

        Assert.False(host.Run("click OnClick_Exit"));
        Assert.True(Engine.QuitRequested);
    }
}
