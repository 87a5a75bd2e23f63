/*
 * Plays the shipped levels from end to end. Each test opens the lobby or a level through TestGame,
 * clicks buttons and adds blocks with host.Run command strings, advances game time, and checks the
 * map, the avatar, the monsters, the HUD and the popups of DcWindow_MainGame. BlockTests uses
 * Play, WaitFor and Unit as well. WaitFor stops after a bounded number of frames, so a condition
 * that never holds just ends the wait, and the assertion that follows reports the failure. Unit
 * and Window read global singletons, so they reflect whichever level was opened last.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Zensator;
using Zensator.DinoCoding;

public class LevelPlayTests
{
    internal static GameHost Play(int stage, int level, string program) => Play(TestGame.OpenLevel(stage, level), program);

    // Adds the program's blocks and presses play.
    internal static GameHost Play(GameHost host, string program)
    {
        // Blocks are added one at a time in the order given. An empty program adds none (empty
        // entries are removed) and only presses play.
        foreach (string block in program.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            host.Run("add " + block);
        host.Run("play");
        return host;
    }

    // Frames until done holds (at most max seconds of game time).
    internal static void WaitFor(GameHost host, Func<bool> done, float max = 15)
    {
        // The time limit is kept by adding FrameTime once per frame, so max = 15 allows at most 15
        // / FrameTime frames. The condition is checked before every frame, so one that already
        // holds runs no frame at all, and a timeout returns without failing.
        for (float t = 0; t < max && !done(); t += GameHost.FrameTime)
            host.Frame();
    }

    /// <summary>
    /// Matches by name prefix, so "Meat1" finds a unit whose name starts with it. The u &amp;&amp;
    /// test uses Unity's bool conversion to skip null and destroyed units. The result is null when
    /// no unit matches.
    /// </summary>
    internal static GameObject Unit(string name) => DcStageGameMap.Instance.AllUnits.FirstOrDefault(u => u && u.name.StartsWith(name))?.gameObject;

    static DcWindow_MainGame Window => DcWindow_MainGame.Instance;

    [Theory]
    [InlineData(1, 1, 0, "Jump End", "Jump Jump Jump", 0, 0, "안녕 내 이름은 티노야. 만나서 반가워!")]
    [InlineData(1, 2, 90, "Jump Idle End", "Jump Jump Jump", 20, 2, null)]
    [InlineData(2, 1, 0, "Jump Attack Idle Rex End", "Jump Attack Jump Jump", 10, 1, "휴... 길이 점점더 복잡해지고 있어")]
    [InlineData(3, 1, 90, "Jump Rescue Number1 Number2 EggRescue End", "Jump Jump Rescue Jump Jump", 30, 2, "으... 여긴 정말 춥네 온통 눈밭이야")]
    [InlineData(4, 1, 270, "Jump Idle Fire End", "Jump Jump Jump", 10, 1, "저기 불이 길을 가로막고 있어")]
    [InlineData(5, 1, 90, "Jump Idle Cant End", "Jump Jump Jump", 10, 1, "와 여긴 나무가 정말 많아! 숲인가봐!")]
    [InlineData(6, 1, 270, "Jump Attack Destroy Rescue Idle Number1 Number2 Fire Rex EggDestroy EggRescue End",
        "Jump Attack Jump Destroy Jump Rescue Jump", 30, 1, "점점 여행이 끝이 보이는거 같아")]
    public void EachShippedLevelOpensRightAndClearsWithItsProgram(int stage, int level, int yaw, string palette, string program, int score, int meat, string story)
    {
        GameHost host = TestGame.Start();
        host.Run($"click OnClickStage_Select {stage}");
        host.Run($"click OnClickLevel_Select {level}");
        DcStageGameMap map = DcStageGameMap.Instance;
        DcMainAvatar avatar = host.Scene.Avatar;

        // Every level's map has 81 tiles, with one start tile and one end tile, and the avatar
        // stands on the start tile.
        Assert.Equal(81, map.GetComponentsInChildren<DcTileMap>().Length);
        Assert.Equal(eTileMapType.End, map.EndTile.TileType);
        Assert.Equal(eTileMapType.Start, map.StartTile.TileType);
        Assert.Same(map.StartTile, avatar.CurrentTileMap);
        // The avatar's starting facing, rounded to whole degrees (0, 90 or 270 in the data).
        Assert.Equal(yaw, Mathf.RoundToInt(avatar.transform.eulerAngles.y));
        // The palette's block names must match in order, and the player's program area must start
        // empty.
        Assert.Equal(palette, string.Join(" ", host.Scene.CodeBlockRoot.GetComponentsInChildren<BE2_InstructionBase>().Select(b => b.name)));
        Assert.Empty(host.Scene.ProgrammingEnv.GetComponentsInChildren<BE2_InstructionBase>());
        Assert.Equal($"{stage}-{level}", Window.Information.Level.text);
        // The story popup opens only on levels that have a story. Level 1-2's row passes null, so
        // the popup must stay closed.
        Assert.Equal(story != null, Window.Popup_Story.Story.activeSelf);
        if (story != null)
            Assert.Equal(story, Window.Popup_Story.InGame_Text.text);

        // Twelve seconds are enough for every program in the data to reach the end and for the
        // result popup to appear.
        Play(host, program).Wait(12);

        Assert.True(Window.Popup_Result.Root.activeSelf);
        // Worked example: level 1-2 collects 2 meats at 10 points each, giving "20" and "2".
        Assert.Equal($"{score}", Window.Popup_Result.Score.text);
        Assert.Equal($"{meat}", Window.Popup_Result.GetItemCount.text);
    }

    [Fact]
    public void TheStoryPagesBackAndForthAndTheTutorialShowsTwoSteps()
    {
        GameHost host = TestGame.Start();
        // The level is chosen without choosing a stage first, and the story text that follows is
        // the first page of stage 1.
        host.Run("click OnClickLevel_Select 1");
        DcWindow_MainGame.NPopup_Story story = Window.Popup_Story;

        host.Run("click OnClick_Story_Next");
        Assert.Equal("여행을 떠날려고 하는데 내 몸이 움직이지 않아", story.InGame_Text.text);
        host.Run("click OnClick_Story_Prev");
        Assert.Equal("안녕 내 이름은 티노야. 만나서 반가워!", story.InGame_Text.text);
        // Four more Next clicks from the first page reach the last page, whose skip button reads
        // differently; Prev restores the usual text.
        for (int i = 0; i < 4; i++)
            host.Run("click OnClick_Story_Next");
        Assert.Equal("넌 할 수 있어! 화이팅!", story.InGame_Text.text);
        Assert.Equal("확인", story.InGame_Skip.text);
        host.Run("click OnClick_Story_Prev");
        Assert.Equal("건너뛰기", story.InGame_Skip.text);
        host.Run("click OnClick_SkipStory");
        Assert.False(story.Story.activeSelf);

        DcWindow_MainGame.NPopup_Tutorial tutorial = Window.Popup_Tutorial;
        // Each click moves the tutorial on: step 1 with a Next button, then step 2 with a confirm
        // label, then both closed.
        host.Run("click OnClick_Tutorial");
        Assert.True(tutorial.Tutorial_Step1.activeSelf && tutorial.Button_Next.activeSelf && !tutorial.Tutorial_Step2.activeSelf);
        Assert.Equal("다음", tutorial.Button_Text.text);
        host.Run("click OnClick_Tutorial");
        Assert.True(tutorial.Tutorial_Step2.activeSelf && !tutorial.Tutorial_Step1.activeSelf);
        Assert.Equal("확인", tutorial.Button_Text.text);
        host.Run("click OnClick_Tutorial");
        Assert.False(tutorial.Tutorial_Step2.activeSelf || tutorial.Button_Next.activeSelf);
    }

    [Fact]
    public void TheClearPopupShowsTwoSecondsAfterTheEndWithThreeStarsScoreMeatAndTime()
    {
        GameHost host = Play(1, 2, "Jump Jump Jump");
        WaitFor(host, () => !BE2_ExecutionManager.instance.IsPlaying());
        // After the program ends, the result popup is still hidden at 1.9 s and shown by 2.1 s, so
        // it appears at about two seconds.
        host.Wait(1.9f);
        Assert.False(Window.Popup_Result.Root.activeSelf);

        host.Wait(0.2f);
        Assert.True(Window.Popup_Result.Root.activeSelf);
        Assert.All(Window.Popup_Result.Star_on, star => Assert.True(star.gameObject.activeSelf));
        Assert.Equal("20", Window.Popup_Result.Score.text);
        Assert.Equal("2", Window.Popup_Result.GetItemCount.text);
        // The shown remaining time is minutes and seconds, each with two digits, separated by " :
        // ".
        Assert.Equal("00 : 02", Window.Popup_Result.RemainTime.text);
    }

    [Fact]
    public void AnEmptyProgramOrOneEndingElsewhereOffersRetryAfterASecondAndRetryStartsAfresh()
    {
        // An empty program still presses play, and the retry popup comes after about a second
        // (hidden at 0.9 s, shown at 1.1 s).
        GameHost host = Play(1, 2, "");
        host.Wait(0.9f);
        Assert.False(Window.Popup_Retry.Root.activeSelf);
        host.Wait(0.2f);
        Assert.True(Window.Popup_Retry.Root.activeSelf);

        host.Run("click OnClickRetry_Retry");
        // One Jump collects one of level 1-2's two meats and then stops short of the end: score
        // 10, with 1 item left.
        Play(host, "Jump Idle");
        WaitFor(host, () => Window.Popup_Retry.Root.activeSelf);
        Assert.Equal("00 : 01", Window.Popup_Retry.RemainTime.text);
        Assert.Equal("10", Window.Popup_Retry.Score.text);
        Assert.Equal("1", Window.Popup_Retry.RemainItemCount.text);

        host.Run("click OnClickRetry_Retry");
        Assert.False(Window.Popup_Retry.Root.activeSelf);
        // Retry clears the player's blocks, resets the timer and puts the collected meat back.
        Assert.Empty(host.Scene.ProgrammingEnv.GetComponentsInChildren<BE2_InstructionBase>());
        Assert.Equal("00 : 00", Window.Information.Timer.text);
        Assert.NotNull(Unit("Meat1"));
        // After a stage's fifth level comes the next stage's first.
        DcNetDataCenter.GameLevel = 5;
        host.Run("click OnClickLevelClear_NextLevel");
        Assert.Equal("2-1", Window.Information.Level.text);
    }

    // Block tile, Rex tile, fire landed on (a test's fire tile on the road), a Cant's mark.
    [Theory]
    [InlineData(1, 1, "Jump Jump Jump Jump", 0, 4, 7)]
    [InlineData(2, 1, "Jump Jump", 0, 4, 3)]
    [InlineData(4, 1, "Jump Idle", 0, 6, 5)]
    [InlineData(5, 1, "Jump Jump Jump Jump", 2, 7, 3)]
    public void DeathStopsTheProgramAndOffersRetry(int stage, int level, string program, float waitFirst, int x, int z)
    {
        GameHost host = TestGame.OpenLevel(stage, level);
        // Only the stage-4 row needs a fire tile: (6, 5) on the road is turned into fire so that
        // "Jump Idle" lands on it.
        if (stage == 4)
            DcStageGameMap.Instance.GetTileMap(6, 5).TileType = eTileMapType.Fire;
        // Stage 5 waits 2 s before playing so that the Cant has moved and marked the tile where
        // the avatar then dies.
        host.Wait(waitFirst);
        Play(host, program);
        DcMainAvatar avatar = host.Scene.Avatar;
        WaitFor(host, () => avatar.ActionState == eAvatarState.Die);

        Assert.Equal(eAvatarState.Die, avatar.ActionState);
        // The avatar dies on the exact tile given by the data row, and its death stops the
        // program.
        Assert.Equal((x, z), (avatar.TileX, avatar.TileZ));
        Assert.False(BE2_ExecutionManager.instance.IsPlaying());
        // The retry popup follows a death by about a second.
        host.Wait(1.1f);
        Assert.True(Window.Popup_Retry.Root.activeSelf);
    }

    [Fact]
    public void NextLevelOpensTheFollowingOneAndCloseOrToLobbyReturnToTheLobby()
    {
        // Three jumps clear level 1-1; five seconds are enough for the result popup to appear.
        GameHost host = Play(1, 1, "Jump Jump Jump");
        host.Wait(5);
        host.Run("click OnClickLevelClear_NextLevel");
        Assert.False(Window.Popup_Result.Root.activeSelf);
        Assert.Equal("1-2", Window.Information.Level.text);
        // The next level is level 1-2, freshly loaded with its meat back in place.
        Assert.NotNull(Unit("Meat1"));

        void backToLobby(string button)
        {
            host.Run("click " + button);
            DcWindow_Lobby lobby = host.Scene.Lobby;
            Assert.Equal("DcScene_Lobby", JScene.Current.name);
            // The lobby opens with both the stage popup and the level popup closed, whether it was
            // reached from the result popup or from the in-game button.
            Assert.True(lobby.gameObject.activeInHierarchy && !Window.gameObject.activeInHierarchy);
            Assert.False(lobby.StagePopup.Root.activeSelf || lobby.LevelPopup.Root.activeSelf);
        }
        backToLobby("OnClickLevelClear_Close");
        host.Run("click OnClickStage_Select 1");
        host.Run("click OnClickLevel_Select 1");
        backToLobby("OnClick_ToLobby");
    }

    [Fact]
    public void APausedRunStandsStillAndContinuesWhereItStopped()
    {
        GameHost host = Play(1, 1, "Jump Jump Jump");
        DcMainAvatar avatar = host.Scene.Avatar;
        host.Wait(1);
        host.Run("click OpenPausePopup");
        // The z position is read once the pause has taken effect, so two further seconds must not
        // change it.
        float z = avatar.transform.position.z;
        host.Wait(2);
        Assert.True(Window.Popup_Pause.Root.activeSelf);
        Assert.Equal(z, avatar.transform.position.z);
        // Pausing also stops the background music, and Continue starts it again.
        Assert.False(host.Scene.Sound.BGMSource.isPlaying);

        host.Run("click OnClickPuase_Continue");
        Assert.False(Window.Popup_Pause.Root.activeSelf);
        Assert.True(host.Scene.Sound.BGMSource.isPlaying);
        host.Wait(4);
        Assert.True(Window.Popup_Result.Root.activeSelf);
        // After continuing, the run finishes all three blocks and clears the level, so the pause
        // lost no block.
        Assert.Equal("3", Window.Information.CodingBlockCount.text);
    }

    [Fact]
    public void F1AddsThirtySecondsAndTheMinutesRollOverAtSixty()
    {
        GameHost host = TestGame.OpenLevel(1, 1);
        // Each F1 press adds 30 s to the timer: one press shows "00 : 30", and two make 60 s,
        // shown as "01 : 00".
        host.Run("key F1");
        host.Frame();
        Assert.Equal("00 : 30", Window.Information.Timer.text);
        host.Run("key F1");
        host.Wait(0.1f);
        Assert.Equal("01 : 00", Window.Information.Timer.text);
    }

    [Fact]
    public void MeatIsPickedUpByPassingOverIt()
    {
        GameHost host = Play(1, 2, "Jump");
        host.Wait(1.5f);
        // A single Jump in level 1-2 passes over Meat1, which is worth 10 points, but does not
        // reach Meat2.
        Assert.Null(Unit("Meat1"));
        Assert.NotNull(Unit("Meat2"));
        Assert.Equal("10", Window.Information.Score.text);
        Assert.Equal(1, DcNetDataCenter.GameItemCount_Meat);
    }

    [Fact]
    public void ARexBitesThreeBlocksAfterTheAvatarReachesItsAttackTile()
    {
        GameHost host = Play(2, 1, "Jump Idle Idle Idle");
        DcMainAvatar avatar = host.Scene.Avatar;
        // The count starts as the jump reaches the tile: the jump's own block is the first.
        WaitFor(host, () => avatar.CodingBlockCount == 2);
        Assert.NotEqual(eAvatarState.Die, avatar.ActionState);

        // The third block arms the bite; it lands as the 1.5 s attack clip ends, after the fourth.
        WaitFor(host, () => avatar.ActionState == eAvatarState.Die);
        Assert.Equal(4, avatar.CodingBlockCount);

        // Off the tile when the third block runs: the Rex disarms, and arms anew on the way back.
        host = TestGame.OpenLevel(2, 1);
        avatar = host.Scene.Avatar;
        avatar.transform.position = new Vector3(4, 0, 2);
        host.Frame();
        avatar.transform.position = new Vector3(3, 0, 2);
        avatar.CodingBlockCount = 3;
        host.Frame();
        avatar.transform.position = new Vector3(4, 0, 2);
        avatar.CodingBlockCount = 4;
        host.Frame();
        // Seven is three blocks past the re-arming count of 4, so the bite is due, and the wait
        // gives it at most 5 s.
        avatar.CodingBlockCount = 7;
        WaitFor(host, () => avatar.ActionState == eAvatarState.Die, 5);
        Assert.Equal(eAvatarState.Die, avatar.ActionState);
    }

    [Fact]
    public void AScalBitesAsSoonAsItsAttackTileIsReached()
    {
        GameHost host = TestGame.OpenLevel(4, 1);
        DcMainAvatar avatar = host.Scene.Avatar;
        // With no program running, placing the avatar on the Scal's attack tile is enough to start
        // the attack.
        avatar.transform.position = new Vector3(1, 0, 5);
        host.Wait(0.5f);
        Assert.True(Unit("Scal").GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Attack"));
        Assert.NotEqual(eAvatarState.Die, avatar.ActionState);
        // The bite lands between 0.5 s and 1.5 s after the tile is reached, since the avatar is
        // still alive at 0.5 s.
        host.Wait(1);
        Assert.Equal(eAvatarState.Die, avatar.ActionState);
    }

    [Fact]
    public void ACantWalksItsRouteMarkingTheTileAhead()
    {
        GameHost host = TestGame.OpenLevel(5, 1);
        Transform cant = Unit("Cant").transform;
        DcStageGameMap map = DcStageGameMap.Instance;
        host.Wait(4);
        // A precision of 0 compares after rounding, so any z that rounds to 2 passes.
        Assert.Equal(2f, cant.position.z, 0);
        Assert.Equal(eTileMapType.Monster_Cant_End, map.GetTileMap(7, 3).TileType);
        // Only the tile directly ahead of the Cant stays marked; the tile it marked earlier goes
        // back to road.
        Assert.Equal(eTileMapType.Road, map.GetTileMap(7, 1).TileType);

        host.Wait(8);
        // After 12 s the Cant has turned to face -z, has moved back below z = 5.5, and marks (7,
        // 4) as the tile ahead.
        Assert.True(cant.forward.z < -0.99f && cant.position.z < 5.5f);
        Assert.Equal(eTileMapType.Monster_Cant_End, map.GetTileMap(7, 4).TileType);
    }

    [Fact]
    public void ALevelThatIsNotShippedLogsTheMissingPathAndToLobbyStillWorks()
    {
        GameHost host = TestGame.Start();
        host.Run("click OnClickStage_Select 2");
        // Level 2-2 is not shipped, so opening it writes its missing resource path to the log;
        // Capture returns that logged text for the check.
        string log = TestGame.Capture(() => host.Run("click OnClickLevel_Select 2"));
        Assert.Contains("01. Levels/StageCodeBlocks02-02", log);

        host.Run("click OnClick_ToLobby");
        Assert.Equal("DcScene_Lobby", JScene.Current.name);
    }
}
